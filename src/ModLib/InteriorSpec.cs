/*
 * Describes an interior by its handle, its position, an optional IPL, and lists of interiors and
 * IPLs to suppress while it is in use. Load activates it and unloads the conflicting entries;
 * Unload reverses this and restores them. The query methods resolve the interior found at Position
 * rather than InteriorId.
 */
using GTA;
using GTA.Math;

namespace Selvedex.ModLib
{
	public class InteriorSpec
	{
		public Vector3 Position;

		public bool RequiresOnlineMap;

		public int InteriorId;

		public int[] UnloadInteriorId = { };

		public int OnlineInteriorId = 0;

		public string IPL;

		public string[] UnloadIPL = { };

		public InteriorSpec()
		{ }

		public virtual void Load()
		{
			var interior = InteriorProxy.FromHandle(InteriorId);
			interior.Load(false);

			foreach (var id in UnloadInteriorId)
			{
				var unIntr = InteriorProxy.FromHandle(id);
				unIntr?.Unload(true);
			}

			foreach (var id in UnloadIPL)
			{
				var unIpl = IPLProxy.FromIPL(id);
				unIpl?.Remove();
			}

			if (IPL != null)
			{
				var ipl = IPLProxy.FromIPL(IPL);
				// Requests the IPL only when it is not already active.
				if (!ipl.IsActive)
				{
					ipl.Request();
				}
			}

			// Refreshes after the unloads and the IPL request so that the interior reflects those
			// changes.
			interior.Refresh();
		}

		public virtual void Unload()
		{
			InteriorProxy.FromHandle(InteriorId)?.Unload(true);
			InteriorProxy.FromHandle(OnlineInteriorId)?.Unload(true);
			IPLProxy.FromIPL(IPL)?.Remove();

			ReloadUnloaded();
		}

		private void ReloadUnloaded()
		{
			var interior = InteriorProxy.GetInteriorProxyAt(Position);
			interior?.Load(false);

			foreach (var id in UnloadInteriorId)
			{
				var unIntr = InteriorProxy.FromHandle(id);
				unIntr?.Load(false);
			}

			foreach (var id in UnloadIPL)
			{
				var unIpl = IPLProxy.FromIPL(id);
				unIpl?.Request();
			}

			// Looked up again after the restores, so the second load uses whichever interior is
			// found at Position at that point.
			interior = InteriorProxy.GetInteriorProxyAt(Position);
			interior?.Load(true);
		}

		public InteriorProxy GetInteriorProxy()
		{
			return InteriorProxy.GetInteriorProxyAt(Position);
		}

		public void Refresh()
		{
			InteriorProxy.GetInteriorProxyAt(Position)?.Refresh();
		}

		public bool IsReady()
		{
			var i = InteriorProxy.GetInteriorProxyAt(Position);

			if (i == null)
			{
				return false;
			}

			return i.IsReady();
		}

		public bool IsValid()
		{
			var i = InteriorProxy.GetInteriorProxyAt(Position);

			if (i == null)
			{
				return false;
			}

			return i.IsValid();
		}

		public bool Contains(Entity entity)
		{
			int currentId = entity.GetCurrentInteriorId();

			// A zero id counts as not inside, and is checked first so that an InteriorId of 0
			// cannot match.
			if (currentId == 0)
			{
				return false;
			}

			if (currentId == InteriorId)
			{
				return true;
			}

			// An OnlineInteriorId of 0 means no online variant.
			if (OnlineInteriorId != 0 && currentId == OnlineInteriorId)
			{
				return true;
			}

			return false;
		}
	}
}
