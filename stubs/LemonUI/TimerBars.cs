// Stand-in for the LemonUI library (SHVDN3 build): not the real library; timer bars kept in memory and printed
// (channel "timerbar") when what they show changes.
using System.Collections.Generic;
using System.Globalization;

namespace LemonUI.TimerBars
{
	public abstract class TimerBar
	{
		public string Title { get; set; }

		protected TimerBar(string title)
		{
			Title = title;
		}

		/// <summary>
		/// What the bar shows.
		/// </summary>
		internal virtual string Text => Title;
	}

	/// <summary>
	/// A bar filled from 0 to 100.
	/// </summary>
	public class TimerBarProgress : TimerBar
	{
		public float Progress { get; set; } = 100f;

		public TimerBarProgress(string title) : base(title)
		{
		}

		internal override string Text => Title + " " + Progress.ToString("0", CultureInfo.InvariantCulture) + "%";
	}

	/// <summary>
	/// The bars shown together at the bottom right of the screen.
	/// </summary>
	public class TimerBarCollection : IProcessable
	{
		readonly string key = "timerbars:" + (++count);
		static int count;
		// Whether the bars were on screen last frame, so hiding them prints once.
		bool shown;

		public List<TimerBar> TimerBars { get; } = new List<TimerBar>();
		public bool Visible { get; set; } = true;

		public void Add(TimerBar bar)
		{
			TimerBars.Add(bar);
		}

		public void Remove(TimerBar bar)
		{
			TimerBars.Remove(bar);
		}

		public bool Contains(TimerBar bar)
		{
			return TimerBars.Contains(bar);
		}

		public void Process()
		{
			if (!Visible || TimerBars.Count == 0)
			{
				if (shown)
				{
					shown = false;
					StandIn.Output.Changed(key, "timerbar", "(none)");
				}
				return;
			}
			List<string> texts = new List<string>();
			foreach (TimerBar bar in TimerBars)
			{
				texts.Add(bar.Text);
			}
			shown = true;
			StandIn.Output.Changed(key, "timerbar", string.Join(" | ", texts));
		}
	}
}
