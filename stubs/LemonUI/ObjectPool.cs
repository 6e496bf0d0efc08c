// Stand-in for the LemonUI library (SHVDN3 build): not the real library; a pool that runs the menus and other UI objects each frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LemonUI.Menus;

namespace LemonUI
{
	/// <summary>
	/// Something the pool runs once per frame.
	/// </summary>
	public interface IProcessable
	{
		bool Visible { get; }
		void Process();
	}

	/// <summary>
	/// Something that lays itself out again on request (src's own UI objects name it; nothing calls it through this interface).
	/// </summary>
	public interface IRecalculable
	{
	}

	/// <summary>
	/// Holds the UI objects of a script. Process reads the player's menu controls for the menu that is
	/// open and then runs every object.
	/// </summary>
	public class ObjectPool : IEnumerable<IProcessable>
	{
		readonly List<IProcessable> objects = new List<IProcessable>();

		public void Add(IProcessable obj)
		{
			if (!objects.Contains(obj))
			{
				objects.Add(obj);
			}
		}

		public void Remove(IProcessable obj)
		{
			objects.Remove(obj);
		}

		/// <summary>
		/// The menu that is open takes this frame's controls first; then every other object runs and
		/// every other open menu (such as one just opened by those controls) is drawn.
		/// </summary>
		public void Process()
		{
			// A copy, because handlers run from here may add or remove objects.
			IProcessable[] current = objects.ToArray();
			NativeMenu active = current.OfType<NativeMenu>().FirstOrDefault(menu => menu.Visible);
			active?.Process();
			foreach (IProcessable obj in current)
			{
				if (obj is NativeMenu menu)
				{
					if (menu != active)
					{
						menu.Draw();
					}
				}
				else
				{
					obj.Process();
				}
			}
		}

		public IEnumerator<IProcessable> GetEnumerator() => objects.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
