/*
 * Picks one of three menu notification kinds, and Default is zero.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using GTA.UI;
using LemonUI.Menus;

namespace Selvedex.LemonUI
{
    public enum MenuNotificationType
    {
        Default = 0,
        Info,
        Error,
    }
}
