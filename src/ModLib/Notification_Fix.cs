using GTA.Graphics;
using GTA.UI;
using SHVDN;
using GNative = GTA.Native.Function;
using GHash = GTA.Native.Hash;

namespace Selvedex.ModLib;

/// <summary>
/// Provides methods to fix <see cref="GTA.UI.Notification"/> because of an SHVDN communicating issue.
/// </summary>
public static class Notification_Fix
{
	/// <summary>
	/// Posts a ticker text.
	/// </summary>
	public static int PostTicker(string message, bool isImportant, bool cacheMessage = true)
	{
		GNative.Call(GHash.BEGIN_TEXT_COMMAND_THEFEED_POST, NativeMemory.CellEmailBcon);
		// The 99 is passed through to PushLongString, while the message text call below uses its
		// default.
		NativeFunc.PushLongString(message, 99);
		return GNative.Call<int>(GHash.END_TEXT_COMMAND_THEFEED_POST_TICKER, isImportant, cacheMessage);
	}

	/// <summary>
	/// Posts a ticker message where the 'from' is presented using the given character.
	/// </summary>
	public static int PostMessageText(string message, TextureAsset texAsset, bool isImportant, FeedTextIcon icon, string characterName, string subtitle = null)
	{
		GNative.Call(GHash.BEGIN_TEXT_COMMAND_THEFEED_POST, NativeMemory.CellEmailBcon);
		NativeFunc.PushLongString(message);

		// The texture asset is split into its dictionary and texture names for the native call.
		var (txd, texture) = texAsset;
		return GNative.Call<int>(GHash.END_TEXT_COMMAND_THEFEED_POST_MESSAGETEXT, txd, texture, isImportant, (int)icon, characterName, subtitle);
	}
}
