using LemonUI.Menus;
using System.Collections.Generic;
using System.Drawing;

namespace Selvedex.LemonUI
{
    /// <summary>
    /// A popup menu panel that shows multiple panels.
    /// </summary>
    [System.CLSCompliant(true)]
    public sealed class MultiPanel : NativePanel
    {
        internal readonly List<NativePanel> Panels = new List<NativePanel>();

        /// <summary>
        /// List order is processing order, so later panels draw over earlier ones.
        /// </summary>
        internal MultiPanel(params NativePanel[] panels) {
            Panels.AddRange(panels);
        }

        /// <summary>
        /// Recalculates the size and position of the rect
        /// </summary>
        /// <param name="position">This point is the top left point of the panel and not the background.</param>
        /// <param name="width">Width available for the panel.</param>
        public override void Recalculate(PointF position, float width)
        {
           // Every panel gets the same position and width. Any offset between them is up to each
           // panel.
           foreach (var panel in Panels) {
                panel.Recalculate(position, width);
           }
        }

        public override void Process()
        {
            // Only child panels are processed, so this panel's own background is never drawn.
            // Hidden children are skipped.
            foreach (var panel in Panels) {
                if (panel.Visible) {
                    panel.Process();
                }
            }
        }
    }//type MultiPanel

}
