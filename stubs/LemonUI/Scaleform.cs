// Stand-in for the LemonUI library (SHVDN3 build): not the real library.
namespace LemonUI.Scaleform
{
	/// <summary>
	/// src imports this namespace (`using LemonUI.Scaleform;`) but uses nothing from it; this empty
	/// type only makes the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
