using GTA;
using GTA.Math;
using GTA.Native;

namespace Selvedex.ModLib
{
    public static class InteriorProxyExtensions
    {
        /// <summary>
        /// Note that this method doesn't trigger the entire loading process of the interior, just enables it.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="toggle">if set to <c>true</c> [toggle].</param>
        public static void Activate(this InteriorProxy proxy, bool toggle)
        {
            // Only marks the interior active; loading still has to happen elsewhere.
            Function.Call(Hash.SET_INTERIOR_ACTIVE, proxy.Handle, toggle);
        }

        /// <summary>
        /// Determines whether an interior proxy is ready.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <returns></returns>
        public static bool IsReady(this InteriorProxy proxy)
        {
            return Function.Call<bool>(Hash.IS_INTERIOR_READY, proxy.Handle);
        }

        /// <summary>
        /// Determines whether an interior proxy is valid.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <returns></returns>
        public static bool IsValid(this InteriorProxy proxy)
        {
            return Function.Call<bool>(Hash.IS_VALID_INTERIOR, proxy.Handle);
        }

        /// <summary>
        /// Loads an interior proxy.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        public static void Load(this InteriorProxy proxy, bool refresh = false)
        {
            // Loading pins the interior in memory first and uncaps it last.
            proxy.PinInMemory();
            proxy.Activate(true);
            proxy.Disable(false);
            proxy.Cap(false);
            // Refresh is optional on load but on by default for unload.
            if (refresh)
            {
                proxy.Refresh();
            }
        }

        /// <summary>
        /// Disables an interior proxy.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        public static void Unload(this InteriorProxy proxy, bool refresh = true)
        {
            // Unload runs the load steps in reverse order, ending with the memory unpin.
            proxy.Cap(true);
            proxy.Disable(true);
            proxy.Activate(false);
            proxy.UnpinFromMemory();
            if (refresh)
            {
                proxy.Refresh();
            }
        }
    }
}
