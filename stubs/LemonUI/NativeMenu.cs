// Stand-in for the LemonUI library (SHVDN3 build): not the real library; a menu kept in memory, driven by the
// frontend controls and drawn as text lines (channel "menu").
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using GTA;
using LemonUI.Elements;
using LemonUI.Tools;

namespace LemonUI.Menus
{
	public class NativeMenu : IProcessable
	{
		const float width = 431f;
		const float headerHeight = 145f;
		const float itemHeight = 38f;

		bool visible;
		int index = -1;
		// The text drawn last, so a frame that shows the same menu prints nothing.
		string lastDrawn;
		// Set when the selected item's panel must be laid out again before it is drawn.
		bool recalculate = true;

		public string Title { get; }
		public string Subtitle { get; }
		public string Description { get; }
		public I2Dimensional Banner { get; set; } = new ScaledRectangle(PointF.Empty, new SizeF(width, 108f));
		public List<NativeItem> Items { get; } = new List<NativeItem>();
		/// <summary>
		/// The menu that Back returns to; set when this menu is added to another as a submenu.
		/// </summary>
		public NativeMenu Parent { get; internal set; }
		public bool ResetCursorWhenOpened { get; set; }

		public event CancelEventHandler Opening;
		public event CancelEventHandler Closing;
		public event EventHandler Closed;
		public event ItemActivatedEventHandler ItemActivated;
		public event SelectedEventHandler SelectedIndexChanged;

		public NativeMenu(string bannerText, string name) : this(bannerText, name, "")
		{
		}

		public NativeMenu(string bannerText, string name, string description)
		{
			Title = bannerText;
			Subtitle = name;
			Description = description;
		}

		/// <summary>
		/// Showing raises Opening (which may cancel); hiding raises Closing (which may cancel) and then Closed.
		/// </summary>
		public bool Visible
		{
			get => visible;
			set
			{
				if (value)
				{
					Open();
				}
				else
				{
					Close();
				}
			}
		}

		/// <summary>
		/// The selection is kept within the items, which the script may change directly; -1 when empty.
		/// </summary>
		public int SelectedIndex
		{
			get => WithinItems(index);
			set
			{
				int i = WithinItems(value);
				if (i == index)
				{
					return;
				}
				index = i;
				recalculate = true;
				if (i >= 0)
				{
					SelectedIndexChanged?.Invoke(this, new SelectedEventArgs(i));
					Items[i].OnSelected(this, i);
				}
			}
		}

		int WithinItems(int i) => Items.Count == 0 ? -1 : Math.Min(Math.Max(i, 0), Items.Count - 1);

		/// <summary>
		/// Setting an item that is not in the menu changes nothing.
		/// </summary>
		public NativeItem SelectedItem
		{
			get => SelectedIndex >= 0 ? Items[SelectedIndex] : null;
			set
			{
				int i = Items.IndexOf(value);
				if (i >= 0)
				{
					SelectedIndex = i;
				}
			}
		}

		/// <summary>
		/// The first item added to an empty menu starts a fresh selection: setting SelectedIndex
		/// afterwards raises the selection events even for index 0.
		/// </summary>
		public void Add(NativeItem item)
		{
			if (Items.Count == 0)
			{
				index = -1;
			}
			Items.Add(item);
		}

		/// <summary>
		/// Adds an item that opens the menu given.
		/// </summary>
		public void Add(NativeMenu menu)
		{
			AddSubMenu(menu);
		}

		public NativeSubmenuItem AddSubMenu(NativeMenu menu)
		{
			NativeSubmenuItem item = new NativeSubmenuItem(menu, this);
			Add(item);
			return item;
		}

		/// <summary>
		/// Closes this menu and, if it is a submenu, opens the menu above it.
		/// </summary>
		public void Back()
		{
			Close();
			if (!visible && Parent != null)
			{
				Parent.Open();
			}
		}

		public void Recalculate()
		{
			recalculate = true;
		}

		/// <summary>
		/// Acts on the frontend controls pressed this frame, then draws.
		/// </summary>
		public void Process()
		{
			if (!visible)
			{
				return;
			}
			if (Game.IsControlJustPressed(Control.FrontendUp))
			{
				MoveSelection(-1);
			}
			else if (Game.IsControlJustPressed(Control.FrontendDown))
			{
				MoveSelection(1);
			}
			else if (Game.IsControlJustPressed(Control.FrontendLeft))
			{
				ChangeSelected(-1);
			}
			else if (Game.IsControlJustPressed(Control.FrontendRight))
			{
				ChangeSelected(1);
			}
			else if (Game.IsControlJustPressed(Control.FrontendAccept))
			{
				ActivateSelected();
			}
			else if (Game.IsControlJustPressed(Control.FrontendCancel))
			{
				Back();
			}
			Draw();
		}

		void MoveSelection(int step)
		{
			int n = Items.Count;
			if (n == 0)
			{
				return;
			}
			SelectedIndex = ((SelectedIndex + step) % n + n) % n;
		}

		void ChangeSelected(int step)
		{
			NativeItem item = SelectedItem;
			if (item != null && item.Enabled)
			{
				item.Change(step);
			}
		}

		void ActivateSelected()
		{
			NativeItem item = SelectedItem;
			if (item == null || !item.Enabled)
			{
				return;
			}
			ItemActivated?.Invoke(this, new ItemActivatedArgs(item));
			item.Activate(this);
		}

		void Open()
		{
			if (visible)
			{
				return;
			}
			CancelEventArgs e = new CancelEventArgs();
			Opening?.Invoke(this, e);
			if (e.Cancel)
			{
				return;
			}
			visible = true;
			lastDrawn = null;
			recalculate = true;
			if (ResetCursorWhenOpened)
			{
				SelectedIndex = 0;
			}
		}

		void Close()
		{
			if (!visible)
			{
				return;
			}
			CancelEventArgs e = new CancelEventArgs();
			Closing?.Invoke(this, e);
			if (e.Cancel)
			{
				return;
			}
			visible = false;
			StandIn.Output.Print("menu", Title + " | " + Subtitle + ": closed");
			Closed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Goes from this menu to one of its submenus: this one closes (its Closing may keep it open)
		/// and the submenu opens; if the submenu refuses to open, this one opens again.
		/// </summary>
		internal void OpenSubmenu(NativeMenu menu)
		{
			Close();
			if (visible)
			{
				return;
			}
			menu.Open();
			if (!menu.visible)
			{
				Open();
			}
		}

		/// <summary>
		/// Prints the menu when what it shows differs from the last frame.
		/// </summary>
		internal void Draw()
		{
			if (!visible)
			{
				return;
			}
			Banner?.Draw();
			List<string> lines = new List<string>();
			lines.Add(Title + " | " + Subtitle);
			int selected = SelectedIndex;
			for (int i = 0; i < Items.Count; i++)
			{
				NativeItem item = Items[i];
				string line = (i == selected ? "> " : "  ") + item.Title;
				if (!string.IsNullOrEmpty(item.ValueText))
				{
					line += "  " + item.ValueText;
				}
				if (!item.Enabled)
				{
					line += "  (disabled)";
				}
				lines.Add(line);
			}
			NativeItem current = SelectedItem;
			if (current != null)
			{
				if (!string.IsNullOrEmpty(current.Description))
				{
					lines.Add("  -- " + current.Description);
				}
				if (current.Panel != null && current.Panel.Visible)
				{
					lines.AddRange(DrawPanel(current.Panel));
				}
			}
			string text = string.Join("\n", lines);
			if (text == lastDrawn)
			{
				return;
			}
			lastDrawn = text;
			foreach (string line in lines)
			{
				StandIn.Output.Print("menu", line);
			}
		}

		/// <summary>
		/// Lets the panel draw itself below the items and returns what it drew as text lines: parts
		/// less than half a row apart in height share a line, left to right; a box drawn over another
		/// at the same place shows as a bar filled by the share of the width it covers.
		/// </summary>
		List<string> DrawPanel(NativePanel panel)
		{
			if (recalculate)
			{
				recalculate = false;
				panel.Recalculate(SafeZone.GetPositionAt(new PointF(0f, headerHeight + Items.Count * itemHeight)), width);
			}
			List<DrawnPart> drawn = new List<DrawnPart>();
			PanelCapture.Parts = drawn;
			try
			{
				panel.Process();
			}
			finally
			{
				PanelCapture.Parts = null;
			}
			List<string> lines = new List<string>();
			List<DrawnPart> parts = drawn.OrderBy(p => p.Position.Y).ToList();
			int first = 0;
			while (first < parts.Count)
			{
				int end = first;
				while (end < parts.Count && parts[end].Position.Y - parts[first].Position.Y < itemHeight / 2f)
				{
					end++;
				}
				List<DrawnPart> row = parts.GetRange(first, end - first).OrderBy(p => p.Position.X).ToList();
				List<string> texts = new List<string>();
				for (int i = 0; i < row.Count; i++)
				{
					if (row[i].Text != null)
					{
						texts.Add(row[i].Text);
					}
					else if (i + 1 < row.Count && row[i + 1].Text == null && row[i + 1].Position == row[i].Position)
					{
						float share = row[i].Size.Width > 0f ? Math.Min(Math.Max(row[i + 1].Size.Width / row[i].Size.Width, 0f), 1f) : 0f;
						int filled = (int)Math.Round(share * 10f);
						texts.Add("[" + new string('#', filled) + new string('-', 10 - filled) + "] " + Math.Round(share * 100f) + "%");
						i++;
					}
				}
				if (texts.Count > 0)
				{
					lines.Add("  | " + string.Join("  ", texts));
				}
				first = end;
			}
			return lines;
		}
	}
}
