/*
 * Matches a ped, or its model hash, against three fixed model hashes for Michael, Franklin and
 * Trevor, and derives an identity, blip color, name term or key name from that match. Overloads
 * taking a ped read its model hash, cast it to uint and defer to the hash overloads. Hashes that
 * match none of the three fall back to Custom, White, the supplied default or the decimal hash
 * text.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using Selvedex.Core;

namespace Selvedex.ModLib;

public static class PlayerId
{
    #region Main

    #region Private Constants

    private const uint MichaelHash = 225514697u;
    private const uint FranklinHash = 2602752943u;
    private const uint TrevorHash = 2608926626u;
    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the identity of the player currently being playing as.
    /// </summary>
    /// <returns></returns>
    public static PlayerIdentity GetIdentityOfPlayer() => GetIdentityOf(Game.Player.Character);

    public static bool IsPlayerMainCharacter()
    {
        var id = GetIdentityOf(Game.Player.Character);
        return id != PlayerIdentity.Unknown && id != PlayerIdentity.Custom;
    }
    public static PlayerIdentity GetIdentityOf(Ped ped)
    {
        // Unknown comes only from here, for a null or non-existent ped; the hash overload never
        // returns it.
        if (ped == null || !ped.Exists())
            return PlayerIdentity.Unknown;

        // Model.Hash is a signed int; the cast keeps its bits, so a negative hash can still equal
        // an unsigned constant.
        return GetIdentityOf((uint)ped.Model.Hash);
    }

    /// <summary>
    /// Gets the hash of the ped model of the given player identity.
    /// </summary>
    /// <param name="hash"></param>
    /// <returns></returns>
    public static PlayerIdentity GetIdentityOf(uint hash)
    {
        if (hash == MichaelHash)
            return PlayerIdentity.Michael;
        if (hash == FranklinHash)
            return PlayerIdentity.Franklin;
        if (hash == TrevorHash)
            return PlayerIdentity.Trevor;
        return PlayerIdentity.Custom;
    }

    public static BlipColor GetBlipColorFor(uint hash)
    {
        if (hash == MichaelHash)
            return BlipColor.Michael;
        if (hash == FranklinHash)
            return BlipColor.Franklin;
        if (hash == TrevorHash)
            return BlipColor.Trevor;
        return BlipColor.White;
    }

    public static string GetNameTermOf(uint ped, string @default)
    {
        PlayerIdentity id = GetIdentityOf(ped);
        return (id == PlayerIdentity.Unknown || id == PlayerIdentity.Custom) ? @default : id.ToString();
    }

    public static string GetNameTermOf(this Ped ped, string defaultTerm)
    {
        PlayerIdentity id = GetIdentityOf(ped);
        return (id == PlayerIdentity.Unknown || id == PlayerIdentity.Custom) ? defaultTerm : id.ToString();
    }

    public static BlipColor GetBlipColorFor(Ped ped) => GetBlipColorFor((uint)ped.Model.Hash);

    /// <summary>
    /// Gets the key name, either the 'hash' as unsigned decimal or 'Michael', 'Franklin', 'Trevor'.
    /// </summary>
    /// <param name="hash"></param>
    /// <returns></returns>
    public static string GetKeyName(uint hash)
    {
        PlayerIdentity id = GetIdentityOf(hash);
        // An unmatched hash such as 12345 yields "12345", while the Michael constant yields
        // "Michael", so every model gets a key.
        return (id == PlayerIdentity.Custom || id == PlayerIdentity.Unknown) ? hash.ToString() : id.ToString();
    }

    public static string GetKeyName(Ped ped) => ped == null ? null : GetKeyName((uint)ped.Model.Hash);
    #endregion
    #endregion
}
