using System;
using System.Collections.Generic;
using System.Drawing;

using LemonUI.Elements;
using LemonUI.Menus;

namespace Selvedex.LemonUI
{
    /// <summary>
    /// A menu panel of StatsInfo rows, each a label on the left and a bar or a text on the right.
    /// The rows are read again each time the panel is processed, so a changed StatsInfo shows at once.
    /// </summary>
    [System.CLSCompliant(true)]
    public sealed class StatsPanel : NativePanel
    {
        const float rowHeight = 38f;
        const float barHeight = 9f;
        PointF margin = new PointF(9f, 9f);
        Color barColor = Color.FromArgb(255, 99, 99, 99);
        Color fillColor = Color.FromArgb(255, 255, 255, 255);
        PointF lastPosition = PointF.Empty;
        float lastWidth;
        readonly List<StatsInfo> Stats = new List<StatsInfo>();
        readonly List<ScaledText> NameElements = new List<ScaledText>();
        readonly List<ScaledText> TextElements = new List<ScaledText>();
        readonly List<ScaledRectangle> BarElements = new List<ScaledRectangle>();
        readonly List<ScaledRectangle> FillElements = new List<ScaledRectangle>();

        public StatsPanel(params StatsInfo[] stats)
        {
            foreach (StatsInfo stat in stats) {
                Stats.Add(stat);
                NameElements.Add(new ScaledText(PointF.Empty, "", 0.35f));
                TextElements.Add(new ScaledText(PointF.Empty, "", 0.35f));
                BarElements.Add(new ScaledRectangle(PointF.Empty, SizeF.Empty) { Color = barColor });
                FillElements.Add(new ScaledRectangle(PointF.Empty, SizeF.Empty) { Color = fillColor });
            }
        }

        /// <summary>
        /// Recalculates the positions of the panel based on the position and size
        /// </summary>
        /// <param name="position">Top left point of the panel.</param>
        /// <param name="width">Width of the element.</param>
        public override void Recalculate(PointF position, float width)
        {
            // Stored for Process, which lays the rows out from here.
            lastPosition = position;
            lastWidth = width;
            base.Recalculate(position, width);
            Background.Size = new SizeF(width, Stats.Count * rowHeight + margin.Y * 2f);
        }

        public override void Process()
        {
            // The base call draws the background first so the rows appear on top.
            base.Process();
            // The label takes the left half of the row and the bar or text the right half.
            float half = lastWidth / 2f;
            for (int i = 0; i < Stats.Count; i++) {
                StatsInfo stat = Stats[i];
                float y = lastPosition.Y + margin.Y + i * rowHeight;

                ScaledText name = NameElements[i];
                name.Text = stat.Name;
                name.Position = new PointF(lastPosition.X + margin.X, y);
                if (!string.IsNullOrEmpty(name.Text)) {
                    name.Draw();
                }

                if (stat.Text != null) {
                    ScaledText text = TextElements[i];
                    text.Text = stat.Text;
                    text.Position = new PointF(lastPosition.X + half, y);
                    if (text.Text != "") {
                        text.Draw();
                    }
                }
                else {
                    // For example, a Percent of 72 on a 200-unit bar fills 144 units.
                    float barWidth = half - margin.X;
                    ScaledRectangle bar = BarElements[i];
                    ScaledRectangle fill = FillElements[i];
                    bar.Position = new PointF(lastPosition.X + half, y + (rowHeight - barHeight) / 2f);
                    bar.Size = new SizeF(barWidth, barHeight);
                    fill.Position = bar.Position;
                    fill.Size = new SizeF(barWidth * Math.Min(Math.Max(stat.Percent, 0), 100) / 100f, barHeight);
                    bar.Draw();
                    fill.Draw();
                }
            }
        }
    }//type StatsPanel

}
