/*
 * Groups ActivationZone instances and forwards calls to each of them. The IsActive,
 * IsWithinRadius, IsWithinMarkerRadius and IsSelected properties are true if any zone reports that
 * state. The watch methods stop at the first zone that returns true, so zones later in List are
 * not updated on that call. SelectionPhrase caches a phrase in zoneSelectionPhrase, which
 * SyncZoneProperties pushes to every zone.
 */
using System.Collections.Generic;
using GTA;
using GTA.Math;

namespace Selvedex.ModLib
{
	public sealed class ActivationZoneSet
	{
		public List<ActivationZone> List = new List<ActivationZone> { };

		private string zoneSelectionPhrase;
		public string SelectionPhrase
		{
			get
			{
				// Reads the phrase of the first zone and caches it; with an empty list it caches
				// and returns null.
				zoneSelectionPhrase = List.Count > 0 ? List[0].PromptPhrase : null;

				return zoneSelectionPhrase;
			}
			set
			{
				foreach (var zone in List)
				{
					zone.PromptPhrase = value;
				}

				zoneSelectionPhrase = value;
			}
		}

		public bool IsActive
		{
			get
			{
				foreach (var zone in List)
				{
					if (zone.IsActive)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsWithinRadius
		{
			get
			{
				foreach (var zone in List)
				{
					if (zone.IsWithinRadius)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsWithinMarkerRadius
		{
			get
			{
				foreach (var zone in List)
				{
					if (zone.IsWithinMarkerRadius)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsSelected
		{
			get
			{
				foreach (var zone in List)
				{
					if (zone.IsSelected)
					{
						return true;
					}
				}

				return false;
			}
		}

		public void Deactivate()
		{
			foreach (var zone in List)
			{
				zone.Deactivate();
			}
		}

		public void Clear()
		{
			List.Clear();
		}

		public void SyncZoneProperties()
		{
			foreach (var zone in List)
			{
				// Uses whatever phrase was last read or set through SelectionPhrase, which is null
				// before either happens.
				zone.PromptPhrase = zoneSelectionPhrase;
			}
		}

		public bool WatchForPlayerActivation()
		{
			// Short-circuits, so the marker and flag updates of later zones are skipped once one
			// zone is active.
			foreach (var zone in List)
			{
				if (zone.WatchForPlayerActivation())
				{
					return true;
				}
			}

			return false;
		}

		public bool WatchForActivation(Entity subject)
		{
			return WatchForActivation(subject.Position);
		}

		public bool WatchForActivation(Vector3 subject)
		{
			foreach (var zone in List)
			{
				if (zone.WatchForActivation(subject))
				{
					return true;
				}
			}

			return false;
		}

		public bool WatchForSelection(Vector3 subject)
		{
			foreach (var zone in List)
			{
				if (zone.WatchForSelection(subject, true))
				{
					return true;
				}
			}

			return false;
		}
	}
}
