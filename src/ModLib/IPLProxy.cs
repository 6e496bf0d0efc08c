using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace Selvedex.ModLib
{
    /// <summary>
    /// Object Proxy for an Interior Proxy.
    /// In essence, this just provides an instance to get things related to an IPL/IPL, so that multiple forms of IPL are interchangeable.
    /// For instance, looking up whether the IPL is loaded, and loading/unloading it.
    /// </summary>
    public class IPLProxy
    {
        public readonly string IPL;

        private IPLProxy(string ipl)
        {
            IPL = ipl;
        }

        public static IPLProxy FromIPL(string ipl)
        {
            // Null or empty names give no proxy, so callers must check for null.
            return string.IsNullOrEmpty(ipl) ? null : new IPLProxy(ipl);
        }

        public bool IsActive
        {
            get
            {
                // Queried live on each read; the value is not cached.
                return Function.Call<bool>(Hash.IS_IPL_ACTIVE, (InputArgument)IPL);
            }
        }

        public void Request()
        {
            Function.Call(Hash.REQUEST_IPL, (InputArgument)IPL);
        }
        public void Remove()
        {
            Function.Call(Hash.REMOVE_IPL, (InputArgument)IPL);
        }
    }
}
