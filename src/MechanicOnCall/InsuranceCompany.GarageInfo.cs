namespace Selvedex.MechanicOnCall
{
   using Selvedex.ModLib;

   using System;
   using System.Text;

   public sealed partial class InsuranceCompany
   {
      /// <summary>
      /// The text of the garage-info panel in the garage menu: the garage's name as a header, then
      /// one line each for its area, type, capacity and big vehicles, and whether it is in use.
      /// </summary>
      private String GetGarageInfoText(GarageSpec spec)
      {
         StringBuilder infoBuilder = new StringBuilder();

         infoBuilder.Append($"~h~{spec.LocationLine}~h~\n");
         infoBuilder.Append($"Area: {spec.Zone}\n");
         infoBuilder.Append($"Type: {spec.TypeTerm}\n");
         // A capacity of -1 means no limit.
         infoBuilder.Append(spec.Interior.Capacity < 0
            ? "Capacity: Unlimited\n"
            : $"Capacity: {spec.Interior.Capacity} vehicles\n");
         infoBuilder.Append($"Big vehicles: {(spec.Interior.AllowsBigVehicles ? "Allowed" : "Not allowed")}\n");

         if (spec == this.Garage)
         {
            infoBuilder.Append("~g~In use~s~\n");
         }

         return infoBuilder.ToString();
      }
   }
}
