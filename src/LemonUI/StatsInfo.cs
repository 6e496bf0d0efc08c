namespace Selvedex.LemonUI
{
    /// <summary>
    /// One row of a StatsPanel: a label with either a percentage bar or a text.
    /// </summary>
    [System.CLSCompliant(true)]
    public sealed class StatsInfo
    {
        /// <summary>
        /// The label on the left of the row.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The text on the right of the row; null for a bar row, which shows Percent instead.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// How full the bar is, from 0 to 100.
        /// </summary>
        public int Percent { get; set; }

        public StatsInfo(string name, int value)
        {
            Name = name;
            Percent = value;
        }

        public StatsInfo(string name, string text)
        {
            Name = name;
            Text = text;
        }
    }//type StatsInfo

}
