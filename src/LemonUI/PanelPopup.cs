using System.Drawing;

using GTA;
using GTA.UI;

using LemonUI.Elements;
using LemonUI.Menus;
using LemonUI.Tools;

namespace Selvedex.LemonUI
{
    /// <summary>
    /// A simple popup that displays a menu panel.
    /// </summary>
    [System.CLSCompliant(true)]
    public sealed class PanelPopup<T> : LUIPoolObject
        where T : NativePanel
    {
        /// <summary>
        /// The wrapped panel, drawn at Position with Width.
        /// </summary>
        public readonly T Panel;

        /// <summary>
        /// The width of the panel.
        /// </summary>
        public float Width = 433f;
        /// <summary>
        /// The position of the top left of the panel.
        /// </summary>
        public PointF Position = new PointF(0f, 0f);
        /// <summary>
        /// When false, showing and hiding are silent.
        /// </summary>
        public bool PlaySounds = true;

        /// <summary>
        /// Creates a new instance of the Popup class
        /// </summary>
        public PanelPopup(T panel)
        {
            isVisible = false;
            Panel     = panel;
        }

        /// <summary>
        /// Gets or sets if the popup needs to be visible
        /// </summary>
        public override bool Visible
        {
            get => isVisible;
            set
            {
                // Sounds and recalculation happen only on an actual change. Showing recalculates
                // so the layout follows the current safe zone.
                if (value && !isVisible) {
                    if (PlaySounds) {
                        Audio.PlaySoundFrontendAndForget("NAV_LEFT_RIGHT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    }
                    Recalculate();
                } else if (!value && isVisible) {
                    if (PlaySounds) {
                        Audio.PlaySoundFrontendAndForget("NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    }
                }
                isVisible = value;
            }
        }

        /// <summary>
        /// Shows the popup
        /// </summary>
        public void Show()
        {
            if (!Visible) {
                Visible = true;
            }
        }

        /// <summary>
        /// Hides the popup.
        /// </summary>
        public void Hide()
        {
            if (Visible) {
                Visible = false;
            }
        }

        /// <summary>
        /// Recalculates the panel position based on the stored safezone position, width, and other parameters.
        /// </summary>
        public override void Recalculate()
        {
            PointF position = SafeZone.GetPositionAt(Position);

            // The panel lays itself out first, then its background is forced to start at the popup
            // position and span Width. The panel's height is kept.
            Panel.Recalculate(position, Width);
            Panel.Background.Position = position;
            Panel.Background.Size = new SizeF(Width, Panel.Background.Size.Height);
        }

        /// <summary>
        /// Draws the popup if the popup is visible
        /// </summary>
        public override void Draw()
        {
            // Reached only through Process while the popup is visible.
            Panel.Process();
        }
    }//type PanelPopup<T>

}
