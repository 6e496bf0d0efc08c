/*
 * A contract for a collection of per-frame activities. Each activity is a function that receives
 * the frame time and this site, and it returns Done or Continue. Activities can be looked up by
 * position, by their function or by name, and they can be added, removed, checked or cleared.
 */
using System.Collections.Generic;

namespace Selvedex.ModLib
{
    public interface IScriptActivitySite
    {
        IReadOnlyList<ScriptActivity> List { get; }
        int Count { get; }

        ScriptActivity this[int index] { get; }
        ScriptActivity this[ScriptActivityFunc func] { get; }
        ScriptActivity this[string name] { get; }

        ScriptActivity Add(ScriptActivityFunc func);
        ScriptActivity Add(string name, ScriptActivityFunc func);
        /// <summary>
        /// Overloads that take a float accept a timeout alongside the function, with or without a
        /// name.
        /// </summary>
        ScriptActivity Add(float timeout, ScriptActivityFunc func);
        ScriptActivity Add(string name, float timeout, ScriptActivityFunc func);

        ScriptActivity DoOnce(ScriptActivityAction action);
        ScriptActivity DoOnce(float timeout, ScriptActivityAction action);

        void Clear();
        bool Has(ScriptActivityFunc func);
        bool Has(string name);
        void Remove(ScriptActivityFunc func);
        void Remove(string name);

        bool TryGet(int index, out ScriptActivity found);
        /// <summary>
        /// The lookups by function and by name also return the index where the match sits.
        /// </summary>
        bool TryGet(ScriptActivityFunc func, out ScriptActivity found, out int index);
        bool TryGet(string name, out ScriptActivity found, out int index);
    }
}
