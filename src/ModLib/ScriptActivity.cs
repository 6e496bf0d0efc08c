using GTA;
using System;

namespace Selvedex.ModLib
{
    /// <summary>
    /// A brief, non-blocking task that must be completed every tick, (e.g., update data).
    /// </summary>
    public sealed class ScriptActivity
    {
        public readonly String Name;
        public readonly ScriptActivityFunc Func;
        /// <summary>
        /// Recommended milliseconds for a task to use as the upper bound for a tick.
        /// </summary>
        public static readonly float BRIEF_WAIT = 20.0f;

        /// <summary>
        /// Shared across all instances and incremented once per activity, so names stay unique even
        /// when two activities are given the same name.
        /// </summary>
        internal static int SerialNumber = 0;

        /// <summary>
        /// Create a queueable function.
        /// </summary>
        /// <param name="func">normal processing on an every-tick basis.</param>
        /// <param name="name">descriptive name, prefixed with a serial number.</param>
        internal ScriptActivity(String name, ScriptActivityFunc func)
        {
            // For example, "0_Text-Show" and then "1_Text-Show".
            this.Name = String.Format("{0}_{1}", SerialNumber++, name);
            this.Func = func;
        }

        /// <summary>
        /// Create an anonymous queueable function.
        /// </summary>
        /// <param name="func">normal processing on an every-tick basis.</param>
        internal ScriptActivity(ScriptActivityFunc func)
        {
            // For example, "5__Anonymous__".
            this.Name = String.Format("{0}__Anonymous__", SerialNumber++);
            this.Func = func;
        }
    }
}
