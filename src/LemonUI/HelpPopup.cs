using System.Drawing;

using GTA;
using GTA.UI;

using LemonUI.Elements;
using LemonUI.Tools;

namespace Selvedex.LemonUI
{
    /// <summary>
    /// A simple popup that displays at the bottom left of the screen
    /// for displaying help text.
    /// </summary>
    [System.CLSCompliant(true)]
    public sealed class HelpPopup : LUIPoolObject
    {
        public ScaledTexture Background
        {
            get;
        } = new ScaledTexture("commonmenu", "gradient_bgd");

        private ScaledText TextElement
        {
            get;
        } = new ScaledText(PointF.Empty, "", 0.36f);

        /// <summary>
        /// shouldBeep plays the sound on the next Draw. drawOnce hides the popup after one Draw.
        /// lastDrawOnceFrame is the frame of that last one-frame draw.
        /// </summary>
        private bool shouldBeep;
        private bool drawOnce;
        private int  lastDrawOnceFrame;

        const float margin_x  =  12f;
        const float margin_y  =   8.5f;
        const float max_size_x= 416.5f;
        const float min_size_x= 100f;
        const float size_y=20f;

        /// <summary>
        /// Creates a new instance of the Popup class
        /// </summary>
        public HelpPopup()
        {
            isVisible = false;
        }

        /// <summary>
        /// Get or set if the message should be visible
        /// </summary>
        public override bool Visible
        {
            get => isVisible;
            set
            {
                // A pending beep is never cancelled here. A new one is requested only on a
                // hidden-to-visible change outside a one-frame draw.
                if (!shouldBeep) {
                    shouldBeep = value && !isVisible && !drawOnce;
                }
                if (value) {
                    drawOnce = false;
                }
                isVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the message
        /// </summary>
        public string Text
        {
            get => TextElement.Text;
            set
            {
                // Repeating the same text neither recalculates nor beeps.
                if (value == TextElement.Text) {
                    return;
                }
                TextElement.Text = value;
                Recalculate();
                // Blank text hides the popup. Any new non-blank text beeps, even while already
                // visible.
                if (string.IsNullOrWhiteSpace(value)) {
                    Visible = false;
                } else {
                    shouldBeep = true;
                }
            }
        }


        public void Show(string text)
        {
            Visible = true;
            Text = text;
            drawOnce = false;
        }

        public void ShowThisFrame(string text)
        {
            Visible = true;
            Text = text;
            drawOnce = true;
            // Calling this every frame beeps only once. For example, with the last draw at frame
            // 100, a call at frame 101 stays silent and a call at frame 103 beeps.
            shouldBeep = !(Game.FrameCount <= lastDrawOnceFrame + 1);
        }


        /// <summary>
        /// Recalculates the size of the background based on the width of the text
        /// </summary>
        void RecalculateText()
        {
            float lheight = TextElement.LineCount * TextElement.LineHeight;
            // Text width plus 12 on each side, clamped to 100..416.5. For example, text 50 wide
            // gives 74, which is raised to 100.
            float sx = System.Math.Min(System.Math.Max(min_size_x, TextElement.Width + margin_x*2), max_size_x);
            // All text lines plus 27.5 of vertical padding.
            Background.Size = new SizeF(sx, lheight + 25.5f + 2f);
        }

        /// <summary>
        /// Recalculates the background and the text position based on the screen size.
        /// </summary>
        public override void Recalculate()
        {
            PointF position = SafeZone.GetPositionAt(PointF.Empty);

            Background.Position = position;
            TextElement.Position = new PointF(position.X + 12f, position.Y + margin_y);
            TextElement.WordWrap = 392.5f;

            RecalculateText();
        }

        /// <summary>
        /// Draws the popup if the popup is visible
        /// </summary>
        public override void Draw()
        {
            // With blank text nothing is drawn and any pending beep or one-frame hide is left for
            // later.
            if (string.IsNullOrWhiteSpace(TextElement.Text)) {
                return;
            }
            // Removes the game's own help text so the two do not overlap.
            Screen.ClearHelpText();
            Background.Draw();
            TextElement.Draw();

            if (shouldBeep) {
                Audio.PlaySoundFrontendAndForget("INFO", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                shouldBeep = false;
            }
            // A one-frame popup hides itself after drawing and records the frame for the beep
            // check in ShowThisFrame.
            if (drawOnce) {
                Visible = false;
                lastDrawOnceFrame = Game.FrameCount;
            }
        }
    }//type HelpPopup

}
