using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;

using GTA;

using Selvedex.Core;

namespace Selvedex.ModLib
{
    /// <summary>
    /// Per-character save data keyed by the character model hash; IsOfPlayer compares it with the
    /// model the player controls now.
    /// </summary>
    public abstract class PlayerDataProto
    {
        public readonly uint SubjectModel;

        public bool IsOfPlayer => SubjectModel == (uint)Game.Player.Character.Model.Hash;

        public PlayerDataProto(uint subject)
        {
            SubjectModel = subject;
        }

        /// <summary>
        /// True when this data has been marked to save. 
        /// This indicates that the method to save this data will run for sure.
        /// Is reset post-save method, and by MarkAsSaved.
        /// </summary>
        public bool IsMarkedToSave { get; private set; }
        /// <summary>
        /// Marks this data to save.
        /// Any call eventually sets up the IsMarkedToSave to be true.
        /// </summary>
        public void MarkToSave() => IsMarkedToSave = true;
        /// <summary>
        /// Calling this when data is going to save, is harmless
        /// </summary>
        public void MarkAsSaved() => IsMarkedToSave = false;

        public abstract void Load(DataFile file, string section, CultureInfo culture);

        public abstract void Save(DataFile file, string section, CultureInfo culture);
    }

    /// <summary>
    /// Keeps data for each playable character in its own file under SaveDirectory. KnownPeds lists
    /// every character ever seen; KnownData holds only those loaded in memory.
    /// </summary>
    public sealed class PlayerDatabase<TData>
        where TData : PlayerDataProto
    {
        public readonly string SaveDirectory;

        private ILogWriter Logger => LogSource.Logger;
        private readonly Func<uint, TData> CreateNewPlayerData;
        private readonly IModLogHost LogSource;

        public PlayerDatabase(string directory, Func<uint, TData> createNew, IModLogHost logSource)
        {
            CreateNewPlayerData = createNew;
            LogSource = logSource;
            SaveDirectory = directory;
        }

        #region Known Characters

        /// <summary>
        /// Pedhashes of characters we keep track of but dont necessarily know their datums.
        /// Sure to go over all.
        /// </summary>
        private readonly List<uint> KnownPeds = new List<uint> ();

        private readonly Dictionary<uint, TData> KnownData = new Dictionary<uint, TData> ();

        #endregion

        #region Known Saving

        private bool markedToSave = false;
        /// <summary>
        /// True if this database has been marked to save or there exists data that's marked to save.
        /// Used in mod shutdown to iterate over all of this per-mod db to save.
        /// </summary>
        public bool IsMarkedToSave => markedToSave || KnownData.Values.Any(data => data.IsMarkedToSave);
        
        /// <summary>
        /// Marks this database to be saved and for its data being saved if needed.
        /// </summary>
        public void MarkToSave() => markedToSave = true;
        /// <summary>
        /// Marks this database and all datums it holds as saved, regardless if they need saving or not.
        /// </summary>
        public void MarkAsSaved()
        {
            markedToSave = false;
            foreach (var kvp in KnownData)
            {
                kvp.Value.MarkAsSaved();
            }
        }

        #endregion

        #region Known Characters Methods

        public int LoadedCharacterCount => KnownData.Keys.Count;
        public int KnownCharacterCount => KnownPeds.Count;

        /// <summary>
        /// Make useless by <see cref="Know(uint, TData)"/>
        /// </summary>
        /// <param name="ped"></param>
        private void Know(uint ped)
        {
            if (!KnownPeds.Contains(ped))
            {
                KnownPeds.Add(ped);
            }
        }

        private void Know(uint ped, TData data)
        {
            if (!KnownPeds.Contains(ped))
            {
                KnownPeds.Add(ped);
            }
            if (!KnownData.ContainsKey(ped))
            {
                KnownData.Add(ped, data);
            }
        }

        public uint[] GetKnownPeds() => KnownPeds.ToArray();

        public void AssignData(uint ped, TData data) => KnownData[ped] = data;

        /// <summary>
        /// Returns data of pedhash <paramref name="ped"/>, undefined if not known.
        /// </summary>
        /// <param name="ped"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public TData GetData(uint ped, CultureInfo culture, bool addIfNew = false)
        {
            if (KnownData.ContainsKey(ped))
            {
                return KnownData[ped];
            }

            if (LoadData(ped, culture, out var loadedData))
            {
                Logger?.Log($"Memory: late-loaded PC memory; identity({PlayerId.GetKeyName(ped)})");
                Know(ped, loadedData);
                return loadedData;
            }

            if (addIfNew)
            {
                Logger?.Log($"Memory: remembering new PC; identity({PlayerId.GetKeyName(ped)})");

                var newData = CreateNewPlayerData(ped);
                newData.MarkToSave();

                Know(ped, newData);

                return newData;
            }

            return null;
        }
        public uint[] GetLoadedPeds() => System.Linq.Enumerable.ToArray(KnownData.Keys);

        /// <summary>
        /// Enumerates over all denominators cast from known data, not ped hashes
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TData> GetLoadedData() => KnownData.Values;

        /// <summary>
        /// Loads all known peds and assigns data to them.
        /// Loads respectively nothing if not yet ever known.
        /// </summary>
        /// <param name="culture"></param>
        public void LoadAllKnownPeds(CultureInfo culture)
        {
            foreach (uint ped in KnownPeds)
            {
                GetData(ped, culture);
            }
        }

        #endregion Know Method

        #region Paths Methods

        public string GetFilepath(uint ped) => Path.Combine(SaveDirectory, GetFilename(ped));
        public static string GetFilename(uint ped) => $@"{PlayerId.GetKeyName(ped)}.SAV";
        public static string GetFilename(Ped ped) => ped != null ? GetFilename((uint)ped.Model.Hash) : null;

        #endregion Paths Methods

        #region Play Data Methods

        /// <summary>
        /// Reads and loads data of PC <paramref name="ped"/> into <paramref name="playerData"/>. 
        /// Gets assigned with method <see cref="AssignData(uint, TData)"/>.
        /// </summary>
        /// <param name="ped"></param>
        /// <param name="playerData"></param>
        /// <returns>File loaded succesfully</returns>
        public bool LoadData(uint ped, CultureInfo culture, out TData playerData)
        {
            // A missing file gives false with null data, never empty data, so callers can tell
            // "never saved" from "saved empty".
            string filepath = GetFilepath(ped);

            //file not exists
            if (!File.Exists(filepath))
            {
                playerData = null;
                return false;
            }

            var file = DataFile.Load(filepath);
            playerData = CreateNewPlayerData(ped);

            // The section name is the model hash written with the given culture; Save must use the
            // same culture or the section will not be found.
            playerData.Load(file, ped.ToString(culture), culture);

            return true;
        }

        /// <summary>
        /// Saves data of playable <paramref name="ped"/> character -if assigned with datum- to a file. 
        /// Uses known data when <paramref name="playerData"/> is not given.
        /// </summary>
        /// <param name="ped"></param>
        /// <param name="playerData"></param>
        /// <returns>File saved succesfully</returns>
        public bool SaveData(uint ped, CultureInfo culture, TData playerData = null)
        {
            if (playerData == null)
            {
                if (!KnownData.ContainsKey(ped))
                {
                    return false;
                }

                playerData = KnownData[ped];
            }

            string filepath = GetFilepath(ped);

            // The file is created new each time, so only what playerData.Save writes survives;
            // earlier contents are replaced.
            var file = DataFile.CreateNew(filepath);

            playerData.Save(file, ped.ToString(culture), culture);

            file.Save();
            playerData.MarkAsSaved(); // mark this data as saved

            return true;
        }

        #endregion

        #region IO Methods

        /// <summary>
        /// Clears both lists first, so calling Load twice does not merge old and new state. Entries
        /// of 0 are ignored.
        /// </summary>
        public void Load(DataFile file, string section, CultureInfo culture)
        {
            KnownData.Clear();
            KnownPeds.Clear();

            if (file.ContainsSection(section))
            {
                var count = file.GetValue(section, "Count", 0, culture);
                for (int i = 0; i < count; i++)
                {
                    var ped = file.GetValue<uint>(section, "Known" + i.ToString(culture), 0u, culture);
                    if (ped != 0)
                    {
                        Know(ped);
                    }
                }
            }

            // compatibility with legacy .SAV files that hold character data in sections of the main file.
            foreach (var dataSectionName in file.GetAllSectionNames())
            {
                // Any section whose name parses as a number is treated as character data from the
                // older single-file layout. It is taken only for characters not already listed,
                // and marked to save so it moves into its own file.
                if (uint.TryParse(dataSectionName, NumberParsing.Int, culture, out var ped))
                {
                    if(!KnownPeds.Contains(ped) && ! KnownData.ContainsKey(ped))
                    {
                        Logger?.Log($"Memory: compatibility - loading character memory from main .SAV; identity({PlayerId.GetKeyName(ped)})");
                        var data = CreateNewPlayerData(ped);
                        Know(ped, data);
                        data.Load(file, dataSectionName, culture);
                        data.MarkToSave();
                    }
                    else
                    {
                        Logger?.Log($"Memory: compatibility - skipping memory from main .SAV in favor of its own .SAV file; identity({PlayerId.GetKeyName(ped)})");
                    }
                }
            }
        }
        /// <summary>
        /// Writes the known list to the main file, then writes each changed character to its own
        /// file; unchanged data is counted and skipped.
        /// </summary>
        public void Save(DataFile file, string section, CultureInfo culture)
        {
            int count = KnownPeds.Count;
            file.SetValue(section, "Count", count, culture);
            for (int i = 0; i < count; i++)
            {
                file.SetValue(section, "Known" + i.ToString(culture), KnownPeds[i], culture);
            }
            int skipped = 0;
            foreach (var ped in KnownData.Keys)
            {
                var data = KnownData[ped];
                if (!data.IsMarkedToSave)
                {
                    ++skipped;
                    continue; // no save, just keep going
                }
                //explicitly save data in DISK here
                SaveData(ped, culture, data);
                Logger?.Log($"Memory: saved identity({PlayerId.GetKeyName(ped)}), file({GetFilename(ped)})");
            }
            if (skipped > 0)
            {
                Logger?.Log($"Memory: save unnecessary for {skipped} loaded identity(ies))");
            }
        }

        #endregion
    }
}
