using GTA;
using GTA.Math;
using GTA.Native;
using LemonUI.Elements;
using System.Runtime.CompilerServices;

namespace Selvedex.ModLib
{
    public static class PedExtensions
    {
        /// <summary>
        /// Forgets the vehicle the ped has been in recently.
        /// </summary>
        /// <param name="ped">The ped.</param>
        public static void ForgetLastVehicle(this Ped ped)
        {
            Function.Call(Hash.CLEAR_ENTITY_LAST_VEHICLE, ped);
        }

        /// <summary>
        /// Gets the teleport entity.
        /// </summary>
        /// <param name="ped">The ped.</param>
        /// <returns></returns>
        public static Entity GetTeleportEntity(this Ped ped)
        {
            // A ped inside a vehicle is moved via the vehicle so both travel together.
            return ped.CurrentVehicle == null ? ped : (Entity)ped.CurrentVehicle;
        }

        /// <summary>
        /// Whether this ped has the same model as the specified model.
        /// </summary>
        /// <remarks>
        /// Used to avoid having to call new Model() everytime, which doesn't work anyways, i.e., `"vader".IsSameAs(ped)`
        /// </remarks>
        /// <param name="ped">The ped.</param>
        /// <param name="model">The model.</param>
	    /// <returns></returns>
        public static bool IsSameAs(this Ped ped, uint model)
        {
            // The uint hash is cast to int to match the model hash's type; the bit pattern is
            // unchanged, so high hashes still compare correctly.
            return ped.Model.Hash == (int)model;
        }
    }
}
