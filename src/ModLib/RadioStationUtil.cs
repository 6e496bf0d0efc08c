using System;
using System.Linq;
using GTA;

namespace Selvedex.ModLib;

/// <summary>
/// Provides mutually exclusive names for radio stations that can be used in data files as the keys.
/// </summary>
public sealed class RadioStationIndexEntry
{
	/// <summary>
	/// The radio station associated with this entry.
	/// </summary>
	public readonly RadioStation Station;

	/// <summary>
	/// The internal API name that that can be cast from <see cref="RadioStation"/> once parsed.
	/// </summary>
	public string APIName => Station.GetAPIName();

	/// <summary>
	/// A short name or initialism of abbreviation that's unique to the radio station narrative.
	/// </summary>
	public readonly string Name;

	/// <summary>
	/// The numerical position in the game's index of radio stations where zero is the first station.
	/// </summary>
	public readonly int Index;

	/// <summary>
	/// Constructs a radio station entry in the order of the radio station index.
	/// </summary>
	/// <param name="index"></param>
	/// <param name="station"></param>
	/// <param name="name"></param>
	public RadioStationIndexEntry(int index, RadioStation station, string name)
	{
		Index = index;
		Station = station;
		Name = name;
	}
}

/// <summary>
/// Provides mutually exclusive names for radio stations that can be used in data files as the keys.
/// </summary>
public static class RadioStationUtil
{
	#region Static

	/// <summary>
	/// Creates the radio station index in the same order as the radio station index but contains
	/// the unique display name.
	/// </summary>
	public static RadioStationIndexEntry[] CreateRadioStationIndex()
	{
		// The index length follows RadioStations, and RadioStationNames must stay in the same
		// order and length or lookups misalign.
		RadioStationIndexEntry[] entries = new RadioStationIndexEntry[RadioStations.Length];
		for (int i = 0; i < RadioStations.Length; i++)
		{
			RadioStation station = RadioStations[i];
			entries[i] = new RadioStationIndexEntry(i, station, RadioStationNames[i]);
		}
		return entries;
	}

	/// <summary>
	/// Gets the internal API name for the given radio station.
	/// </summary>
	/// <param name="station"></param>
	/// <returns></returns>
	public static string GetAPIName(this RadioStation station)
	{
		if (station == RadioStation.RadioOff)
			return "OFF";

		// Indexes by the enum's integer value, so the API name order must match the enum
		// numbering.
		return radioAPINames[(int)station];
	}

	/// <summary>
	/// Looks up the radio station by its API name.
	/// </summary>
	/// <param name="apiName"></param>
	/// <param name="defaultStation"></param>
	/// <returns></returns>
	public static RadioStation LookupRadioStation(string apiName, RadioStation defaultStation = RadioStation.RadioOff)
	{
		if (string.IsNullOrEmpty(apiName))
		{
			return defaultStation;
		}
		int index = Array.IndexOf(radioAPINames, apiName);
		// Names past the end of RadioStations fall back to the default instead of throwing.
		if (index == -1 || index >= RadioStations.Length)
		{
			return defaultStation;
		}
		else
		{
			// The API name position and the station position are treated as the same index, so
			// both arrays must stay aligned.
			return RadioStations[index];
		}
	}
	#endregion

	#region Private Static

	/// <summary>
	/// Order must match RadioStations and RadioStationNames entry for entry.
	/// </summary>
	internal static readonly string[] radioAPINames =
	{
		"RADIO_01_CLASS_ROCK",
		"RADIO_02_POP",
		"RADIO_03_HIPHOP_NEW",
		"RADIO_04_PUNK",
		"RADIO_05_TALK_01",
		"RADIO_06_COUNTRY",
		"RADIO_07_DANCE_01",
		"RADIO_08_MEXICAN",
		"RADIO_09_HIPHOP_OLD",
		"RADIO_11_TALK_02",
		"RADIO_12_REGGAE",
		"RADIO_13_JAZZ",
		"RADIO_14_DANCE_02",
		"RADIO_15_MOTOWN",
		"RADIO_16_SILVERLAKE",
		"RADIO_17_FUNK",
		"RADIO_18_90S_ROCK",
		"RADIO_19_USER",
		"RADIO_20_THELAB",
		"RADIO_21_DLC_XM17",
		"RADIO_22_DLC_BATTLE_MIX1_RADIO",
		"RADIO_23_DLC_XM19_RADIO",
		"RADIO_27_DLC_PRHEI4",
		"RADIO_34_DLC_HEI4_KULT",
		"RADIO_35_DLC_HEI4_MLR",
		"RADIO_36_AUDIOPLAYER",
		"RADIO_37_MOTOMAMI",
		"RADIO_OFF"
	};
	#endregion

	#region Public Static

	/// <summary>
	/// A list of radio stations in the exact order of the internal game's native radio station index.
	/// </summary>
	public static readonly RadioStation[] RadioStations =
	{
		RadioStation.LosSantosRockRadio,
		RadioStation.NonStopPopFM,
		RadioStation.RadioLosSantos,
		RadioStation.ChannelX,
		RadioStation.WestCoastTalkRadio,
		RadioStation.RebelRadio,
		RadioStation.SoulwaxFM,
		RadioStation.EastLosFM,
		RadioStation.WestCoastClassics,
		RadioStation.BlaineCountyRadio,
		RadioStation.TheBlueArk,
		RadioStation.WorldWideFM,
		RadioStation.FlyloFM,
		RadioStation.TheLowdown,
		RadioStation.RadioMirrorPark,
		RadioStation.Space,
		RadioStation.VinewoodBoulevardRadio,
		RadioStation.SelfRadio,
		RadioStation.TheLab,
		RadioStation.BlondedLosSantos,
		RadioStation.LosSantosUndergroundRadio,
		RadioStation.iFruitRadio,
		RadioStation.StillSlippingLosSantos,
		RadioStation.KultFM,
		RadioStation.TheMusicLocker,
		RadioStation.MediaPlayer,
		RadioStation.MotomamiLosSantos,
		RadioStation.RadioOff,
	};

	/// <summary>
	/// A list of descriptive names of radio stations correlating to their native API name.
	/// </summary>
	public static readonly string[] RadioStationNames =
	{
		"Los Santos Rock Radio",
		"Non-Stop-Pop FM",
		"Radio Los Santos",
		"ChannelX",
		"West Coast Talk Radio",
		"Rebel Radio",
		"Soulwax FM",
		"East Los FM",
		"West Coast Classics",
		"Blaine County Radio",
		"The Blue Ark",
		"WorldWide FM",
		"Flylo FM",
		"The Lowdown",
		"Radio Mirror Park",
		"Space",
		"Vinewood Boulevard Radio",
		"Self Radio",
		"The Lab",
		"Blonded Los Santos",
		"Los Santos Underground Radio",
		"iFruit Radio",
		"Still Slipping Los Santos",
		"Kult FM",
		"Music Locker",
		"Media Player",
		"Motomami Los Santos",
		"Radio Off",

	};
	#endregion
}
