/*
 * Loads and unloads a map interior found by Position, swapping out listed interiors and IPLs while
 * it is active and restoring them afterwards. Load unloads the UnloadInteriorId interiors, removes
 * the UnloadIPL entries and requests IPL. Unload drops the interior and IPL again and then reloads
 * what Load removed. The remaining members read state from the interior proxy at Position or from
 * the player's current interior.
 */
using System;
using GTA;
using GTA.Math;

namespace Selvedex.ModLib;

public class InteriorInfo
{
    public Vector3 Position;
    public bool RequiresOnlineMap;
    public int[] UnloadInteriorId = Array.Empty<int>();
    public string[] UnloadIPL = Array.Empty<string>();
    public int InteriorId;
    public int OnlineInteriorId;
    public string IPL;

    public virtual void Load()
    {
        // The interior at Position is loaded with false before the swaps, then looked up again and
        // loaded with true after them. ReloadUnloaded repeats the same bracket.
        var mapInterior = InteriorProxy.GetInteriorProxyAt(Position);
        mapInterior?.Load(false);
        foreach (var handle in UnloadInteriorId)
        {
            var interior = InteriorProxy.FromHandle(handle);
            interior?.Unload(true);
        }
        foreach (var currentIPL in UnloadIPL)
        {
            var proxy = IPLProxy.FromIPL(currentIPL);
            proxy?.Remove();
        }
        if (IPL != null)
        {
            var instance = IPLProxy.FromIPL(IPL);
            if (!instance.IsActive)
                instance.Request();
        }
        mapInterior = InteriorProxy.GetInteriorProxyAt(Position);
        mapInterior?.Load(true);
    }

    /// <summary>
    /// Unloads both interior handles and removes IPL before restoring the unloaded interiors and
    /// IPLs, so the replaced map content returns after this interior goes.
    /// </summary>
    public virtual void Unload()
    {
        var proxy = InteriorProxy.FromHandle(InteriorId);
        proxy?.Unload(true);
        var onlineproxy = InteriorProxy.FromHandle(OnlineInteriorId);
        onlineproxy?.Unload(true);
        IPLProxy.FromIPL(IPL)?.Remove();
        ReloadUnloaded();
    }

    void ReloadUnloaded()
    {
        InteriorProxy mapInterior;
        
        mapInterior = InteriorProxy.GetInteriorProxyAt(Position);
        mapInterior?.Load(false);
        foreach (var handle in UnloadInteriorId)
        {
            var interior = InteriorProxy.FromHandle(handle);
            interior?.Load(false);
        }
        foreach (var ipl in UnloadIPL)
        {
            var proxy = IPLProxy.FromIPL(ipl);
            proxy?.Request();
        }
        mapInterior = InteriorProxy.GetInteriorProxyAt(Position);
        mapInterior?.Load(true);
    }

    public InteriorProxy GetInteriorProxy()
        => InteriorProxy.GetInteriorProxyAt(Position);

    public void Refresh()
    {
        var proxy = InteriorProxy.GetInteriorProxyAt(Position);
        proxy?.Refresh();
    }

    public bool IsReady()
    {
        var proxy = InteriorProxy.GetInteriorProxyAt(Position);
        if (proxy is null)
            return false;
        return proxy.IsReady();
    }

    public bool IsValid()
    {
        var proxy = InteriorProxy.GetInteriorProxyAt(Position);
        if (proxy is null)
            return false;
        return proxy.IsValid();
    }

    public bool IsPlayerWithin
    {
        get
        {
            var player = Game.Player;
            var checkInterior = player.Character.CurrentInteriorProxy;
            if (checkInterior == null)
                return false;
            var playerInteriorHash = checkInterior.Handle;
            // Matches the player's current interior handle against InteriorId, or against
            // OnlineInteriorId when that is nonzero. The result is false when the player is in no
            // interior.
            if (playerInteriorHash == InteriorId)
                return true;
            if (OnlineInteriorId != 0 && playerInteriorHash == OnlineInteriorId)
                return true;
            return false;
        }
    }
}
