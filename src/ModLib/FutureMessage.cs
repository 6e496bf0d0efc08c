using System;
using System.Collections.Generic;
using GTA.Graphics;
using Selvedex.Core;

namespace Selvedex.ModLib;

/// <summary>
/// A message delivered by cellphone that's scheduled to be queued sometime in the future.
/// </summary>
public sealed class FutureMessage
{
	#region Main

	#region Public Fields
	/// <summary>
	/// Metadata associated with this message for script consumption.
	/// </summary>
	public Dictionary<string, string> Metadata = new Dictionary<string, string>();

	/// <summary>
	/// The type of message.
	/// </summary>
	public FutureMessageType MessageType;

	/// <summary>
	/// How this message is delivered.
	/// </summary>
	public FutureMessageDeliveryType DeliveryType;

	/// <summary>
	/// From whom this message is sent.
	/// </summary>
	public string FromName;

	/// <summary>
	/// The sender's profile image.
	/// </summary>
	/// <remarks>
	/// May be null.
	/// </remarks>
	public TextureAsset? FromTexture;

	/// <summary>
	/// The hash of the ped who will recieve the message. Zero or undefined if not for the player.
	/// </summary>
	public uint ToHash;

	/// <summary>
	/// Whether to present this message immediately, interrupting the player if they are in game.
	/// If in game, this sends a ticker message to the player instead.
	/// </summary>
	/// <remarks>
	/// This will ignore whether the player is currently editing their cellphone and will always
	/// present something.
	/// </remarks>
	public bool IsImportant;

	/// <summary>
	/// The body text that's queued for sending at a certain time. This allows changes to the script
	/// file without having to update future messages as long as they're not yet delivered.
	/// </summary>
	/// <remarks>
	/// May be null.
	/// </remarks>
	public string BodyText;

	/// <summary>
	/// Whether this message was delivered to the player.
	/// </summary>
	public bool IsDelivered;

	/// <summary>
	/// Whether this message was skipped by the script.
	/// </summary>
	public bool IsSkipped;
	#endregion

	#region Timeout (Span delivery)
	internal ITimeout Timeout;
	#endregion
	#endregion

	internal FutureMessage()
	{
	}

	#region Properties

	/// <summary>
	/// Gets whether this message was skipped or delivered.
	/// </summary>
	public bool IsFinished => IsSkipped || IsDelivered;
	#endregion

	/// <summary>
	/// Skips the message so it will not be delivered.
	/// </summary>
	public void Skip()
	{
		IsSkipped = true;
	}

	internal void LoadState(DataFile file, string section, System.Globalization.CultureInfo culture)
	{
		// Each field defaults to its current value when the key is missing from the section.
		MessageType = file.GetValue<FutureMessageType>(section, "MessageType", MessageType);
		DeliveryType = file.GetValue<FutureMessageDeliveryType>(section, "DeliveryType", DeliveryType);
		FromName = file.GetValue<string>(section, "FromName", FromName ?? "");
		ToHash = file.GetValue<uint>(section, "ToHash", ToHash, culture);
		IsImportant = file.GetValue<bool>(section, "Important", IsImportant);
		// The body is stored as chunked base64 and is never null after loading.
		BodyText = file.GetChunkedBase64String(section, "Body", "", culture) ?? "";

		// Only timeout-delivered messages carry a timeout; for other types Timeout stays as it
		// was.
		if (DeliveryType == FutureMessageDeliveryType.OnTimeout)
		{
			// load the timeout
			double timeoutLength = file.GetValue<double>(section, "TimeoutLength", 0, culture);
			double timeoutElapsed = file.GetValue<double>(section, "TimeoutElapsed", 0, culture);
			Timeout = new LocalTimeout(timeoutElapsed, timeoutLength);
		}

		// find all metadata keynames
		foreach (string carrierId in file.GetAllKeyNames(section))
		{
			string dataTag = "Meta_";
			// Keys with the 'Meta_' prefix are stripped of it, so 'Meta_Job' loads as metadata key
			// 'Job'.
			if (carrierId.StartsWith(dataTag, StringComparison.Ordinal))
			{
				string key = carrierId.Substring(dataTag.Length);
				string value = file.GetValue<string>(section, carrierId, "");
				Metadata[key] = value;
			}
		}
	}

	internal void SaveState(DataFile file, string section, System.Globalization.CultureInfo culture)
	{
		file.SetValue<FutureMessageType>(section, "MessageType", MessageType);
		file.SetValue<FutureMessageDeliveryType>(section, "DeliveryType", DeliveryType);
		file.SetValue<string>(section, "FromName", FromName ?? "");
		file.SetValue<uint>(section, "ToHash", ToHash, culture);
		file.SetValue<bool>(section, "Important", IsImportant);
		file.SetChunkedBase64String(section, "Body", BodyText ?? "", culture, 64);

		if (this.DeliveryType == FutureMessageDeliveryType.OnTimeout)
		{
			// save the timeout
			file.SetValue<double>(section, "TimeoutLength", Timeout.Length, culture);
			file.SetValue<double>(section, "TimeoutElapsed", Timeout.Elapsed, culture);
		}

		// save metadata keyvalues
		foreach (KeyValuePair<string, string> pair in Metadata)
		{
			// Written with the same prefix LoadState strips.
			file.SetValue<string>(section, "Meta_" + pair.Key, pair.Value);
		}
	}
}
