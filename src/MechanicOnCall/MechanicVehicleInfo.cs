/*
 * Holds the mechanic vehicle's default model, plate and colours and copies them to and from one
 * section of a DataFile. The constructor sets the defaults. LoadSettings replaces each value with
 * the one found in the file. SaveSettings writes the same eight keys back, so the key names in
 * both methods must stay in step.
 */
using GTA;
using GTA.Math;
using Selvedex.ModLib;
using System.Windows.Forms;

namespace Selvedex.MechanicOnCall
{
    public sealed class MechanicVehicleInfo : VehicleInfo
    {
		internal MechanicVehicleInfo() : base()
		{
			Model = "torero";
			LicensePlate = "ROXIEX04U";
			Color1 = VehicleColor.HotPink;
			Color2 = VehicleColor.MatteBlack;
			IsColor1Custom = false;
			IsColor2Custom = false;
		}

		/// <summary>
		/// Each current value is passed as the fallback, so a key missing from the section keeps
		/// the constructor default or whatever was loaded before.
		/// </summary>
		internal void LoadSettings(DataFile file, string section)
		{
			Model = file.GetValue<string>(section, "Vehicle", Model);
			LicensePlate = file.GetValue<string>(section, "LicensePlate", LicensePlate);
			IsColor1Custom = file.GetValue<bool>(section, "VehicleColor1IsCustom", IsColor1Custom);
			CustomColor1 = file.GetColor(section, "VehicleColor1Custom", CustomColor1);
			Color1 = file.GetValue<VehicleColor>(section, "VehicleColor1", Color1);
			IsColor2Custom = file.GetValue<bool>(section, "VehicleColor2IsCustom", IsColor2Custom);
			CustomColor2 = file.GetColor(section, "VehicleColor2Custom", CustomColor2);
			Color2 = file.GetValue<VehicleColor>(section, "VehicleColor2", Color2);
		}
		/// <summary>
		/// Every key is written, including the custom colours even when their flags are false, so a
		/// later LoadSettings restores all eight values.
		/// </summary>
		internal void SaveSettings(DataFile file, string section)
		{
			file.SetValue<string>(section, "Vehicle", Model);
			file.SetValue<string>(section, "LicensePlate", LicensePlate);
			file.SetValue<bool>(section, "VehicleColor1IsCustom", IsColor1Custom);
			file.SetColor(section, "VehicleColor1Custom", CustomColor1);
			file.SetValue<VehicleColor>(section, "VehicleColor1", Color1);
			file.SetValue<bool>(section, "VehicleColor2IsCustom", IsColor2Custom);
			file.SetColor(section, "VehicleColor2Custom", CustomColor2);
			file.SetValue<VehicleColor>(section, "VehicleColor2", Color2);
		}
    }
}
