/*
 * Base for per-character saved data: subclasses read and write a DataFile section, and a flag
 * tracks unsaved changes.
 */
using GTA;
using GTA.Native;

namespace Selvedex.ModLib
{
	public abstract class PlayerDataObject
	{
		public readonly uint SubjectModel;
		/// <summary>
		/// Reads the current player's model hash on each access, so the result changes when the
		/// player switches character.
		/// </summary>
		public bool IsOfPlayer => SubjectModel == (uint)Game.Player.Character.Model.Hash;
		public abstract void Load(DataFile file, string section);
		public abstract void Save(DataFile file, string section);
		public bool IsMarkedToSave { get; private set; } = false;
		public PlayerDataObject(uint subject) 
        {
			SubjectModel = subject;
		}
		public void MarkToSave() => IsMarkedToSave = true;
		public void MarkAsSaved() => IsMarkedToSave = false;
	}
}
