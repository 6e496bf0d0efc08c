/*
 * Converts the engine's last frame time from seconds to milliseconds, so 0.016 s becomes 16 ms;
 * one lazily created instance is shared through Instance.
 */
using Selvedex.Core;
using GTA;
using GTA.Native;

namespace Selvedex.ModLib;

/// <summary>
/// Provides a mechanism to convert the engine's last frame time into millis.
/// </summary>
public sealed class GameFrameTimer : IFrameTimer
{
    #region Main

    #region Static

    private static GameFrameTimer _instance;
    #endregion

    #region Public Properties

    public float Elapsed => Game.LastFrameTime * 1000;
    #endregion

    #region Public Methods

    /// <summary>
    /// Stores nothing and returns the same value as Elapsed, so calling it changes no later
    /// reading.
    /// </summary>
    public float Capture() => Game.LastFrameTime * 1000;
    private GameFrameTimer() { }
    #endregion
    #endregion

    #region Accessors

    public static GameFrameTimer Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameFrameTimer();
            return _instance;
        }
    }

    #endregion
}
