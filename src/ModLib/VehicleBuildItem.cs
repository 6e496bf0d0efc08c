/*
 * Names each property of a vehicle build, from existence and model through colours, wheels, plates
 * and neon to roof, dirt and drift tires.
 */
namespace Selvedex.ModLib
{
    public enum VehicleBuildItem
    {
        None = 0,
        Exists,
        Model,
        Name,
        ToggleTurbo,
        ToggleTireSmoke,
        TireSmokeColor,
        ToggleHydraulics,
        ToggleNitrous,
        ToggleXenonHeadlights,
        XenonColor,
        ToggleSubWoofer,
        Livery,
        IsPrimaryColorCustom,
        CustomPrimaryColor,
        PrimaryColor,
        IsSecondaryColorCustom,
        CustomSecondaryColor,
        SecondaryColor,
        PearlescentColor,
        TrimColor,
        ColorCombination,
        DashboardColor,
        WindowTint,
        WheelType,
        RimColor,
        CanTiresBurst,
        LicensePlate,
        LicensePlateStyle,
        NeonLightsColor,
        NeonLightFront,
        NeonLightLeft,
        NeonLightRight,
        NeonLightBack,
        IsConvertible,
        RoofState,
        DirtLevel,
        HasDriftTires,

        /// <summary>
        /// The basic items stop at 37, and the mod and extra groups start at round hundreds, with
        /// gaps of 100 between them.
        /// </summary>
        ModInstalled = 100,
        ModIndex = 200,
        ModVariation = 300,
        Extra = 400,
    }
}
