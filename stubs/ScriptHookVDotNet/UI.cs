// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// What a player would see is printed through StandIn.Output.
using System.Drawing;
using GTA.Math;
using StandIn;

namespace GTA.UI
{
	public static class Screen
	{
		static bool fadedOut;
		static int fadeEndsAt;
		static string shownHelp;
		static int helpFrame;

		/// <summary>
		/// The resolution is fixed here, whereas the library reads the screen size from the game.
		/// </summary>
		public static Size Resolution => new Size(1920, 1080);
		public static float AspectRatio => 16f / 9f;
		public static float ScaledWidth => 1080f * AspectRatio;
		public static int SafeZoneSizeProfile => 0;
		public static bool IsFadedOut => fadedOut && Host.GameTime >= fadeEndsAt;
		public static bool IsFadedIn => !fadedOut && Host.GameTime >= fadeEndsAt;

		public static void FadeOut(int time)
		{
			Fade(true, time);
		}

		public static void FadeIn(int time)
		{
			Fade(false, time);
		}

		static void Fade(bool outward, int time)
		{
			fadeEndsAt = Host.GameTime + time;
			if (fadedOut == outward) return;
			fadedOut = outward;
			Output.Print("screen", outward ? "fade out" : "fade in");
		}

		internal static void Reset()
		{
			fadedOut = false;
			fadeEndsAt = 0;
			shownHelp = null;
		}

		public static bool IsSphereVisible(Vector3 position, float radius) => position.DistanceTo(Host.Player.Character.Position) < 40f + radius;

		/// <summary>
		/// duration is ignored; the subtitle is only printed.
		/// </summary>
		public static void ShowSubtitle(string message, int duration = 2500)
		{
			Output.Print("subtitle", message);
		}

		// Help shown again in the next frame is the same help still on screen: printed once.
		public static void ShowHelpText(string helpText, int duration = -1, bool beep = true, bool looped = false)
		{
			if (helpText != shownHelp || Host.CurrentFrame - helpFrame > 1) Output.Print("help", helpText);
			shownHelp = helpText;
			helpFrame = Host.CurrentFrame;
		}

		/// <summary>
		/// Does nothing in this stub; in the game it clears the help text being shown.
		/// </summary>
		public static void ClearHelpText()
		{
		}
	}

	public static class Hud
	{
		public static bool IsRadarVisible { get; set; } = true;

		public static void HideComponentThisFrame(HudComponent component)
		{
		}
	}

	public sealed class TextElement
	{
		public TextElement(string caption, PointF position, float scale, Color color, Font font, Alignment alignment, bool shadow, bool outline)
		{
			Caption = caption;
			Position = position;
			Scale = scale;
			Color = color;
			Font = font;
			Alignment = alignment;
			Shadow = shadow;
			Outline = outline;
		}

		public string Caption { get; set; }
		public PointF Position { get; set; }
		public float Scale { get; set; }
		public Color Color { get; set; }
		public Font Font { get; set; }
		public Alignment Alignment { get; set; }
		public bool Shadow { get; set; }
		public bool Outline { get; set; }
		public float WrapWidth { get; set; }
		public int LineCount => string.IsNullOrEmpty(Caption) ? 0 : Caption.Split('\n').Length;

		public void Draw()
		{
			Output.Changed($"text@{Position.X:0.###},{Position.Y:0.###}", "text", Caption);
		}

		public void ScaledDraw()
		{
			Draw();
		}
	}
}
