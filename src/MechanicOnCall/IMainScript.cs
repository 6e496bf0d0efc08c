using GTA;
using GTA.Math;
using GTA.UI;
using LemonUI;
using LemonUI.Scaleform;
using LemonUI.TimerBars;
using Selvedex.Bebop;
using Selvedex.Core;
using Selvedex.LemonUI;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Main script contract, combining the shared mod prototype with extended on-screen text.
    /// </summary>
    public interface IMainScript : IMainScriptProto, IModTextUIEx
    {
        //
        // Hacks
        //

        bool IsInSafeMode { get; }

        //
        // Configuration & Status Data
        //

        Configuration Config { get; }
        ScriptHacks Hacks { get; }

        PlayerData PlayerData { get; }
        ObjectPool LuiObjectPool { get; }
        FutureMessageSchedule MessageSchedule { get; }
        /// <summary>
        /// Lets callers check whether a mechanic message is still queued for this ped.
        /// </summary>
        bool HasPendingMechanicMessageFor(Ped ped);

        /// <summary>
        /// With addIfNew false, a ped with no record may give no data; true creates the record.
        /// </summary>
        PlayerData GetPlayerData(Ped ped, bool addIfNew = false);
        /// <summary>
        /// Same lookup keyed by a raw uint handle instead of a Ped.
        /// </summary>
        PlayerData GetPlayerData(uint ped, bool addIfNew = false);
        /// <summary>
        /// Overload with no ped argument.
        /// </summary>
        PlayerData GetPlayerData();
        PlayerDatabase<PlayerData> PlayerDatabase { get; }

        /// <summary>
        /// The default false leaves the moment of saving to the implementation; true asks for it
        /// now.
        /// </summary>
        void SaveMemory(bool writeToDisk = false);

        //
        // Visitation
        //
        MechanicSpec MechanicSpec { get; }
        VehicleSpec MechanicVehicleSpec { get; }
        MechanicBillSettings MechanicBilling { get; }
        MechanicData MechanicData { get; }
        MechanicVisit MechanicVisit { get; }
        GarageVisit GarageVisit { get; }
        LockedVehicleManager LockedVehicles { get; }
        /// <summary>
        /// True while any mechanic or garage visit is active.
        /// </summary>
        bool IsAnyVisitActive { get; }
        /// <summary>
        /// Called when a visit ends.
        /// </summary>
        void OnVisitFinished();
        InsuranceCompany Insurance { get; }

        //
        // GUI
        //
        void ActivateLiveStats(bool activate);
        void RefreshStats();
        string MenuTitleText { get; }
        void HideMenus();
        bool IsAnyMenuOpen { get; }

        //
        // GUI - Live stats
        //

        TimerBarCollection TimerBars { get; }
        StatsPanel MechanicStatsPanel { get; }
        StatsInfo CashStatsInfo { get; }
        StatsInfo CreditStatsInfo { get; }
        MenuNotification MenuNotifier { get; }

        //
        // Phone
        //

        void ClosePhone();
        /// <summary>
        /// Settable so the current call flow can allow or forbid cancelling.
        /// </summary>
        bool CanCancelCall { get; set; }

        //
        // Player Finance
        //

        /// <summary>
        /// 주어진 현금만큼 플레이어 현금 감소를 시도하고 잔액 부족하진 않았는지 여부를 반환.
        /// </summary>
        bool AttemptToPayCash(int amount);
        /// <summary>
        /// Checks the balance only; AttemptToPayCash is the call that deducts.
        /// </summary>
        bool HasCash(int amount);
        int PlayerCash { get; }

        /// <summary>
        /// 주어진 지점이 유효하며, 주어진 플레이어로부터 충분히 떨어져 있는지 여부를
        /// 반환.
        /// </summary>
        /// <param name="outOfView">명시된 개체가 지점을 벗어난 수직 거리 (m)</param>
        /// <param name="awayFromPlayer">명시된 개체가 플레이어로부터 떨어져 있어야 할 최소 거리 (m)</param>
        bool IsUsableSpawnPoint(SpawnPoint point, Vector3 player, float outOfView = 5, float awayFromPlayer = 10);
    }
}
