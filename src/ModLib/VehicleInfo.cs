/*
 * Plain data for a vehicle's model, plate and two colours, each held as a palette value, a custom
 * flag and an RGB colour.
 */
using System.Drawing;
using GTA;

namespace Selvedex.ModLib;

public class VehicleInfo
{
    public string Model;
    public string LicensePlate;
    public VehicleColor Color1;
    public VehicleColor Color2;
    public bool IsColor1Custom;
    public Color CustomColor1;
    public bool IsColor2Custom;
    public Color CustomColor2;
}
