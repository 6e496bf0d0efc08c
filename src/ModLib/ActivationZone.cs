/*
 * A zone tied to a fixed point or to an entity that tracks whether a subject is inside its radius,
 * draws a ground marker while the subject is near, and shows a key prompt when the zone becomes
 * active. SetTarget must be called before WatchForActivation does anything; until then it returns
 * false. WatchForActivation updates IsActive with hysteresis: the zone turns on at Radius and
 * turns off only beyond Radius plus ActiveBuffer, or when Predicate fails. It also sets the
 * IsJustActive and IsJustInactive flags by comparing with the previous call. WatchForSelection
 * builds on it, reading the context control or SelectionKey and showing or clearing the prompt
 * through TextUI or the game's help text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.UI;
using Control = GTA.Control;
using Screen = GTA.UI.Screen;

namespace Selvedex.ModLib
{
	public sealed class ActivationZone
	{
		/// <summary>
		/// Blue with an alpha of 32 out of 255, so the default marker is mostly see-through.
		/// </summary>
		public static readonly Color
			DefaultMarkerColor = Color.FromArgb(32, Color.Blue.R, Color.Blue.G, Color.Blue.B);

		public static readonly float
			DefaultMarkerScale_General = 1.75f,
			DefaultMarkerScale_OnFoot = 1.5f;

		public IModTextUI TextUI;

		/// <summary>
		/// Called on every WatchForActivation call, even when the subject is far away; the default
		/// accepts always.
		/// </summary>
		public ActivationPredicate Predicate = Default_Predicate;

		private static bool Default_Predicate(ActivationZone zone)
		{
			return true;
		}

		/// <summary>
		/// Holds the id returned by TextUI.ShowHelp so that ClearHelp can remove that message;
		/// Deactivate resets it to 0.
		/// </summary>
		private int PrompMessageId;

		public bool PromptEnabled = true;
		public string PromptPhrase = "to activate";
		public BeepType PromptBeep = BeepType.Info;
		public int PromptDuration = 15000;

		// these fields properties exist to prevent the public from freely changing
		// the zone's key variables, which could cause strange behaviors. It also
		// allows faster test-calling of certain values.
		// PUBLIC FIELDS
		#region Public Field Properties

		private ActivationTargetType targetType;

		private Vector3 targetPosition;

		private Entity targetEntity;

		public bool UndefineOnInactive;

		/// <summary>
		/// Radius is the entry distance and ActiveBuffer the extra slack before leaving; with
		/// Radius 2 and ActiveBuffer 1, the zone turns on at a distance of 2 or less and stays on
		/// until the distance exceeds 3.
		/// </summary>
		public float
			Radius,
			ActiveBuffer;

		#endregion Public Field Properties
		// PUBLIC METHODS & PROPERTIES
		#region Public Field Methods & Properties



		public ActivationTargetType TargetType
		{
			get
			{
				return targetType;
			}
		}

		public Entity TargetEntity
		{
			get
			{
				return targetEntity;
			}
		}

		public Vector3 TargetPosition
		{
			get
			{
				return targetPosition;
			}
		}

		public bool IsTargeting(Entity entity)
		{
			return entity != null
				&& targetEntity == entity;
		}

		/// <summary>
		/// For an entity target this compares against the entity's position at the moment of the
		/// call, and returns false when there is no entity.
		/// </summary>
		public bool IsTargeting(Vector3 position)
		{
			switch (TargetType)
			{
				case ActivationTargetType.FixedPosition:
					return targetPosition == position;
				default:
					return targetEntity != null
						&& targetEntity.Position == position;
			}
		}

		/// <summary>
		/// The position of an entity target is read fresh on each call; the Entity case expects
		/// targetEntity to be set.
		/// </summary>
		public Vector3 GetTargetPoint()
		{
			switch (targetType)
			{
				case ActivationTargetType.FixedPosition:
					return targetPosition;
				case ActivationTargetType.Entity:
					return targetEntity.Position;
				default:
					return Vector3.Zero;
			}
		}

		public bool IsTargetEntityExtantAndAlive
		{
			get
			{
				// The null-conditional gives null for a missing entity, which is not equal to
				// true. Exists is checked before IsAlive so that a deleted entity is not queried.
				return TargetEntity?.Exists() == true && TargetEntity.IsAlive;
			}
		}

		public bool TryGetExtantAndAliveTargetEntity<T>(out T entity) where T : Entity
		{
			// The as cast yields null when the entity is of another type, so the method also
			// returns false in that case.
			entity = IsTargetEntityExtantAndAlive ? TargetEntity as T : null;
			return entity != null;
		}

		public bool DrawMarker;

		public MarkerType MarkerType = MarkerType.VerticalCylinder;

		public Color
			MarkerColor = DefaultMarkerColor;

		public float MarkerRadius = 20f,
			MarkerScale = DefaultMarkerScale_OnFoot;

		/// <summary>
		/// Caches the ground-level marker position; Vector3.Zero means not yet computed, and
		/// ClearTarget resets it so that a new target is probed again.
		/// </summary>
		private Vector3 MarkerPosition = Vector3.Zero;

		public bool IsActive
		{
			get;
			private set;
		}

		public bool IsJustActive
		{
			get;
			private set;
		}

		public bool IsJustInactive
		{
			get;
			private set;
		}

		public bool IsPredicated
		{
			get;
			private set;
		}

		public bool IsWithinRadius
		{
			get;
			private set;
		}

		public bool IsWithinMarkerRadius
		{
			get;
			private set;
		}

		public byte MarkerOpacity
		{
			get
			{
				return MarkerColor.A;
			}
			set
			{
				// Rebuilds the colour with the new alpha and keeps the RGB channels.
				MarkerColor = Color.FromArgb(value,
					MarkerColor.R,
					MarkerColor.G,
					MarkerColor.B);
			}
		}

		// *** SELECTION ***
		public bool IsSelected
		{
			get;
			private set;
		}

		/// <summary>
		/// Keys.None means the game's Context control is used instead of a keyboard key.
		/// </summary>
		public Keys SelectionKey = Keys.None;

		#endregion Public Field Methods & Properties

		public ActivationZone()
		{

		}

		public ActivationZone(Vector3 target, float radius, float buffer)
			: this()
		{
			SetTarget(target, radius, buffer);
		}

		public ActivationZone(Entity target, float radius, float buffer)
			: this()
		{
			SetTarget(target, radius, buffer);
		}

		public bool IsTargetSet
		{
			get;
			private set;
		}

		public void SetTarget(Portal target, float buffer)
		{
			SetTarget(target.Position, target.Radius, buffer);
		}

		public void SetTarget(Vector3 target, float radius, float buffer)
		{
			// Clears first so that flags and the cached marker position from a previous target do
			// not carry over.
			ClearTarget();

			targetType = ActivationTargetType.FixedPosition;

			Vector3 _target = target;
			float
				_radius = radius,
				_buffer = buffer;

			targetPosition = _target;
			Radius = _radius;
			ActiveBuffer = _buffer;

			IsTargetSet = true;
		}

		public void SetTarget(Entity target, float radius, float buffer)
		{
			ClearTarget();

			// A null or non-existent entity leaves the zone cleared, with IsTargetSet false.
			if (target != null && target.Exists())
			{
				targetType = ActivationTargetType.Entity;

				Entity _target = target;
				float
					_radius = radius,
					_buffer = buffer;

				targetEntity = _target;
				Radius = _radius;
				ActiveBuffer = _buffer;

				IsTargetSet = true;
			}
		}

		public void ClearTarget()
		{
			Deactivate();

			targetPosition = Vector3.Zero;
			targetEntity = null;
			targetType = ActivationTargetType.FixedPosition;
			Radius = 0;
			ActiveBuffer = 0;
			MarkerPosition = Vector3.Zero;

			IsTargetSet = false;
		}

		public void SetPrompt(string phrase, BeepType beep)
		{
			PromptPhrase = phrase;
			PromptBeep = beep;
		}

		public void Deactivate()
		{
			IsActive = false;
			IsJustActive = false;
			IsJustInactive = false;
			IsWithinRadius = false;
			IsWithinMarkerRadius = false;
			IsSelected = false;

			PrompMessageId = 0;
		}

		public bool WatchForPlayerActivation()
		{
			return WatchForActivation(Game.Player.Character.Position);
		}

		public bool WatchForActivation(Entity subject)
		{
			return WatchForActivation(subject.Position);
		}

		public bool WatchForActivation(Vector3 subject)
		{
			// Returns without touching any flag, so the state left by ClearTarget stays as it is.
			if (!IsTargetSet)
			{
				return false;
			}

			var targetPoint = GetTargetPoint();
			var distance = subject.DistanceTo(targetPoint);


			IsPredicated = Predicate(this);
			IsWithinRadius = distance <= Radius;

			var _wasActive = IsActive;

			// Entering needs both the inner radius and the predicate. Leaving happens on a
			// predicate failure or when the distance passes the wider Radius + ActiveBuffer.
			if (!IsActive && IsWithinRadius && IsPredicated)
			{
				IsActive = true;
			}
			else if (IsActive)
			{
				if (!IsPredicated || distance > (Radius + ActiveBuffer))
				{
					IsActive = false;
					// Leaving the zone also drops any selection.
					IsSelected = false;
				}
			}

			// Each flag is true only on the call where IsActive changed.
			IsJustActive = !_wasActive && IsActive;
			IsJustInactive = _wasActive && !IsActive;

			// The marker logic is separate from activation: the marker is drawn only while the
			// subject is within MarkerRadius, the predicate holds, DrawMarker is set and the zone
			// is not yet active.
			if (distance <= MarkerRadius)
			{

				// find the real 'Z' for the marker.
				if (IsPredicated && DrawMarker && !IsActive)
				{
					if (MarkerPosition == Vector3.Zero)
					{
						// Probes the ground once below the target and places the marker 0.1 below
						// the ground height; if the probe fails, the raw target point is used.
						if (World.GetGroundHeightExcludingProps(targetPoint, out float groundHeight, 0))
						{
							MarkerPosition = new Vector3(targetPoint.X, targetPoint.Y, groundHeight - 0.1f);

						}
						else
						{
							MarkerPosition = targetPoint;
						}
					}

					World.DrawMarker(MarkerType, MarkerPosition, Vector3.Zero, Vector3.Zero, Vector3.One * MarkerScale, MarkerColor);
				}


				IsWithinMarkerRadius = true;
			}
			else
			{
				IsWithinMarkerRadius = false;
			}

			return IsActive;
		}

		// *** SELECTION ***

		public void ClearSelection()
		{
			IsSelected = false;
		}

		/// <summary>
		/// If the zone is not active, or a kept selection already exists, the key is not read. Only
		/// the exit edge is handled then: the prompt is cleared and the target is optionally
		/// undefined.
		/// </summary>
		public bool WatchForSelection(Vector3 subject, bool keepPriorSelection = true)
		{
			if (!WatchForActivation(subject)
				|| (keepPriorSelection && IsSelected))
			{
				if (IsJustInactive)
				{
					ClearSelectionPrompt();

					if (UndefineOnInactive)
					{
						ClearTarget();
					}
				}

				// Passing false discards a selection every frame the zone is inactive.
				if (!keepPriorSelection)
				{
					IsSelected = false;
				}

				return IsSelected;
			}

			// make sure default kb biding isn't triggered in the event
			// the key has not been custom bound.
			Game.DisableControlThisFrame(Control.Context);

			// With no custom key, only a fresh press of the Context control selects. With a custom
			// key, IsKeyPressed reads held state, so selection repeats while the key is down.
			if ((SelectionKey == Keys.None && Game.IsControlJustPressed(Control.Context))
				|| Game.IsKeyPressed(SelectionKey))
			{
				IsSelected = true;

				ClearSelectionPrompt();

				return true;
			}
			else
			{
				IsSelected = false;

				// The prompt is sent only on the frame the zone became active, not on every frame.
				if (IsJustActive)
				{
					ShowSelectionPrompt();
				}

				return false;
			}
		}

		private void ClearSelectionPrompt()
		{
			if (!PromptEnabled)
			{
				return;
			}

			if (TextUI == null)
			{
				Screen.ClearHelpText();
			}
			else
			{
				TextUI.ClearHelp(PrompMessageId);
			}
		}

		private void ShowSelectionPrompt()
		{
			if (!PromptEnabled)
			{
				return;
			}

			// ~INPUT_CONTEXT~ is the game's help-text token that renders the button bound to
			// Context.
			string keyName = SelectionKey == Keys.None ? "~INPUT_CONTEXT~" : SelectionKey.ToString();
			bool beepEnabled;

			if (TextUI == null)
			{
				string msg = "Press " + keyName + " " + PromptPhrase + ".";
				// The game help path takes only a bool, so only BeepType.Info produces a beep.
				beepEnabled = PromptBeep == BeepType.Info;
				Screen.ShowHelpText(msg, PromptDuration, beepEnabled);
			}
			else
			{
				PrompMessageId = TextUI.ShowHelp("Press " + keyName + " " + PromptPhrase + ".", PromptDuration, PromptBeep);
			}
		}
	}
}
