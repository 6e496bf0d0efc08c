// Stand-in for the LemonUI library (SHVDN3 build): not the real library; menu items kept in memory.
using System;
using System.Collections.Generic;

namespace LemonUI.Menus
{
	public delegate void SelectedEventHandler(object sender, SelectedEventArgs e);
	public delegate void ItemActivatedEventHandler(object sender, ItemActivatedArgs e);
	public delegate void ItemChangedEventHandler<T>(object sender, ItemChangedEventArgs<T> e);

	public class SelectedEventArgs
	{
		public int Index { get; }

		public SelectedEventArgs(int index)
		{
			Index = index;
		}
	}

	public class ItemActivatedArgs
	{
		public NativeItem Item { get; }

		public ItemActivatedArgs(NativeItem item)
		{
			Item = item;
		}
	}

	public class ItemChangedEventArgs<T>
	{
	}

	/// <summary>
	/// A menu line. Activated and Selected are raised by the menu, with the menu as sender.
	/// </summary>
	public class NativeItem
	{
		public string Title { get; set; }
		public string AltTitle { get; set; } = "";
		public string Description { get; set; }
		public bool Enabled { get; set; } = true;
		public NativePanel Panel { get; set; }
		public object Tag { get; set; }

		public event EventHandler Activated;
		public event SelectedEventHandler Selected;

		public NativeItem(string title, string description)
		{
			Title = title;
			Description = description;
		}

		/// <summary>
		/// What the menu shows after the title.
		/// </summary>
		internal virtual string ValueText => AltTitle;

		/// <summary>
		/// Left (-1) or right (+1) on the item.
		/// </summary>
		internal virtual void Change(int step)
		{
		}

		internal virtual void Activate(NativeMenu menu)
		{
			Activated?.Invoke(menu, EventArgs.Empty);
		}

		internal void OnSelected(NativeMenu menu, int index)
		{
			Selected?.Invoke(menu, new SelectedEventArgs(index));
		}
	}

	/// <summary>
	/// An item with a tick box; activating it flips the box.
	/// </summary>
	public class NativeCheckboxItem : NativeItem
	{
		bool check;

		public event EventHandler CheckboxChanged;

		public NativeCheckboxItem(string title, string description) : base(title, description)
		{
		}

		public bool Checked
		{
			get => check;
			set
			{
				if (value == check)
				{
					return;
				}
				check = value;
				CheckboxChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		internal override string ValueText => (check ? "[x]" : "[ ]") + (string.IsNullOrEmpty(AltTitle) ? "" : " " + AltTitle);

		internal override void Activate(NativeMenu menu)
		{
			Checked = !Checked;
			base.Activate(menu);
		}
	}

	/// <summary>
	/// An item that shows one of several values; left and right go through them, wrapping around.
	/// </summary>
	public class NativeListItem<T> : NativeItem
	{
		List<T> items = new List<T>();
		int index = -1;

		public event ItemChangedEventHandler<T> ItemChanged;

		public NativeListItem(string title, params T[] items) : this(title, "", items)
		{
		}

		public NativeListItem(string title, string description, params T[] items) : base(title, description)
		{
			Items = new List<T>(items);
		}

		/// <summary>
		/// Setting a new list selects its first value without raising ItemChanged.
		/// </summary>
		public List<T> Items
		{
			get => items;
			set
			{
				items = value;
				index = items.Count > 0 ? 0 : -1;
			}
		}

		/// <summary>
		/// Raises ItemChanged when the index actually changes.
		/// </summary>
		public int SelectedIndex
		{
			get => index;
			set
			{
				if (value == index)
				{
					return;
				}
				index = value;
				ItemChanged?.Invoke(this, new ItemChangedEventArgs<T>());
			}
		}

		public T SelectedItem
		{
			get => index >= 0 && index < items.Count ? items[index] : default;
			set
			{
				int i = items.IndexOf(value);
				if (i >= 0)
				{
					SelectedIndex = i;
				}
			}
		}

		internal override string ValueText => items.Count > 0 ? "< " + SelectedItem + " >" : "< >";

		internal override void Change(int step)
		{
			int n = items.Count;
			if (n == 0)
			{
				return;
			}
			SelectedIndex = ((index + step) % n + n) % n;
		}
	}

	/// <summary>
	/// An item that opens another menu, made by NativeMenu.Add(NativeMenu) and AddSubMenu.
	/// </summary>
	public class NativeSubmenuItem : NativeItem
	{
		internal readonly NativeMenu Menu;

		internal NativeSubmenuItem(NativeMenu menu, NativeMenu parent) : base(menu.Subtitle, menu.Description)
		{
			Menu = menu;
			Menu.Parent = parent;
		}

		internal override string ValueText => string.IsNullOrEmpty(AltTitle) ? ">>>" : AltTitle;

		internal override void Activate(NativeMenu menu)
		{
			base.Activate(menu);
			menu.OpenSubmenu(Menu);
		}
	}
}
