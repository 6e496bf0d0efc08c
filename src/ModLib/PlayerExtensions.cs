/*
 * Player helpers that choose the vehicle or the on-foot character to move, read the current radio
 * station by name, and tell whether a phone is in use.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using LemonUI.Elements;

namespace Selvedex.ModLib
{
    public static class PlayerExtensions
    {
        /// <summary>
        /// Gets the teleport entity.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns></returns>
        public static Entity GetTeleportEntity(this Player player)
        {
            Ped p = player.Character;
            return p.CurrentVehicle == null ? p : (Entity)p.CurrentVehicle;
        }

        public static RadioStation GetLastRadioStation(this Player a)
        {
            string stationName = Function.Call<string>(Hash.GET_PLAYER_RADIO_STATION_NAME);
            return RadioStationUtil.LookupRadioStation(stationName, RadioStation.RadioOff);
        }

        public static bool IsUsingPhone(this Player a)
        {
            // Neither check uses the parameter: the call check is global, and the task check
            // always looks at the current player's character.
            return
                Function.Call<bool>(Hash.IS_MOBILE_PHONE_CALL_ONGOING) ||
                Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, (InputArgument)Game.Player.Character);
        }

    }
}
