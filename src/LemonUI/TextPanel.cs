using System.Collections.Generic;
using System.Drawing;

using LemonUI;
using LemonUI.Elements;
using LemonUI.Menus;
using LemonUI.Tools;

namespace Selvedex.LemonUI
{
    /// <summary>
    /// A menu panel that displays static, multiple lines of text.
    /// </summary>
    [System.CLSCompliant(true)]
    public sealed class TextPanel : NativePanel
    {
        /// <summary>
        /// When true, Recalculate ignores the given position and places the panel 4 units right of
        /// a menu of the given width.
        /// </summary>
        public bool Lateral = true;
        PointF lastPosition = PointF.Empty;
        float lastWidth;
        PointF textMargin = new PointF(6f, 6f);
        Color textColor = Color.FromArgb(255, 255, 255, 255);
        readonly List<string> TextLines = new List<string>();
        readonly List<ScaledText> TextElements = new List<ScaledText>();
        float textYSpacing;

        /// <summary>
        /// Gets or sets the text color used for each line within the panel.
        /// </summary>
        public Color TextColor
        {
            get => textColor;
            set
            {
                textColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the text displayed within the panel as a single text block, each line seperated by a \n
        /// </summary>
        public string Text
        {
            get => string.Join("\n", TextLines);
            set
            {
                TextLines.Clear();
                if (value == null) {
                    return;
                }
                // Splits on "\n" only and keeps empty entries, so "a\n\nb" gives three lines.
                TextLines.AddRange(value.Split(new string[]{ "\n" }, System.StringSplitOptions.None));
                UpdateTextElements();
            }
        }

        /// <summary>
        /// Gets or sets the lines to display within the panel
        /// </summary>
        public List<string> Lines
        {
            // Returns the live list. Editing it does not rebuild the text elements until Text or
            // Lines is assigned.
            get => TextLines;
            set
            {
                TextLines.Clear();
                if (value == null) {
                    return;
                }
                TextLines.AddRange(value);
                UpdateTextElements();
            }
        }

        /// <summary>
        /// Updates the text elements based on the lines stored
        /// </summary>
        void UpdateTextElements()
        {
            TextElements.Clear();
            foreach (string text in TextLines) {
                // An empty line becomes a space so the blank row still takes up height.
                TextElements.Add(new ScaledText(PointF.Empty, text == "" ? " " : text, 0.35f));
            }
            int count = TextElements.Count;
            if (count > 0) {
                // Only the last blank line is dropped, so "a\n" gives one row and "a\n\n" gives
                // two.
                if (TextElements[count - 1].Text == " ") {
                    TextElements.RemoveAt(count - 1);
                }
            }
            Update();
        }

        public void Recalculate()
        {
            Recalculate(lastPosition, lastWidth);
        }

        /// <summary>
        /// Recalculates the positions of the panel based on the position and size
        /// </summary>
        /// <param name="position">Bottom right position of the header.</param>
        /// <param name="width">Width of the element.</param>
        public override void Recalculate(PointF position, float width)
        {
            if (Lateral) {
                position = SafeZone.GetPositionAt(new PointF(width + 4f, 0f), GTA.UI.Alignment.Left);
            }
            // Stored for the parameterless Recalculate and for Update.
            lastPosition = position;
            lastWidth = width;
            base.Recalculate(lastPosition, lastWidth);
            Update();
        }
        void Update()
        {
            float yOffset = 0f;
            var count = TextElements.Count;
            for (int i = 0; i < count; i++) {
                ScaledText text = TextElements[i];
                text.WordWrap = lastWidth - textMargin.X;
                text.Color    = textColor;
                text.Position = new PointF(lastPosition.X + textMargin.X, lastPosition.Y + textMargin.Y + yOffset);

                var lineCount = text.LineCount;
                // For example, with 2 lines, LineHeight 20 and spacing 0, the height is 2*25 + 1 =
                // 51.
                float height = lineCount * (text.LineHeight + 5f) + (lineCount - 1) + textYSpacing;
                yOffset += height + textYSpacing;
            }
            // The background height is the stacked text plus a 6-unit margin at the top and at the
            // bottom.
            Background.Size = new SizeF(lastWidth, yOffset + textMargin.Y * 2f);
        }

        public override void Process()
        {
            // The base call draws the background first so the text appears on top.
            base.Process();
            foreach (ScaledText text in TextElements) {
                text.Draw();
            }
        }
    }//type TextPanel

}
