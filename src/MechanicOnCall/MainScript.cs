/*
 * Runs a mechanic-on-call mod as one game script that builds and connects the shared subsystems:
 * player memory per character model, insurance and garage visits, mechanic visits, a
 * future-message schedule and locked-vehicle persistence. The constructor loads settings and saved
 * memory and, outside safe mode, adds an iFruit phone contact. Each frame the early tick drives
 * the phone and the LemonUI pool, and the main tick runs theft detection, each subsystem's tick
 * and any pending save. Initialization builds text displays, message hooks and menus, then hands
 * work that touches game objects to a Bebop worker that waits for a controllable player and makes
 * the contact's headshot icon. The main menu, opened from the contact or a hotkey, is the hub for
 * repairs, claims, debt, estimates and bills, and the other classes reach this script's state and
 * cash handling through IMainScript.
 */
#nullable enable
#pragma warning disable IDE1006
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GTA;
using GTA.Graphics;
using GTA.Math;
using GTA.UI;
using iFruitAddon2;
using LemonUI;
using LemonUI.Elements;
using LemonUI.Menus;
using LemonUI.TimerBars;
using Selvedex.Bebop;
using Selvedex.Core;
using Selvedex.LemonUI;
using Selvedex.ModLib;
using Alignment = GTA.UI.Alignment;
using Msg = Selvedex.ModLib.FutureMessage;
using MsgExpr = Selvedex.ModLib.FutureMessageExpression;
#pragma warning restore IDE1006

namespace Selvedex.MechanicOnCall
{
	/// <summary>
	/// Declares the LemonUI object pool and iFruit scripts as required by this script, since both
	/// are used from the first tick.
	/// </summary>
	[ScriptAttributes(
		Author = "Alex Marlow",
		SupportURL = "https://support.example/scripts/mechanic-on-call"
	)]
	[RequireScript(typeof(ObjectPool))]
	[RequireScript(typeof(CustomiFruit))]
	public sealed class MainScript: MainScriptProto, IMainScript, IModInternals
	{
		/// <summary>
		/// Order matters: the subsystems are built first so the LoadSettings(DataFile, CultureInfo)
		/// override below can hand each one its section, and LoadMemory runs after them so every
		/// object that restores a saved section exists.
		/// </summary>
		public MainScript()
		{
			// Immutables
			Hacks = new ScriptHacks(this);
			// CreateNewPlayerData is the factory the database uses when a character model has no
			// saved record yet.
			PlayerDatabase = new PlayerDatabase<PlayerData>(ModSubDirectory, CreateNewPlayerData, this);
			// Insurance receives the auto shop, parking spot and garage libraries it chooses
			// locations from.
			Insurance = new InsuranceCompany(this, AutoShopLibrary.Entries, ParkingSpotLibrary.Entries, GarageLibrary.Entries);
			MechanicVisit = new MechanicVisit(this);
			MessageSchedule = new FutureMessageSchedule(this);
			LockedVehicles = new LockedVehicleManager(this);
			MenuNotifier = new MenuNotification(this);

			// Text Renderers
			liveDiagActivity = new TextElementBlockActivity(Activities, "LiveDiagText");
			// Both text renderers are registered in Activities under these names, and
			// InitializeUpdateText and InitializeLiveDiagInfo style and position them later.
			textUpdateActivity = new TextElementActivity(Activities, "TextUpdates");

			// Initialize settings & memory
			LoadSettings();
			// The folder is made before LoadMemory and any save, because the save file SaveMemory
			// writes lives in ModSubDirectory.
			AssureModSubFolder();
			LoadMemory();

			// Load player memory
			PlayerData = GetPlayerData();

			// Attach to iFruit
			if ( !Config.SafeMode )
			{
				// In safe mode phonePlugin and mechanicContact stay null, so the menu can then be
				// reached only by the hotkey; the tick and ClosePhone use null-conditional calls
				// for that reason.
				phonePlugin = new CustomiFruit();
				// DialTimeout sets how long the call rings before Answered fires and the main menu
				// opens.
				mechanicContact = new iFruitContact(MechanicSpec.Name)
				{
					DialTimeout = Config.DialDuration,
					Active = true,
				};
				// The Answered handler is attached before the contact joins the plugin's contact
				// list.
				SetupPhoneContact();
				Logger?.Log($"Phone Contact: setup.");
			}
			else
			{
				Logger?.Log($"Phone Contact: skipped in SAFE MODE.");
			}

			// LemonUI
			luiObjectPool.Add(helpPopup);
			luiObjectPool.Add(TimerBars);

			// Register to peer events
			KeyDown += OnScriptKeyDown;

			// Done
			Logger?.Log($"Script Constructor: completed.");
		}

		internal readonly ScriptHacks Hacks;
		internal readonly FutureMessageSchedule MessageSchedule;
		internal readonly PlayerDatabase<PlayerData> PlayerDatabase;
		internal readonly MechanicVisit MechanicVisit;
		internal readonly InsuranceCompany Insurance;
		internal readonly LockedVehicleManager LockedVehicles;
		/// <summary>
		/// Cached record for the character model last resolved by the parameterless GetPlayerData;
		/// it is replaced whenever the player's model hash changes.
		/// </summary>
		internal PlayerData PlayerData;

		readonly CustomiFruit phonePlugin;
		readonly iFruitContact mechanicContact;
		/// <summary>
		/// Both headshot fields stay unset until InitializePhoneContactIcon's worker reaches its
		/// last step.
		/// </summary>
		Txd mechanicHeadshotTxd;
		TextureAsset mechanicHeadshotTextureAsset;
		readonly MenuNotification MenuNotifier;
		readonly ITextActivity textUpdateActivity;
		readonly ITextActivity liveDiagActivity;
		readonly ObjectPool luiObjectPool = new ObjectPool();
		readonly HelpPopup helpPopup = new HelpPopup();
		readonly TimerBarCollection TimerBars = new TimerBarCollection();
		/// <summary>
		/// Throttles live-stats refreshes while the main menu is open to one per 1500 of the
		/// elapsed time passed to CheckForElapse.
		/// </summary>
		readonly ITimeout LiveStatsInterval = new LocalTimeout(1500d);
		/// <summary>
		/// Throttles DetectVehicleTheft the same way, to one check per 250.
		/// </summary>
		readonly ITimeout VehicleUpdateInterval = new LocalTimeout(250d);

		public string MenuTitleText => MechanicSpec.Name + " On Call";

		// :Core:
		protected override void OnTickEarly(float frameTime)
		{
			// The iFruit plugin must be updated every frame for the phone and its contacts to
			// work; running it and the LemonUI pool early lets menu input be handled before the
			// main logic.
			phonePlugin?.Update();
			luiObjectPool.Process();
		}

		/// <summary>
		/// SaveMemory() without arguments only marks data to save, so the IsMarkedToSave check at
		/// the end of the tick is where marked changes, including those made earlier in this tick,
		/// are written to disk.
		/// </summary>
		protected override void OnTickMain(float frameTime)
		{
			if ( !Config.DisableTheftDetection )
			{
				DetectVehicleTheft(frameTime);
			}
			MechanicVisit.Tick();
			Insurance.Tick(frameTime);
			LockedVehicles.Tick(frameTime);
			// A true result from the schedule's tick leads to a deferred save, which the check
			// just below then writes in the same tick.
			if ( MessageSchedule.Tick(frameTime) )
				SaveMemory();
			if ( PlayerDatabase.IsMarkedToSave )
				SaveMemory(immediately: true);
		}

		/// <summary>
		/// Shift must match exactly, so a binding without Shift does not fire while Shift is held,
		/// and the reverse.
		/// </summary>
		bool MatchKey(KeyEventArgs e, Keys keyCode, bool shft) =>
			(e.KeyCode == keyCode) &&
			(e.Shift == shft);

		/// <summary>
		/// The hotkey is ignored while any other menu is open, while the phone control is disabled,
		/// or while the player has no control, so it cannot open a menu over a cutscene or another
		/// menu; while the main menu is open it closes it. F10 works only in debug mode.
		/// </summary>
		void OnScriptKeyDown(object sender, KeyEventArgs e)
		{
			// A ForceMenuKey of zero turns the configured hotkey off; F10 stays available in debug
			// mode either way.
			if
			(
				((Config.ForceMenuKey != 0) && MatchKey(e, Config.ForceMenuKey, Config.ForceMenuKeyShift)) ||
				(Config.DebugMode && MatchKey(e, Keys.F10, false))
			)
			{
				if ( IsAnyMenuOpen && !mainMenu!.Visible ) return;
				if ( !Game.IsControlEnabled(GTA.Control.Phone) )
					return;
				if ( !Game.Player.CanControlCharacter )
					return;
				// The phone is closed first so it does not stay up under the menu.
				phonePlugin?.Close();
				if ( mainMenu!.Visible )
					mainMenu.Visible = false;
				else
				{
					Logger?.Log($"Menu forced opened by hotkey.");
					mainMenu.OpenFresh();
				}
				// Marks the key as consumed once the hotkey has toggled the menu.
				e.Handled = true;
			}
		}

		/// <summary>
		/// Only UI and bookkeeping are set up here; anything that needs game objects waits for the
		/// deferred Bebop program below.
		/// </summary>
		protected override void OnInitialize()
		{
			// Runtime is bound to this script before anything else in initialization uses it.
			Runtime.BindTo(this);
			// Checked before the menus exist, since rectification, when needed, only schedules a
			// worker that reloads and resaves memory.
			ProcessMemoryCultureRectification();

			// 2.1.0 Rework
			Logger?.Log($"Script Init: Activity for update-text displays.");
			InitializeUpdateText();
			Logger?.Log($"Script Init: Activity for diag-info displays.");
			InitializeLiveDiagInfo();
			Logger?.Log($"Script Init: MessageSchedule.");
			InitializeMessageSchedule();
			Logger?.Log($"Script Init: Insurance");
			Insurance.Initialize();
			Logger?.Log($"Script Init: Persistence");
			LockedVehicles.Initialize();

			// Setup Menus
			SetupMenus();
			Logger?.Log($"Menus: setup.");

			// Anything that changes game state under the hood is deferred.
			// This solves (a) the initial invisibility of the player,
			// and (b) an adjacent bug concerning switching to the mechanic
			// ped before having been re-assumed.
			Logger?.Log($"Script Init: Deferring game-object-using init..");
			// The program polls every 500 for a controllable player for up to 3000; on timeout it
			// aborts and still sets isDeferredInitComplete so code waiting on that flag is not
			// left waiting.
			Bebop.Perform
			(
				Start =>
				Start
					.withSetup( Continuity => { Logger?.Log($"Script Init (Deferred): begun; awaiting PC detection."); } )
					.withCleanup( Continuity => { Logger?.Log($"Script Init (Deferred): done."); } )

					.Await( Continuity => Game.Player.CanControlCharacter )
					.withInterval(500f).withTimeout(3000f, Continuity =>
					{
						Logger?.Log($"Script Init (Deferred): unable to detect PC as controllable.");
						Continuity.DeclareAbort();
						isDeferredInitComplete = true;
					})
					.Do( Continuity => { Logger?.Log($"Script Init (Deferred): PC detected as extant and controllable after {Continuity.CycleCount} .5 sec. await cycle(s)."); } )
					.Do( Continuity => { Logger?.Log($"Script Init (Deferred): Waiting {Config.InitSafetyWait} per settings."); } )
					.Wait(Config.InitSafetyWait)

					.Do( Continuity =>
					{
						Logger?.Log($"Script Init (Deferred): First readying of PC memory.");
						// The result is discarded; the call only makes sure PlayerData is cached
						// for whichever character is active now that the player can be controlled.
						GetPlayerData(); // Just ready it here

						if ( !Config.DisableContactIcon )
						{
							Logger?.Log($"Script Init (Deferred): Bebop Worker for phone contact icon.");
							InitializePhoneContactIcon();
						}
						else
						{
							Logger?.Log($"Script Init (Deferred): phone contact icon disabled in settings.");
							// With the icon disabled the deferred work ends here, so the
							// completion flag is set directly instead of by the headshot worker.
							isDeferredInitComplete = true;
						}
					})
			);
		}

		/// <summary>
		/// In safe mode the notice shows the menu key, because the phone contact is not available
		/// then.
		/// </summary>
		protected override void OnTickInitial()
		{
			if ( Config.SafeMode )
				Notify($"{AssemblyDescriptor} has started in ~r~SAFE MODE~s~.\nMenu Key:{Config.ForceMenuKeyDescriptor}");
			else if ( Config.StartStopNotifications )
			{
				if ( Logger == null )
					Notify($"{AssemblyDescriptor} has started.");
				else
					Notify($"{AssemblyDescriptor} has started with logging.");
			}
		}

		/// <summary>
		/// Visits and insurance are reset before the phone contact and menus are removed, and the
		/// headshot texture dictionary is released last.
		/// </summary>
		protected override void OnAborted()
		{
			MechanicVisit.Reset();
			Insurance.Reset();
			TeardownPhoneContact();
			TeardownMenus();
			mechanicHeadshotTxd.MarkAsNoLongerNeeded();

			var (name, version) = AssemblyHelper.GetThisNameAndVersion();
			if ( Config.StartStopNotifications )
				Notify($"{name} {version} has stopped.");
		}

		/// <summary>
		/// Adds the iFruit and LemonUI dependencies to the base class's dependency log.
		/// </summary>
		protected override void LogDependencies()
		{
			base.LogDependencies();
			LogDependency<CustomiFruit>();
			LogDependency<ObjectPool>();
		}

		/// <summary>
		/// Writes the resolved hotkey, mechanic settings and insurance name to the log at startup.
		/// </summary>
		protected override void LogStartupInfo()
		{
			base.LogStartupInfo();
			if ( Config.SafeMode )
				Logger?.Log($"SAFE MODE: engaged per settings; menu key {Config.ForceMenuKeyDescriptor}");
			Logger?.Log($"Main Menu: hotkey({Config.ForceMenuKeyDescriptor})");
			Logger?.Log($"Mechanic: name({MechanicSpec.Name}), model({MechanicSpec.Model}), voice({MechanicSpec.Voice}), vehicle({MechanicVehicleSpec.Model})");
			Logger?.Log($"Insurance: name({Insurance.Name})");
		}

		protected override IModConfig GetScriptConfig() => Config;
		internal readonly Configuration Config = new();
		internal readonly MechanicSpec MechanicSpec = new();
		internal readonly MechanicVehicleSpec MechanicVehicleSpec = new();
		internal readonly MechanicBillSettings MechanicBilling = new();
		internal readonly MechanicData MechanicData = new();
		/// <summary>
		/// Exposes the base class's BaseDirectory through the IMainScriptProto interface.
		/// </summary>
		string IMainScriptProto.BaseDirectory => base.BaseDirectory;

		// :IModInternals:
		ITextActivity IModInternals.LiveDiagActivity => liveDiagActivity;
		void IModInternals.UpdateLiveDiagInfo() => UpdateLiveDiagInfo();
		void IMainScript.ActivateLiveStats(bool activate) => ActivateLiveStats(activate);

		// :IMainScript:
		ObjectPool IMainScript.LuiObjectPool => luiObjectPool;
		Configuration IMainScript.Config => Config;
		bool IMainScript.IsInSafeMode => Config.SafeMode;
		MechanicData IMainScript.MechanicData => MechanicData;
		PlayerData? IMainScript.PlayerData => PlayerData;
		PlayerDatabase<PlayerData> IMainScript.PlayerDatabase => PlayerDatabase;
		MechanicVisit IMainScript.MechanicVisit => MechanicVisit;
		GarageVisit IMainScript.GarageVisit => Insurance.GarageVisit;
		/// <summary>
		/// True while either a mechanic visit or an insurance garage visit runs, so callers can
		/// keep the two from overlapping.
		/// </summary>
		bool IMainScript.IsAnyVisitActive => MechanicVisit.IsActive || Insurance.GarageVisit.IsActive;
		InsuranceCompany IMainScript.Insurance => Insurance;
		ScriptHacks IMainScript.Hacks => Hacks;
		MenuNotification IMainScript.MenuNotifier => MenuNotifier;
		FutureMessageSchedule IMainScript.MessageSchedule => MessageSchedule;
		LockedVehicleManager IMainScript.LockedVehicles => LockedVehicles;
		TimerBarCollection IMainScript.TimerBars => TimerBars;
		MechanicSpec IMainScript.MechanicSpec => MechanicSpec;
		VehicleSpec IMainScript.MechanicVehicleSpec => MechanicVehicleSpec;
		MechanicBillSettings IMainScript.MechanicBilling => MechanicBilling;
		StatsPanel IMainScript.MechanicStatsPanel => mechanicStatsPanel;
		StatsInfo IMainScript.CashStatsInfo => cashStats;
		StatsInfo IMainScript.CreditStatsInfo => creditStats;
		void IMainScript.RefreshStats() => RefreshMechanicStats();
		public void ClosePhone() => phonePlugin?.Close();
		/// <summary>
		/// Lets other classes switch the cancel-visit menu item on and off through the interface.
		/// </summary>
		bool IMainScript.CanCancelCall { get => cancelCallCommand.Enabled; set => cancelCallCommand.Enabled = value; }
		void IMainScript.OnVisitFinished() => LogBebopSummary();

		/// <summary>
		/// Subsystem menus are hidden first, then the main menu, then any menu still visible in the
		/// shared pool.
		/// </summary>
		void IMainScript.HideMenus()
		{
			MechanicVisit.HideMenus();
			Hacks.HideMenus();
			Insurance.HideMenus();
			mainMenu!.Visible = false;
			luiObjectPool.HideAllMenus();
		}

		// :Configuration:
		protected override void LoadSettings(DataFile file, CultureInfo culture)
		{
			MechanicSpec.LoadSettings(file, "Mechanic", culture);
			MechanicVehicleSpec.LoadSettings(file, "Mechanic", culture);
			MechanicBilling.LoadSettings(file, "Mechanic", culture);
			Insurance.LoadSettings(file, "Insurance", culture);
			LockedVehicles.LoadSettings(file, "Persistence", culture);
			Hacks.LoadSettings(Config, file, "Hacks", culture);
		}

		/// <summary>
		/// Writes to the same section names LoadSettings reads, so a round trip keeps each
		/// subsystem's values in place.
		/// </summary>
		protected override void SaveSettings(DataFile file, CultureInfo culture)
		{
			MechanicSpec.SaveSettings(file, "Mechanic", culture);
			MechanicVehicleSpec.SaveSettings(file, "Mechanic", culture);
			MechanicBilling.SaveSettings(file, "Mechanic", culture);
			Insurance.SaveSettings(file, "Insurance", culture);
			LockedVehicles.SaveSettings(file, "Persistence", culture);
			Hacks.SaveSettings(file, "Hacks", culture);
		}

		// :Memory:
		internal PlayerData CreateNewPlayerData(uint subject) => new PlayerData(this, subject);
		/// <summary>
		/// Resolves by character model hash and returns null for a missing or deleted ped; unlike
		/// the parameterless overload it never replaces the cached PlayerData field, so looking up
		/// another ped leaves the player's record in place.
		/// </summary>
		public PlayerData? GetPlayerData(Ped ped, bool addIfNew = false)
		{
			if ( (ped == null) || (!ped.Exists()) ) return null;
			var hash = (uint)ped.Model.Hash;
			if ( PlayerData?.SubjectModel == hash )
				return PlayerData; // Cacheo hito
			return PlayerDatabase.GetData(hash, culture: MemoryCulture.Active, addIfNew: addIfNew);
		}

		/// <summary>
		/// Same lookup keyed directly by model hash, used for message recipients; with addIfNew
		/// false an unknown hash gives null.
		/// </summary>
		public PlayerData? GetPlayerData(uint ped, bool addIfNew = false)
		{
			if ( PlayerData?.SubjectModel == ped )
				return PlayerData; // Cacheo hito
			return PlayerDatabase.GetData(ped, culture: MemoryCulture.Active, addIfNew: addIfNew);
		}

		/// <summary>
		/// Replaces the cache when the player's model changes and always creates a record for a new
		/// model. For example, after switching characters the hash no longer matches SubjectModel,
		/// the database returns or creates that model's record, and later calls hit the cache until
		/// the next switch.
		/// </summary>
		public PlayerData? GetPlayerData()
		{
			var pc = Game.Player.Character;
			if ( (pc == null) || (!pc.Exists()) )
			{
				Logger?.Log($"Memory: unable to locate PC to remember.");
				return null; // Avoid Access Violation
			}
			var hash = (uint)pc.Model.Hash;
			if ( PlayerData?.SubjectModel == hash )
				return PlayerData; // Cacheo hito
			PlayerData = PlayerDatabase.GetData(hash, culture: MemoryCulture.Active, addIfNew: true);
			Logger?.Log($"Memory: PC resolved; modelHash({hash}), identity({PlayerId.GetIdentityOf(pc)})");
			return PlayerData;
		}

		/// <summary>
		/// Replaces the current model's record with a fresh one both in the cache and in the
		/// database, so the old regard, debt and history are dropped for that character.
		/// </summary>
		public void ResetPlayerData()
		{
			var hash = (uint)Game.Player.Character.Model.Hash;
			PlayerData = CreateNewPlayerData(hash);
			PlayerDatabase.AssignData(hash, PlayerData);
			Logger?.Log($"Memory: reset player character; modelHash({hash})");
		}

		/// <summary>
		/// The file next to the script (Filename with .sav) is preferred and the one in
		/// ModSubDirectory is the fallback. A file with no SaveCulture entry is taken to be in the
		/// local culture, and it counts as rectified only when that name equals the invariant
		/// culture's name; with no file at all there is nothing to convert.
		/// </summary>
		void LoadMemory()
		{
			// Main File
			string mainFile = Path.ChangeExtension(Filename, ".sav");
			// Backup File
			string backupFile = Path.Combine(ModSubDirectory, $"{ModName}.SAV");
			// Priority to the main file
			string memoryFile = (File.Exists(mainFile)) ? mainFile : backupFile;

			Logger?.Log($"Memory: loading; main-file({Path.GetFileName(memoryFile)})");

			// Check for Culture format
			bool didSaveBefore = File.Exists(memoryFile);
			// Loading runs whether or not the file exists; the sections below then find nothing in
			// a missing file.
			DataFile file = DataFile.Load(memoryFile);
			if ( didSaveBefore )
			{
				string saveCultureName = file.GetValue("Meta", "SaveCulture", DataCultures.LocalDefault.GetName());
				if ( saveCultureName == MemoryCulture.Invariant.GetName() )
				{
					MemoryCulture.IsRectified = true;
					Logger?.Log($"Memory: stable cultural format detected({saveCultureName})");
				}
				else
				{
					MemoryCulture.IsRectified = false;
					Logger?.Log($"Memory: possibly unstable cultural format detected({saveCultureName})");
				}
			}
			else
			{
				Logger?.Log($"Memory: blank slate (no file)");
				MemoryCulture.IsRectified = true;
			}

			// Now everything can get read safely.
			var memoryCulture = MemoryCulture.Active;
			// From version 2.0, PlayerDatabase is used
			PlayerDatabase.Load(file, "Characters", memoryCulture);
			// Version-3 mechanic data
			MechanicData.Load(file, "Mechanic", memoryCulture);
			// Version-3 message schedule
			MessageSchedule.Load(file, "MessageSchedule", memoryCulture);
			// Version-5 policy persistence
			LockedVehicles.Load(file, "Persistence", memoryCulture);
			//Version-6 Insurance
			Insurance.Load(file, "Insurance", memoryCulture);

			Logger?.Log($"Memory: loaded; {PlayerDatabase.KnownCharacterCount} character(s) remembered; modelHashes({string.Join(",", PlayerDatabase.GetKnownPeds())}).");
		}

		/// <summary>
		/// The immediate path rebuilds the whole file in ModSubDirectory from every subsystem and
		/// then deletes the file at the main path, so the next LoadMemory falls back to the file
		/// just written. The default path only marks the current record and the database, and
		/// OnTickMain writes them later.
		/// </summary>
		public void SaveMemory(bool immediately = false)
		{
			if ( immediately )
			{
				var memoryCulture = MemoryCulture.Active;
				string mainFile = Path.ChangeExtension(Filename, ".sav");
				// Backup File
				string backupFile = Path.Combine(ModSubDirectory, $"{ModName}.SAV");
				Logger?.Log($"Memory: saving; main-file({Path.GetFileName(backupFile)})");
				// Makes sure the current character's record is in the database before the database
				// is saved.
				GetPlayerData(); // Readies the file
				DataFile file = DataFile.CreateNew(backupFile);
				// Remember version used
				file.SetValue("Meta", "ScriptVersion", AssemblyVersion);
				// Timestamp in the "u" universal sortable format.
				file.SetValue("Meta", "TimestampUTC", DateTime.Now.ToUniversalTime().ToString("u"));
				file.SetValue("Meta", "LocalCulture", DataCultures.LocalDefault.GetName());
				// This is the entry LoadMemory compares against the invariant culture name to
				// decide IsRectified.
				file.SetValue("Meta", "SaveCulture", memoryCulture.GetName());

				// From version 2.0
				PlayerDatabase.Save(file, "Characters", memoryCulture);
				// Version 3 - Mechanic Data
				MechanicData.Save(file, "Mechanic", memoryCulture);
				// Version 3 - Message Schedule
				MessageSchedule.Save(file, "MessageSchedule", memoryCulture);
				// Version 5 - Policy Persistence
				LockedVehicles.Save(file, "Persistence", memoryCulture);
				// Version 6 - Insurance
				Insurance.Save(file, "Insurance", memoryCulture);

				file.Save();
				// Settings are saved along with memory only when the hacks option asks for it.
				if ( Hacks.SaveSettingsWithMemory )
					SaveSettings();
				// To clean-up mess from failed main-file saves
				if ( File.Exists(mainFile) )
					File.Delete(mainFile);
				// Clears IsMarkedToSave so OnTickMain does not write the file again on the next
				// tick.
				PlayerDatabase.MarkAsSaved();
			}
			else
			{
				PlayerData?.MarkToSave();
				PlayerDatabase.MarkToSave();
			}
		}

		// Called in OnInitialize() before Deferred Init
		internal void ProcessMemoryCultureRectification()
		{
			// Runs only for memory read in a culture other than the invariant one; the settings
			// switch lets the user keep such memory as it is.
			if ( !MemoryCulture.IsRectified )
			{
				if ( Config.EnableMemoryRectify )
					RectifyMemoryCulture();
				else
					Logger?.Log($"Memory: rectification disabled in settings");
			}
		}

		// Use Worker; it's a lot safer and shielded from potential exception spill
		internal void RectifyMemoryCulture()
		{
			// Runs as a worker with waits of 20 between stages: a full load of every known
			// character, a flip of IsRectified, a forced save of all loaded records, then a
			// refresh of stored build data. IsRectified is flipped between the load and the save,
			// so the load reads with the culture in force before and the save writes with whatever
			// MemoryCulture.Active returns afterwards.
			if ( MemoryCulture.IsRectified )
			{
				Logger?.Log($"Memory: rectification not needed");
				return;
			}
			Logger?.Log($"Memory: rectification necessary & scheduled");
			Bebop.Perform("MemoryRectifier",
			Start => Start
			.Wait(20f)
			.Do( Continuity =>
			{
				Logger?.Log($"Memory: rectification load-in begin");
				// Load all available ped data (full load)
				PlayerDatabase.LoadAllKnownPeds(MemoryCulture.Active);
				// Miniload vehicle insurance
				foreach ( var pd in PlayerDatabase.GetLoadedData() )
				foreach ( var policy in pd.Policies )
				{
					// Rectify what is no longer usable
					if ( policy.IsActive )
					{
						// Each active policy checks its last-known build after the full load,
						// before the save.
						policy.AssureLastKnownBuild();
					}
				}
				Logger?.Log($"Memory: rectification load-in complete");
				MemoryCulture.IsRectified = true; // The important bit
			})
			.Wait(20f)
			.Do( Continuity =>
			{
				Logger?.Log($"Memory: rectification save-out begin");
				// Forcibly save all loaded data
				foreach ( var pd in PlayerDatabase.GetLoadedData() )
				{
					// Every loaded record is marked, not only the current character's, so that all
					// of them are written in the new format.
					pd.MarkToSave();
				}
				SaveMemory(immediately: true);
			})
			.Wait(20f)
			.Do( Continuity =>
			{
				// Remembered Policy data
				foreach ( var pd in PlayerDatabase.GetLoadedData() )
				foreach ( var policy in pd.Policies )
				{
					// Aid save process by capturing last-known-build info
					if ( policy.IsActive )
					{
						// Active policies store their last-known build once the resave is done.
						policy.StoreLastKnownBuild();
					}
				}
			})
			.Wait(20f)
			.Do( Continuity =>
			{
				// Locked Vehicle Persistence Data
				foreach ( var data in LockedVehicles.Database.Entries )
				{
					// Aid save process by updating last-known-build info
					if ( data.IsActive )
					{
						// Each active locked-vehicle entry is saved again through the persistence
						// database.
						LockedVehicles.Database.Save(data);
					}
				}
				Logger?.Log($"Memory: rectification save-out complete");
			}));
		}

		/// <summary>
		/// Sets up three hooks on the schedule: a decorator that attaches the mechanic's headshot
		/// to his texts, a filter that decides whether a due message is shown and applies its side
		/// effects, and a follow-up that logs each delivery.
		/// </summary>
		internal void InitializeMessageSchedule()
		{
			MessageSchedule.AddDecorator(message =>
			{
				// Apply mechanic headshot
				if
				(
					(message.MessageType == FutureMessageType.PhoneText) &&
					(message.FromName == MechanicSpec.Name) &&
					(message.Metadata.ContainsKey("FromMechanic"))
				)
				{
					// The headshot is attached only once its texture dictionary is loaded; until
					// then texts go out without a picture.
					if ( mechanicHeadshotTextureAsset.Txd.IsLoaded )
						message.FromTexture = mechanicHeadshotTextureAsset;
				}
			});
			// Cancellation checks run first, so a withheld message does not make the player wanted
			// or change regard.
			MessageSchedule.AddFilter(message =>
			{
				// When Mechanic Gone [Cancellation]
				if
				(
					message.Metadata.ContainsKey("WhenMechanicGone") &&
					(!MechanicVisit.IsInert)
				)
				{
					return false;
				}
				// When Player Away [Cancellation]
				if ( message.Metadata.ContainsKey("WhenPlayerAwayFrom") )
				{
					// The position is stored as text in the memory culture. For example, with a
					// despawn radius of 100 and the player 40 units from the stored point, the
					// message is withheld.
					if ( Vector3Format.TryParse(message.Metadata["WhenPlayerAwayFrom"], MemoryCulture.Active, out var position ) )
						if ( Game.Player.Character.Position.DistanceTo(position) < MechanicSpec.DespawnInfo.Radius )
							return false;
				}
				// Make Wanted
				if
				(
					(!Hacks.SkipMakeWanted) &&
					message.Metadata.ContainsKey("MakeWanted") &&
					int.TryParse(message.Metadata["MakeWanted"], out var wantedLevel) &&
					(wantedLevel > 0)
				)
				{
					ShowMessage($"{MechanicSpec.Name} reported you to the police.", 5000);
					MechanicVisit.MakeWanted(wantedLevel);
				}
				// Nudge Player's Regard
				if ( message.Metadata.ContainsKey("NudgeRegard") && sbyte.TryParse(message.Metadata["NudgeRegard"], out var regardTweak) )
				{
					// Regard changes on the recipient's record, which need not be the current
					// character's; models without a record are ignored.
					var memory = GetPlayerData(message.ToHash, addIfNew: false);
					memory?.NudgeRegard(regardTweak);
				}
				// Skip text messages in SkipTexts mode
				if ( (message.MessageType == FutureMessageType.PhoneText) && Hacks.SkipTextMessages )
				{
					// Under the SkipTexts hack the text is marked skipped and not shown, after the
					// wanted and regard effects above have already run.
					message.Skip();
					return false;
				}
				// Passed; display as intended.
				return true;
			});
			// Builds the log entry only when logging is on, with metadata and the body written as
			// a literal.
			MessageSchedule.AddFollowup(message =>
			{
				if ( Logger != null )
				{
					StringBuilder sb = new();
					sb.AppendLine($"MessageSchedule: delivery; messageType({message.MessageType}), deliveryType({message.DeliveryType}), to({PlayerId.GetKeyName(message.ToHash)}), fromName({message.FromName})");
					if ( message.Timeout != null )
						sb.AppendLine($"Timeout: length({message.Timeout.Length})");
					foreach ( var kvp in message.Metadata )
						sb.AppendLine($"Metadata: {kvp.Key}({kvp.Value})");
					sb.Append($"Body: {message.BodyText.ToLiteral()}");
					Logger?.Log(sb.ToString());
				}
			});
		}
		/// <summary>
		/// Compares the message's recipient hash against the ped's model hash, so any pending
		/// mechanic text for that character model counts.
		/// </summary>
		bool IMainScript.HasPendingMechanicMessageFor(Ped ped) =>
			MessageSchedule.HasPendingMessage(message =>
				((int)message.ToHash == ped.Model.Hash) &&
				(message.FromName == MechanicSpec.Name) &&
				(message.Metadata.ContainsKey("FromMechanic"))
			);

		// :UI-Text:
		void InitializeUpdateText()
		{
			// Update text is drawn in Pricedown with outline and shadow, in the mechanic's
			// configured colour and the configured scale.
			textUpdateActivity.TextFormat = new()
			{
				Font = GTA.UI.Font.Pricedown,
				Color = MechanicSpec.UpdateTextColor,
				Scale = Config.UpdateTextScale,
				Outline = true,
				Shadow = true,
			};
			// The position is recomputed from ResolutionWatch: x sits 0.25 PercentileX in from the
			// left safe margin and y 50 PercentileY down from the top safe margin.
			textUpdateActivity.BindScreenPosition(ResolutionWatch, screen => new PointF(
				x: screen.PercentileX * 0.25f + screen.SafeMarginX,
				y: screen.PercentileY * 50f + screen.SafeMarginY
			));
		}

		// :UI-Diag:
		void InitializeLiveDiagInfo()
		{
			liveDiagActivity.TextFormat = new()
			{
				Font = GTA.UI.Font.ChaletComprimeCologne,
				Color = (Config.SafeMode) ? Color.Red : Color.DeepSkyBlue,
				Scale = Config.DiagTextScale,
				Shadow = true,
				Alignment = Alignment.Right,
			};
			// Right-aligned text is anchored at the scaled width minus the safe margin, 12
			// PercentileY down.
			liveDiagActivity.BindScreenPosition(ResolutionWatch, screen => new PointF(
				x: screen.ScaledWidth - screen.PercentileX * 0f - screen.SafeMarginX,
				y: screen.PercentileY * 12f + screen.SafeMarginY
			));
			UpdateLiveDiagInfo();
		}

		/// <summary>
		/// Polls only in debug mode or with the diag hack on, and otherwise stops polling; it is
		/// called again through IModInternals when that hack is toggled.
		/// </summary>
		void UpdateLiveDiagInfo()
		{
			if ( Config.DebugMode || Hacks.ShowLiveDiagInfo )
				liveDiagActivity.Poll(Config.DiagInfoInterval, GenerateLiveDiagInfo);
			else
				liveDiagActivity.IsPollActive = false;
		}

		/// <summary>
		/// Builds the overlay line by line: mod and mode, frame and worker counts, persistence
		/// counts, character and location, the current or last vehicle, and then the mechanic visit
		/// or, failing that, the garage visit.
		/// </summary>
		string GenerateLiveDiagInfo()
		{
			StringBuilder sb = new(256);

			if ( (!Config.SafeMode) && (!Config.DebugMode) )
				sb.Append($"{ModDescriptor}\n");
			else if ( Config.DebugMode )
				sb.Append($"{ModDescriptor} DEBUG MODE\n");
			else if ( Config.SafeMode )
				sb.Append($"{ModDescriptor} SAFE MODE\n");
			sb.Append($"frame:{FrameTimer.Elapsed:N3} workers:{Bebop.WorkersLastContinued}/{Bebop.WorkerCount} activities:{Activities.Count}\n");

			var readyCount = LockedVehicles.StreamedIn.Count;
			// Spawns still queued are subtracted from those streamed in; for example 5 streamed in
			// with 2 queued prints "3/5 in".
			var remainCount = readyCount - LockedVehicles.QueuedSpawns.Count;
			var outCount = LockedVehicles.StreamedOut.Count;
			var dbCount = LockedVehicles.Database.Count;
			var dbCapacity = LockedVehicles.Database.Capacity;
			// While streaming is on the marker switches between a backslash and a slash on each
			// streaming tick; a dash means streaming is off.
			var tock = (LockedVehicles.IsStreamingEnabled) ? ((LockedVehicles.StreamingTickTock) ? "\\" : "/") : "-";
			sb.Append($"persisted: {remainCount}/{readyCount} in, {outCount} out, {dbCount}/{dbCapacity} {tock}\n");

			var pc = CharacterWatch.PlayerCharacter;
			if ( pc != null )
			{
				sb.Append($"{CharacterWatch.CurrentIdentity} ");
				sb.Append(": " + World.GetZoneLocalizedName(pc.Position));
				// Playing fast-and-loose with the Vector3 because pc could be null.
				var pos = pc.Position;
				if ( pc.IsWithinAnInterior(out var interiorId, out bool isApartment) )
				{
					// An apartment interior is marked "*" and a disjoint position "-" after the
					// interior id.
					sb.Append($" ({interiorId}{((isApartment)?"*":"")}{((pos.IsDisjoint())?"-":"")})");
				}
				sb.Append($"\nx:{pos.X:N3} y:{pos.Y:N3} z:{pos.Z:N3}\n");
			}
			var vehicle = pc?.CurrentVehicle ?? pc?.LastVehicle;
			if ( vehicle != null )
			{
				var policy = PlayerData?.Policies.FindPolicyFor(vehicle);
				sb.Append(vehicle.GetMake() + " " + vehicle.LocalizedName + " [" + vehicle.Mods.LicensePlate + "]");
				if ( policy != null )
					sb.Append($"(Insured:{policy.Status})");
				if ( vehicle.IsDead )
					sb.Append($"(Dead)");
				if ( vehicle.IsStolen )
					sb.Append($"(Stolen)");
				sb.Append($"\n");

				// Health, speed, oil and fuel are shown only for a vehicle that is still alive.
				if ( vehicle.IsAlive )
				{
					sb.Append($"health:{vehicle.HealthFloat:N0} ");
					sb.Append($"engine:{vehicle.EngineHealth:N0} ");
					sb.Append($"body:{vehicle.BodyHealth:N0}\n");

					sb.Append($"speed:{vehicle.Speed:N3} oil:{vehicle.OilLevel:N0} fuel:{vehicle.FuelLevel:N0}\n");
				}

				// It shows up in the middle of the visit, which is a little distracting
				// Annoying too, since having it disappear after visit end is not manual
				if ( (MechanicVisit.Status != MechanicVisitState.None) && (MechanicVisit.Engine != null) )
				{
					sb.Append($"Engine:{MechanicVisit.Engine.Location}/{MechanicVisit.Engine.DoorIndex}/{MechanicVisit.Engine.DoorHinge}\n");
				}
			}

			// A mechanic visit takes precedence; the garage line appears only when no mechanic
			// visit is running.
			if ( MechanicVisit.Status != MechanicVisitState.None )
			{
				var worker = MechanicVisit.VisitWorker;
				sb.Append($"regard: {PlayerData!.Regard.Level}\n");
				sb.Append($"status: {MechanicVisit.Task} - {MechanicVisit.Status} - ${MechanicVisit.Bill.Total}\n");
				sb.Append($"ticks:{worker!.TotalContinues:N0} / elapse:{worker!.TotalElapsed:N0}\n");
			}
			else if ( Insurance.GarageVisit.Status != GarageVisitState.None )
			{
				var worker = Insurance.GarageVisit.VisitWorker;
				var state = Insurance.GarageVisit.Status;
				sb.Append($"garage: {PlayerData!.GarageId} / status: {state} \n");
				sb.Append($"ticks:{worker!.TotalContinues:N0} / elapse:{worker!.TotalElapsed:N0}\n");
			}
			return sb.ToString();
		}

		// :PhoneContact:
		void SetupPhoneContact()
		{
			// Answering closes the phone and opens the main menu from its first item, unless the
			// payment menu is up.
			mechanicContact.Answered += contact =>
			{
				phonePlugin.Close();
				if ( MechanicVisit.PayMenu!.Visible )
					return; // Don't reopen menu if forced closed
				mainMenu!.OpenFresh();
			};
			phonePlugin.Contacts.Add(mechanicContact);
		}

		/// <summary>
		/// Removes the contact from the plugin's list when the script stops.
		/// </summary>
		void TeardownPhoneContact()
		{
			if ( mechanicContact != null )
				phonePlugin.Contacts.Remove(mechanicContact);
		}

		// :StatsDisplay:
		StatsPanel mechanicStatsPanel;
		TextPanel billPanel;
		TextPanel estimatePanel;
		StatsInfo regardLevelStats;
		StatsInfo regardStats;
		StatsInfo visitWaitStats;
		StatsInfo creditStats;
		StatsInfo cashStats;
		/// <summary>
		/// Shown beside the stats only while the player's current or last vehicle has an active
		/// policy.
		/// </summary>
		readonly TextPanel policyInfoPanel = new TextPanel() { Lateral = true };

		/// <summary>
		/// Safe to call repeatedly, since the activity is added or removed only on a change; the
		/// timeout is reset on add so the first periodic refresh comes a full interval after
		/// opening.
		/// </summary>
		void ActivateLiveStats(bool activate)
		{
			var hasLiveStats = Activities.Has(LiveStatsActivity);
			if ( activate && (!hasLiveStats) )
			{
				LiveStatsInterval.Reset();
				Activities.Add(LiveStatsActivity);
			}
			else if ( (!activate) && hasLiveStats )
			{
				Activities.Remove(LiveStatsActivity);
			}
		}

		/// <summary>
		/// Always returns Continue, so the activity stays until ActivateLiveStats(false) removes
		/// it.
		/// </summary>
		ScriptActivityStatus LiveStatsActivity(float elapsed, IScriptActivitySite site)
		{
			// Much simpler now.
			if ( LiveStatsInterval.CheckForElapse(elapsed) )
			{
				RefreshMechanicStats();
			}
			return ScriptActivityStatus.Continue;
		}

		/// <summary>
		/// Must run before any refresh; SetupMenus calls it before the panels are attached. The
		/// cash item is not in this panel and is exposed only through IMainScript.CashStatsInfo.
		/// </summary>
		void SetupMechanicStats()
		{
			regardStats = new("Regard", 0);
			regardLevelStats = new("", "");
			creditStats = new("Debt/Credit:", "");
			cashStats = new("Cash:", "");
			visitWaitStats = new("Wait:", "");

			mechanicStatsPanel = new
			(
				regardStats,
				regardLevelStats,
				visitWaitStats,
				creditStats
			);

			billPanel = new() { Lateral = true };
			estimatePanel = new() { Lateral = true };
		}

		/// <summary>
		/// For example, with a debt of 250 and no credit limit the credit line reads "$250 / None";
		/// wait minutes are rounded up, so 2.1 left of 10 reads "3 / 10". The mechanic's own
		/// recovery wait replaces the player's visit wait while it runs.
		/// </summary>
		void RefreshMechanicStats()
		{
			// Now explicit.
			regardLevelStats.Text = $"{PlayerData!.Regard.Level} ({PlayerData.Regard.Value})";
			regardStats.Percent = PlayerData.Regard.Value;
			creditStats.Text =
				(PlayerData.Debt > 0 ? $"${PlayerData.Debt}" : "None")  +
				" / " +
				(PlayerData.CreditLimit > 0 ? $"${PlayerData.CreditLimit}" : "None");
			cashStats.Text = (PlayerCash > 0) ? $"${PlayerCash}" : "None";
			if ( MechanicData.IsRecovering )
			{
				visitWaitStats.Name = "~y~Recovering~s~:";
				visitWaitStats.Text = $"{Math.Ceiling(MechanicData.RecoveryWait.RemainingMinutes)} / {Math.Ceiling(MechanicData.RecoveryWait.WaitMinutes)}";
			}
			else
			{
				visitWaitStats.Name = "Wait:";
				visitWaitStats.Text = (!PlayerData.VisitWait.IsWaiting)
					? "None"
					: $"{Math.Ceiling(PlayerData.VisitWait.RemainingMinutes)} / {Math.Ceiling(PlayerData.VisitWait.WaitMinutes)}";
			}
			// Bill history, estimates and debt payment are disabled while a visit runs; debt
			// payment also needs a debt above zero.
			if ( MechanicVisit.Status == MechanicVisitState.None )
			{
				seePriorBillCommand.Enabled =
				getEstimateCommand.Enabled = true;
				payDebtCommand.Enabled = PlayerData.Debt > 0;
			}
			else
			{
				seePriorBillCommand.Enabled =
				getEstimateCommand.Enabled =
				payDebtCommand.Enabled = false;
			}

			RefreshLivePolicyInfo();
		}

		/// <summary>
		/// Has three outcomes: no vehicle, a vehicle with no active policy, or an active policy
		/// whose summary is shown; each one passes matching arguments to UpdateMainAction.
		/// </summary>
		void RefreshLivePolicyInfo()
		{
			var textpanel = policyInfoPanel;

			var pc = CharacterWatch.PlayerCharacter;
			var veh = pc.CurrentVehicle ?? pc.LastVehicle;

			if ( veh?.Exists() != true )
			{
				textpanel.Visible = false;
				UpdateMainAction();
				return;
			}
			var policy = Insurance.GetPolicy(pc, veh);
			// True when the policy is null or inactive.
			if ( policy?.IsInactive != false )
			{
				textpanel.Visible = false;
				UpdateMainAction(veh);
				return;
			}
			textpanel.Text = policy.GetSummaryText(pc.Position);
			textpanel.Visible = true;
			UpdateMainAction(veh, policy);
		}

		// :UX-MainAction:
		readonly PolicyClaimMode mainActionClaimMode = PolicyClaimMode.RepairLastVehicle;

		enum MainActionState { None, Repair, Claim }
		MainActionState MainActionStatus = MainActionState.None;

		/// <summary>
		/// Enabled is updated on every call, but the title and description change only when the
		/// state switches between Repair and Claim. MainActionStatus starts at None, so the first
		/// call from SetupMenus with nulls always sets the Repair text.
		/// </summary>
		void UpdateMainAction(Vehicle? vehicle = null, Policy? policy = null)
		{
			MainActionState state = (policy == null || policy.IsInactive) ? MainActionState.Repair : MainActionState.Claim;

			mainActionCommand.Enabled = vehicle?.Exists() == true;

			if ( state == MainActionStatus )
				return; // No need, same state
			switch ( state )
			{
			case MainActionState.Repair:
				mainActionCommand.Title = $"Ask {MechanicSpec.Name} to come fix your vehicle";
				mainActionCommand.Description = $"{MechanicSpec.Name} will come out to repair your vehicle on-site.";
				break;
			case MainActionState.Claim:
				mainActionCommand.Title = $"Make a claim on your vehicle";
				mainActionCommand.Description = policy!.GetClaimActionText(mainActionClaimMode);
				break;
			}
			MainActionStatus = state;
			// The menu is recalculated because the item's title text may have changed length.
			mainMenu!.Recalculate();
		}

		// :Menus:
		NativeMenu? mainMenu;
		NativeItem mainActionCommand;
		NativeItem cancelCallCommand;
		NativeListItem<string> payDebtCommand;
		NativeListItem<string> seePriorBillCommand;
		NativeItem getEstimateCommand;

		/// <summary>
		/// True if the main menu, any subsystem menu or any other menu in the shared pool is
		/// visible.
		/// </summary>
		public bool IsAnyMenuOpen =>
			mainMenu!.Visible ||
			MechanicVisit.IsAnyMenuOpen ||
			Insurance.IsAnyMenuOpen ||
			LockedVehicles.IsAnyMenuOpen ||
			Hacks.IsAnyMenuOpen ||
			luiObjectPool.IsAnyMenuOpen();

		/// <summary>
		/// Items are added in menu order. Several Opening handlers are attached: the first
		/// refreshes stats and starts live updates, and later ones reset debt, estimate and bill
		/// items.
		/// </summary>
		void SetupMenus()
		{
			mainMenu = new(MenuTitleText, "Main Menu" + ((Config.SafeMode) ? " [SAFE MODE]" : ""));
			if ( Config.SafeMode )
				mainMenu.Banner = new ScaledRectangle(new PointF(0f, 0f), new SizeF(100f, 100f)) { Color = Color.Red };
			luiObjectPool.Add(mainMenu);

			mainMenu.Opening += (c, e) =>
			{
				Logger?.Log($"Main Menu: open.");
				GetPlayerData();
				RefreshMechanicStats();
				ActivateLiveStats(true);
			};
			mainMenu.Closing += (c, e) =>
			{
				Logger?.Log($"Main Menu: close.");
				ActivateLiveStats(false);
			};
			mainMenu.ItemActivated += (s, e) =>
			{
				Logger?.Log($"Main Menu: activation({e.Item.Title})");
			};

			// PRIMARY VENICLE ACTION ////////////////////////////////////
			mainActionCommand = new("", "");
			// Gives the item its initial Repair text and leaves it disabled, since no vehicle is
			// passed.
			UpdateMainAction(null, null);
			mainActionCommand.Activated += (s, e) =>
			{
				mainMenu!.Visible = false;
				AttemptMechanicAction();
			};
			SetupMechanicStats();
			// SetupMechanicStats has to run first because the panel it builds is used here and by
			// the items below.
			mainActionCommand.Panel = new MultiPanel(mechanicStatsPanel, policyInfoPanel);
			mainMenu.Add(mainActionCommand);

			// Cancel call command
			cancelCallCommand = new
			(
				title: $"Cancel {MechanicSpec.Name}'s visit",
				description: $"{MechanicSpec.Name}'s visit will be cancelled, but you will still be billed for any part of the service completed."
			);
			// Aborting the worker and setting both the next and current status to Cancelled lets
			// the visit wind itself down as cancelled.
			cancelCallCommand.Activated += (s, e) =>
			{
				mainMenu!.Visible = false;
				if ( MechanicVisit.Status != MechanicVisitState.None )
				{
					// This will be handled by the MechanicVisit itself.
					MechanicVisit.VisitWorker!.Continuity.DeclareAbort();
					MechanicVisit.NextStatus = MechanicVisitState.Cancelled;
					MechanicVisit.Status = MechanicVisitState.Cancelled;
				}
			};
			// Starts disabled; the visit turns it on through IMainScript.CanCancelCall.
			cancelCallCommand.Enabled = false;
			cancelCallCommand.Panel = mechanicStatsPanel;
			mainMenu.Add(cancelCallCommand);

			// DEBT PAYMENT COMMAND ////////////////////
			var debtPaymentAmounts = new Dictionary<string, int>() // Not subject to menu-language-centric sorting; use code sorting.
			{
				{ "$1,000", 1000 },
				{ "$100", 100 },
				{ "$10", 10 },
				{ "$5", 5 },
				{ "$1", 1 },
			};

			// The list is the keys in reverse, so it runs "$1", "$5", "$10", "$100", "$1,000", and
			// the selected string is used to look up the amount.
			payDebtCommand = new NativeListItem<string>
			(
				title: $"Repay {MechanicSpec.Name}~w~",
				description: $"Note: if the selected amount is more than that owed, only what's owed will be paid.",
				items: debtPaymentAmounts.Keys.Reverse().ToArray()
			)
			{ Panel = mechanicStatsPanel };
			// Stats are refreshed and the panel processed right away so the new debt shows without
			// waiting for the live-stats interval.
			payDebtCommand.Activated += (s, e) =>
			{
				var amount = debtPaymentAmounts[payDebtCommand.SelectedItem];
				AttemptToPayDebt(amount);
				RefreshMechanicStats();
				mechanicStatsPanel.Process();
			};
			mainMenu.Opening += (s, e) =>
			{
				payDebtCommand.Enabled = PlayerData!.Debt > 0;
			};
			mainMenu.Add(payDebtCommand);

			// SEE ESTIMATE COMMAND ////////////////////
			getEstimateCommand = new
			(
				title: $"Get an estimate",
				description: $"See an estimate of repairs for your current or last-used vehicle."
			)
			{
				Panel = new MultiPanel(mechanicStatsPanel, estimatePanel)
			};
			// A null estimate hides the panel instead of showing empty text.
			getEstimateCommand.Activated += (sender, e) =>
			{
				var estimate = MechanicVisit.GenerateEstimate();
				if ( estimate == null )
				{
					estimatePanel.Visible = false;
					return;
				}
				estimatePanel.Text = estimate;
				estimatePanel.Visible = true;
			};
			mainMenu.Opening += (s, e) =>
			{
				estimatePanel.Visible = false;
			};
			mainMenu.Add(getEstimateCommand);

			// GET BILL FROM HISTORY COMMANDS ////////////////////
			Dictionary<string, int> prevMsgIndices = new() { { "Most Recent", 0 }, };
			// For example, a history size of 3 gives "Most Recent", "2 Ago" and "3 Ago" for
			// indices 0, 1 and 2; a size of 1 or less leaves only "Most Recent".
			for ( int j = 1; j < MechanicSpec.BillHistorySize; ++j )
				prevMsgIndices.Add($"{j + 1} Ago", j);
			seePriorBillCommand = new NativeListItem<string>
			(
				title: "See prior bills",
				description: "Review a previous bill.",
				items: prevMsgIndices.Keys.ToArray()
			)
			{ Panel = billPanel };
			// Indices past the stored history, or a missing entry, show "(None)" or an empty text.
			seePriorBillCommand.ItemChanged += (s, e) =>
			{
				int index = seePriorBillCommand.SelectedIndex;
				if ( (index >= 0) && (index < PlayerData!.BillHistory.Count) )
					billPanel.Text = PlayerData!.BillHistory[index] ?? "";
				else
					billPanel.Text = "(None)";
			};
			// Opening resets the selection to the first entry and shows LastBill rather than the
			// first history entry.
			mainMenu.Opening += (s, e) =>
			{
				seePriorBillCommand.SelectedIndex = 0;
				billPanel.Text = PlayerData!.LastBill != "" ? PlayerData!.LastBill : "(None)";
			};
			mainMenu.Add(seePriorBillCommand);

			// Insurance Commands
			var insuranceMenu = Insurance.SetupMenu(luiObjectPool);
			mainMenu.AddSubMenu(insuranceMenu);

			// Locked Vehicle Persistence
			// Just always show menu, excluding 2.0.0 migration clutter and simplifying parameters.
			if ( LockedVehicles.IsEnabled )
			{
				var vehiclesMenu = LockedVehicles.SetupMenu(luiObjectPool);
				mainMenu.AddSubMenu(vehiclesMenu);
			}

			// Developer hacks
			var hacksMenu = Hacks.SetupMenu(this);
			mainMenu.AddSubMenu(hacksMenu);

			// EXIT COMMAND
			var closeCommand = new NativeItem("Exit", "Close this menu.");
			closeCommand.Activated += (sender, e) =>
			{
				mainMenu.Visible = false;
			};
			mainMenu.Add(closeCommand);

			// The payment menu is registered in the same pool, so IsAnyMenuOpen and HideMenus
			// cover it.
			MechanicVisit.SetupPaymentMenu(luiObjectPool);
		}

		/// <summary>
		/// Nulls mainMenu and PayMenu after removing them, so nothing still holds menus the pool no
		/// longer owns.
		/// </summary>
		void TeardownMenus()
		{
			if ( mainMenu != null ) luiObjectPool.Remove(mainMenu);
			MechanicVisit.TeardownMenus(luiObjectPool);
			Insurance.TeardownMenus(luiObjectPool);
			LockedVehicles.TeardownMenus(luiObjectPool);
			Hacks.TeardownMenus(luiObjectPool);
			mainMenu = null;
			MechanicVisit.PayMenu = null;
		}

		// :Initialize:
		void InitializePhoneContactIcon()
		{
			// The worker requests the mechanic model (polling every 100, up to 5000), spawns a
			// temporary ped and applies the mechanic's style, registers a headshot and waits for
			// it, then turns its texture dictionary into the contact icon and the message texture,
			// deletes the ped and releases the model. Each failure step aborts and still sets
			// isDeferredInitComplete.
			Model model = default;
			Ped? ped = null;
			PedHeadshot? headshot = null;
			// The temporary ped is spawned at a landmark out of the player's sight.
			var spawnPosition = Landmarks.ClockTowerTop; // Nobody is going to see it anyway.
			Worker worker = new()
			{
				Name = "HeadshotWorker",
				Priority = 255,
				IsTransient = true,
				IsAmbient = true,
			};
			Bebop.Add(worker);
			// (3) Convert Headshot to phone contact icon
			worker.Program
			(
				Start => Start
				.withSetup( Continuity => { Logger?.Log($"{Continuity.Worker.Name}: begun."); } )
				.withCleanup( Continuity => { Logger?.Log($"{Continuity.Worker.Name}: done; shutting down."); } )

				.Do( Continuity =>
				{
					model = new(MechanicSpec.Model);
					model.Request(); // async
				})
				.Await( Continuity => model.IsLoaded )
				.withInterval(100f).withTimeout(5000f, Continuity =>
				{
					Continuity.DeclareAbort();
					isDeferredInitComplete = true;
				})

				.Do( Continuity =>
				{
					ped = World.CreatePed(model, spawnPosition); // Temporary ped, should have low profile
					if ( ped == null )
					{
						Continuity.DeclareAbort();
						Logger?.Log($"{Continuity.Worker.Name}: unable to create temp mechanic ped for phone contact icon headshot.");
						isDeferredInitComplete = true;
						return; // Error case. Ish.
					}
					// A headshot can be taken only of a visible ped.
					ped.IsVisible = true; // Required to obtain a headshot
					MechanicSpec.Style.ApplyTo(ped); // Seems to be needed
				})
				.Await( Continuity => ped.Exists() )
				.withInterval(100f).withTimeout(1500f, Continuity =>
				{
					Continuity.DeclareAbort();
					isDeferredInitComplete = true;
				})

				// These generate a broadcast that cannot be directly captured it seems.
				.Do( Continuity =>
				{
					headshot = PedHeadshot.Register(ped);
					if ( headshot == null )
					{
						ped?.Delete();
						Continuity.DeclareAbort();
						Logger?.Log($"{Continuity.Worker.Name}: unable to register headshot of temp mechanic ped for phone contact icon.");
						isDeferredInitComplete = true;
					}
				})
				.Await( Continuity => headshot!.IsReady )
				.withInterval(250f)

				.Do( Continuity =>
				{
					var txd = headshot!.GetTxdNoStatusCheck();
					mechanicHeadshotTxd = txd;
					// The contact icon is given the texture dictionary's name as a string.
					mechanicContact.Icon = new ContactIcon(txd.ToString());
					// The message decorator uses this texture asset for the mechanic's texts once
					// it is set.
					mechanicHeadshotTextureAsset = new TextureAsset(mechanicHeadshotTxd, mechanicHeadshotTxd.Name);

					// The headshot texture stays usable after the ped is deleted.
					ped!.Delete(); // Ok to delete here as it is static from here on.
					Logger?.Log($"{Continuity.Worker.Name}: succesfully assigned headshot of temp mechanic ped to phone contact icon.");
					isDeferredInitComplete = true;
					model.MarkAsNoLongerNeeded();
				})

			);
		}

		// :Do-Stuff:
		internal const float default_nearPlayerRadius = 10f;
		/// <summary>
		/// Default distances used by IsUsableSpawnPoint.
		/// </summary>
		internal const float default_inViewRadius = 5f;

		/// <summary>
		/// Uses the current vehicle or, failing that, the last one, treating a deleted vehicle as
		/// none. With no policy found a repair visit starts, otherwise a claim is made on that
		/// policy with the fixed claim mode; false means the attempt was refused.
		/// </summary>
		bool AttemptMechanicAction()
		{
			GetPlayerData();
			var pc = Game.Player.Character;
			var veh = pc.CurrentVehicle ?? pc.LastVehicle;
			if ( veh?.Exists() == false )
				veh = null;
			var policy = Insurance.GetPolicy(pc, veh);
			bool result = (policy == null) ?
				MechanicVisit.AttemptStart(MechanicTask.Repair, null) :
				Insurance.TryClaimPolicy(pc, policy.Index, mainActionClaimMode);
			if ( !result )
				Logger?.Log($"VisitState: call attempted but rejected.");
			return result;
		}

		/// <summary>
		/// Writes each Bebop worker's index and name to the log, called when a visit finishes.
		/// </summary>
		void LogBebopSummary()
		{
			if ( Logger != null )
			{
				StringBuilder sb = new();
				sb.Append($"Bebop Workers ({Bebop.WorkerCount}):");
				for ( int i = 0; i < Bebop.WorkerCount; ++i )
				{
					sb.Append(" ");
					sb.Append(i.ToString());
					sb.Append(":");
					sb.Append(Bebop[i].Name ?? "(Not Named)");
				}
				Logger?.Log(sb.ToString());
			}
		}

		/// <summary>
		/// True only when the setting is on and the current character is a custom one.
		/// </summary>
		public bool ShouldIgnorePayment =>
			(Config.CustomCharacterIgnorePay) &&
			(CharacterWatch.CurrentIdentity == PlayerIdentity.Custom);

		public bool HasCash(int amount)
		{
			if ( ShouldIgnorePayment )
				return true;
			return (Game.Player.Money >= amount);
		}

		public int PlayerCash
		{
			get
			{
				// A large fixed figure stands for unlimited cash when payment is ignored.
				if ( ShouldIgnorePayment )
					return 9999999;
				return Game.Player.Money;
			}
		}

		/// <summary>
		/// Zero or negative amounts, the SkipBilling hack and ignored payment all succeed without
		/// touching money; otherwise a shortfall fails without deducting anything.
		/// </summary>
		public bool AttemptToPayCash(int amount)
		{
			if ( amount <= 0 )
				return true;
			if ( Hacks.SkipBilling )
				return true;
			if ( ShouldIgnorePayment )
				return true;

			// For safety/convenience.
			var cash = Game.Player.Money;
			if ( cash < amount )
				return false;
			Game.Player.Money = Math.Max(0, cash - amount);
			return true;
		}

		/// <summary>
		/// For example, with a debt of 250, choosing $1,000 pays only 250, clears the debt and adds
		/// 5 regard, while choosing $100 leaves 150. The save is only marked, and OnTickMain writes
		/// it.
		/// </summary>
		internal bool AttemptToPayDebt(int amount)
		{
			if ( amount <= 0 )
				return false;
			if ( PlayerData!.Debt <= 0 )
			{
				ShowMessage($"You have no debt to {MechanicSpec.Name}.", 5000);
				return false;
			}
			if ( (!Hacks.SkipBilling) && (!ShouldIgnorePayment) && (!HasCash(amount)) )
			{
				ShowMessage($"You don't have ${amount} to pay {MechanicSpec.Name}~w~.", 5000);
				return false;
			}

			if ( amount >= PlayerData.Debt && AttemptToPayCash(PlayerData.Debt) )
			{
				PlayerData.Debt = 0;
				PlayerData.NudgeRegard(5);
				ShowMessage($"Your debt to {MechanicSpec.Name}~w~ is ~g~repaid~w~.", 5000);
				// The thank-you text is queued only when regard is 60 or more; its
				// WhenMechanicGone flag makes the filter hold it while a visit is running, and it
				// is due after 3000.
				if ( !Hacks.SkipTextMessages )
					if ( ((sbyte)PlayerData.Regard.Level) >= 60 ) // Don't abbreviate, in case of variaton
						MessageSchedule.Add(message => message
							.OfType(FutureMessageType.PhoneText)
							.Meta("WhenMechanicGone", "True")
							.Meta("FromMechanic", "True")
							.From(MechanicSpec.Name)
							.To(CharacterWatch.PlayerCharacter)
							.Body(MechanicSpec.GetTextMessage("ThankDebtRepaid"))
							.DeliverOnTimeout(3000f)
						);
			}
			else if ( AttemptToPayCash(amount) )
			{
				// Partial payment
				PlayerData.Debt -= amount;
			}
			SaveMemory();
			return true;
		}

		/// <summary>
		/// Skipped while the player has no control or the game is paused, and throttled by
		/// VehicleUpdateInterval. Jacking a vehicle other than the player's last one, or entering
		/// one that needs hotwiring or can be broken into, marks it stolen.
		/// </summary>
		void DetectVehicleTheft(float elapsed)
		{
			if ( !Game.Player.CanControlCharacter )
				return; // Not available
			if ( Game.IsPaused )
				return;
			if ( !VehicleUpdateInterval.CheckForElapse(elapsed) )
				return; // Check semi-often
			Vehicle? tryingVehicle;
			var pc = Game.Player.Character;

			// Disallow 'silent entry and drive off'
			if ( pc.IsJacking )
			{
				tryingVehicle = pc.VehicleTryingToEnter;
				if ( (tryingVehicle != null) && (tryingVehicle != pc.LastVehicle) )
				{
					tryingVehicle.IsStolen = true;
					return;
				}
			}
			// Follow-up on commandeering fresh vehicle
			else if ( pc.IsEnteringVehicle )
			{
				// Disallow 'manual hotwire' bypass of automated hotwire function
				if ( (tryingVehicle = pc.VehicleTryingToEnter) != null )
				{
					// NeedsToBeHotwired is undependable when the player is jacking & on a bicycle

					// Vice City's Lock has this, which makes it an absolutely useful method.
					if ( tryingVehicle.NeedsToBeHotwired || (tryingVehicle.LockStatus == VehicleLockStatus.CanBeBrokenInto) )
					{
						tryingVehicle.IsStolen = true;
					}
				}
			}
		}

		/// <summary>
		/// A point is rejected when it lies within awayFromPlayer of the player's position or is in
		/// view within outOfView; the defaults are 10 and 5.
		/// </summary>
		public bool IsUsableSpawnPoint(SpawnPoint point, Vector3 player, float outOfView = default_inViewRadius, float awayFromPlayer = default_nearPlayerRadius)
		{
			if ( point.IsNear(player, awayFromPlayer) ) // World frame Vector3s used
				return false;
			if ( point.IsInView(outOfView) )
				return false;

			return true;
		}

		/// <summary>
		/// The popup lasts one frame, so callers must call this every frame they want it shown.
		/// </summary>
		public void ShowHelpThisFrame(string text) => helpPopup.ShowThisFrame(text);

		/// <summary>
		/// Logging is on by default, with the text written as a literal.
		/// </summary>
		public void ShowUpdate(string text, int duration = 5000, bool log = true)
		{
			textUpdateActivity.Show(text, duration);
			if ( log )
				Logger?.Log($"UpdateText({duration}): {text.ToLiteral()}");
		}

		/// <summary>
		/// This coloured overload writes nothing to the log.
		/// </summary>
		public void ShowUpdate(string text, Color color, int duration = 5000) => textUpdateActivity.Show(text, color, duration);

		public void DrawText(string text) => textUpdateActivity.Draw(text, Color.Yellow);
	}
}
