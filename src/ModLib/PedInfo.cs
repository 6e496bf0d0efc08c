/*
 * Plain data for a ped: its name, model, voice, style and driving speed, plus a default set of
 * driving flags for steering around obstacles, taking shortcuts and going the wrong way.
 */
using GTA;

namespace Selvedex.ModLib;

public class PedInfo
{
    public string Name;
    public string NameDeco;
    public string PrettyName => NameDeco + Name + "~s~";
    public string Model;
    public string Voice;
    public PedStyleSettings Style = new();
    public VehicleDrivingFlags DrivingStyle = VehicleDrivingFlags.SteerAroundStationaryVehicles | VehicleDrivingFlags.SteerAroundObjects | VehicleDrivingFlags.GoOffRoadWhenAvoiding | VehicleDrivingFlags.AllowGoingWrongWay | VehicleDrivingFlags.UseShortCutLinks | VehicleDrivingFlags.ChangeLanesAroundObstructions;
    public float DrivingSpeed;
}
