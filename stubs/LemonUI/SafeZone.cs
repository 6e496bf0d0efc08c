// Stand-in for the LemonUI library (SHVDN3 build): not the real library; a fixed 1920x1080 screen with no safe-zone margin.
using System.Drawing;

using GTA.UI;

namespace LemonUI.Tools
{
	public static class SafeZone
	{
		const float screenWidth = 1920f;

		/// <summary>
		/// The position on screen of a point given from the top left of the safe zone.
		/// </summary>
		public static PointF GetPositionAt(PointF position)
		{
			return GetPositionAt(position, Alignment.Left);
		}

		/// <summary>
		/// With Right, X counts from the right edge of the safe zone instead.
		/// </summary>
		public static PointF GetPositionAt(PointF position, Alignment horizontal)
		{
			if (horizontal == Alignment.Right)
			{
				return new PointF(screenWidth - position.X, position.Y);
			}
			return position;
		}
	}
}
