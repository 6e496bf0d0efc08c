/*
 * Loop counter that advances Index by StepSize per step until it reaches MaxIndex, which is
 * exclusive.
 */
namespace Selvedex.Bebop
{
    public sealed class Iterator
    {
        public readonly int StartIndex;
        public readonly int MaxIndex;
        public int Index;
        public readonly int StepSize = 1;

        /// <summary>
        /// Counts from 0 with step 1, so Iterator(3) runs 0, 1 and 2.
        /// </summary>
        public Iterator(int maxIndex)
        {
            MaxIndex = maxIndex;
        }

        public Iterator(int maxIndex, int stepSize, int startIndex)
        {
            var max = maxIndex;
            var step = stepSize;
            var sindex = startIndex;
            var index = startIndex;

            MaxIndex = max;
            StepSize = step;
            StartIndex = sindex;
            Index = index;
        }

        public void Iterate(int steps)
        {
            Index += steps * StepSize;
        }

        public void SetIndex(int newIndex)
        {
            Index = newIndex;
        }

        /// <summary>
        /// Iterate(1, 5, 2) builds MaxIndex 6, so indices 1, 3 and 5 run and 7 is over.
        /// </summary>
        public bool IsOver => Index >= MaxIndex;

        public void Reset()
        {
            Index = StartIndex;
        }
    }
}
