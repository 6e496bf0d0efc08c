/*
 * A signed byte identity with three characters at 0 to 2, Unknown at -1 and Custom at -128.
 */
using GTA;


namespace Selvedex.ModLib
{
    public enum PlayerIdentity : sbyte
    {
        Unknown = -1,
        Michael = 0,
        Franklin = 1,
        Trevor = 2,
        Custom = -128,
    }
}
