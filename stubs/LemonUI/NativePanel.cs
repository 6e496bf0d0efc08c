// Stand-in for the LemonUI library (SHVDN3 build): not the real library; the base of the panels shown beside a menu item.
using System.Drawing;

using LemonUI.Elements;

namespace LemonUI.Menus
{
	/// <summary>
	/// A panel shown under the menu while its item is selected. The project's own panels derive from
	/// it and draw their content in Process.
	/// </summary>
	public abstract class NativePanel
	{
		public bool Visible { get; set; } = true;

		public ScaledTexture Background { get; } = new ScaledTexture("commonmenu", "gradient_bgd");

		/// <summary>
		/// Places the background at the position with the given width; the height is kept.
		/// </summary>
		public virtual void Recalculate(PointF position, float width)
		{
			Background.Position = position;
			Background.Size = new SizeF(width, Background.Size.Height);
		}

		public virtual void Process()
		{
			Background.Draw();
		}
	}
}
