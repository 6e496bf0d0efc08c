/*
 * Activity callbacks receive the frame time and their site. A func returns Done, which is zero, or
 * Continue.
 */
using GTA.Graphics;
using GTA.UI;

namespace Selvedex.ModLib
{
    public enum ScriptActivityStatus
    {
        Done = 0,
        Continue,
    }
    
    public delegate void ScriptActivityAction(
        float frameTime, IScriptActivitySite site);
    public delegate ScriptActivityStatus ScriptActivityFunc(
        float frameTime, IScriptActivitySite site);
}
