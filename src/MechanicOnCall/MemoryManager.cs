using GTA;
using GTA.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using Selvedex.ModLib;
using System.IO;

namespace Selvedex.MechanicOnCall
{
	/// <summary>
	/// Handles all persistent memories not related to saved games.
	/// Currently, this would be memories of what players call what vehicles.
	/// </summary>
	public sealed class MemoryManager
	{
		private readonly IMainScript Main;

		/// <summary>A list of player keys (hashes) that the mod has "seen".
		/// Lightweight data store (does not include names), so we know who we may want to seek out save memories for.</summary>
		private readonly List<uint> KnownHashes = new List<uint>();
		/// <summary>
		/// A collection of rich memories, indexed by player hash.
		/// </summary>
		private readonly Dictionary<uint, MemoryInfo> Memories = new Dictionary<uint, MemoryInfo>();

		public readonly string SaveDirectory;

		public int LoadedCount { get => Memories.Keys.Count; }
		public int KnownCount { get => KnownHashes.Count; }
		
		// Behavioral things(?)
		private bool markedToSave = false;
		/// <summary>
		/// Unsaved state can sit in the manager flag or in any single memory, so each memory is
		/// checked too.
		/// </summary>
		public bool IsMarkedToSave { get
			{
				if (markedToSave) return true;
				foreach (var mem in Memories.Values)
					if (mem.IsMarkedToSave) return true;
				return false;
			} }
		public void MarkToSave() => markedToSave = true;
		/// <summary>
		/// Clears every memory's flag as well, otherwise IsMarkedToSave would stay true after a
		/// full save.
		/// </summary>
		public void MarkAsSaved()
		{
			markedToSave = false;
			foreach (var kvp in Memories)
				kvp.Value.MarkAsSaved();
		}

		internal MemoryManager(IMainScript main)
		{
			Main = main;
			SaveDirectory = main.ModSubDirectory;
		}

		/// <param name="hash">Masked identity of the player or character.</param>
		private void KnowHash(uint hash)
		{
			if (!KnownHashes.Contains(hash))
				KnownHashes.Add(hash);
		}

		public uint[] GetKnownHashes() => KnownHashes.ToArray();

		public void AssignMemory(uint hash, MemoryInfo memory) => Memories[hash] = memory;
		
		/// <summary>
		/// Gets the memory and prepares to read it. If never remembered before and <paramref name="addIfNew"/> is set, creates a new memory marked to save.
		/// </summary>
		/// <returns>A memory (either existing or new), or <c>null</c>.</returns>
		public MemoryInfo ReadyMemory(Ped ped, bool addIfNew = false)
		{
			if (ped == null || !ped.Exists())
				return null; // invalid (dead) ped
			// Memories are keyed by model hash, so every ped of the same model shares one memory.
			return ReadyMemory((uint)ped.Model.Hash, addIfNew);
		}

		/// <summary>
		/// Gets the memory and prepares to read it. If never remembered before and <paramref name="addIfNew"/> is set, creates a new memory marked to save.
		/// </summary>
		/// <returns>A memory (either existing or new), or <c>null</c>.</returns>
		public MemoryInfo ReadyMemory(uint hash, bool addIfNew = false)
		{
			// Memory already in the dictionary wins; the file is only read on the first request
			// for a hash.
			if (Memories.ContainsKey(hash))
				return Memories[hash];

			if (LoadMemoryFile(hash, out MemoryInfo memory))
			{
				Main.Logger?.Log("Memory: late-loaded PC memory; identity(" + PlayerId.GetKeyName(hash) + ")");
				// Memories.Add is reached only when the key is absent, so it cannot throw on a
				// duplicate.
				Memories.Add(hash, memory);
				KnowHash(hash);
				return memory;
			}

			if (addIfNew)
			{
				Main.Logger?.Log("Memory: remembering new PC; identity(" + PlayerId.GetKeyName(hash) + ")");
				memory = new MemoryInfo(Main, hash);
				// A new memory is flagged so the next SaveState writes its file even if nothing is
				// added to it.
				memory.MarkToSave();
				// add new memory
				Memories.Add(hash, memory);
				KnowHash(hash);
				return memory;
			}

			return null; //just in case
		}


		/// <summary>
		/// Gets the save-file path for the specified ped.
		/// </summary>
		/// <param name="hash">Masked identity of the player or character.</param>
		public string GetFilepathFor(uint hash)
		{
			return Path.Combine(SaveDirectory, GetFilenameFor(hash));
		}

		/// <summary>
		/// Gets the save-file name for the specified ped.
		/// </summary>
		public static string GetFilenameFor(uint hash)
		{
			return PlayerId.GetKeyName(hash) + ".SAV";
		}
		/// <summary>
		/// Gets the save-file name for the specified ped.
		/// </summary>
		public static string GetFilenameFor(Ped ped)
		{
			return (ped != null) ? GetFilenameFor((uint)ped.Model.Hash) : null;
		}

		
		/// <summary>
		/// Load a player memory from file. File is located by the player hash.
		/// </summary>
		/// <returns>If loaded, <c>true</c>. If not found, <c>false</c>.</returns>
		public bool LoadMemoryFile(uint hash, out MemoryInfo memory)
		{
			// The file name comes from PlayerId.GetKeyName, while the section inside uses the
			// decimal hash; SaveMemoryFile must use the same pair.
			string filepath = GetFilepathFor(hash);
			if (File.Exists(filepath))
			{
				var file = ScriptSettings.Load(filepath);
				memory = new MemoryInfo(Main, hash);
				memory.LoadState(file, hash.ToString());
				return true;
			}
			memory = null;
			return false;
		}
		/// <summary>
		/// Save a player memory/memory to a dedicated ini-like .SAV file for that player memory.
		/// File is located by the player hash, and will be overwritten if it already exists.
		/// Either pass a pre-built memory (use this to prevent searching) or pass a hash with an existing player memory. Does NOT update memory with any data.
		/// </summary>
		/// <returns>If saved, <c>true</c>. If memory not provided and hash doesn't exist, <c>false</c>.</returns>
		public bool SaveMemoryFile(uint hash, MemoryInfo memory = null)
		{
			if (memory == null)
			{
				if (!Memories.ContainsKey(hash))
					return false;
				memory = Memories[hash];
			}
			// Clearing the loaded file before writing drops stale keys, so the file holds only
			// this memory's current state.
			var file = ScriptSettings.Load(GetFilepathFor(hash));
			file.Clear();
			memory.SaveState(file, hash.ToString());
			file.Save();
			// Flags are cleared only after file.Save returns, so a throwing save leaves the memory
			// marked.
			memory.MarkAsSaved();
			return true;
		}

		internal void LoadState(Configuration config, ScriptSettings file)
		{
			var log = Main.Logger;
			// Both collections are reset so a reload cannot mix in identities from a previous
			// load.
			Memories.Clear();
			KnownHashes.Clear();

			string section_charactersRecord = "Characters";
			if (file.ContainsSection(section_charactersRecord))
			{ //COMPATIBILITY v1.4.2 - (loads "hashes of known players")
				// A missing Count yields 0 and skips the loop; a missing KnownN entry adds hash 0
				// as known.
				int knownCount = file.GetValue<int>("Characters", "Count", 0);
				for (int i = 0; i < knownCount; i++)
				{
					uint hash = file.GetValue<uint>("Characters", string.Format("Known{0}", i), 0);
					KnowHash(hash);
				}
			}

			foreach (string section in file.GetAllSectionNames())
			{ //COMPATIBILITY v1.4 - becomes obsolete with file-specific hash memories
			//AND when the section is named a valid (integer) hash...
				if (uint.TryParse(section, out uint hash))
				{
					// A hash already listed as known is assumed to have its own .SAV file, so the
					// combined-file copy is skipped and loaded later on demand.
					if (!KnownHashes.Contains(hash) && !Memories.ContainsKey(hash))
					{
						log?.Log("Memory: compatibility - loading character memory from main .SAV; identity(" + PlayerId.GetKeyName(hash) + ")");
						// this is a COMPLETELY NEW SECTION/MEMORY
						// this is the only place we can add new non-file-specific memories.
						Memories.Add(hash, new MemoryInfo(Main, hash));
						KnowHash(hash);
						Memories[hash].LoadState(file, section);
						// Marked so the next SaveState moves this memory out into its own
						// per-character file.
						Memories[hash].MarkToSave();
					}
					else
                    {
						log?.Log("Memory: compatibility - skipping memory from main .SAV in favor of its own .SAV file; identity(" + PlayerId.GetKeyName(hash) + ")");
					}
				}
			}
		}

		internal void SaveState(ScriptSettings file)
		{
			var log = Main.Logger;


			string section_charactersRecord = "Characters";
			int knownCount = KnownHashes.Count;
			// Count and KnownN keys are rewritten every save so LoadState can rebuild KnownHashes,
			// including hashes whose memories were never loaded.
			file.SetValue<int>(section_charactersRecord, "Count", knownCount);
			//COMPATIBILITY v1.4.x - below is still required because these are called when updated and near on-save/etc..
			for (int i = 0; i < knownCount; i++)
			{
				file.SetValue<uint>(section_charactersRecord, string.Format("Known{0}", i), KnownHashes[i]);
			}
			//END COMPAT


			foreach (uint hash in Memories.Keys)
			{
				MemoryInfo memory = Memories[hash];
				// Unmarked memories are not written, so an unchanged file on disk is left as is.
				if (memory.IsMarkedToSave) // don't need to save if nothing added to it yet
				{
					SaveMemoryFile(hash, memory);
					log?.Log("Memory: saved identity(" + PlayerId.GetKeyName(hash) + "), file(" + GetFilenameFor(hash) + ")");
				}
				else
					log?.Log("Memory: save not needed for identity(" + PlayerId.GetKeyName(hash) + "), file(" + GetFilenameFor(hash) + ")");
			}
		}

	}
}
