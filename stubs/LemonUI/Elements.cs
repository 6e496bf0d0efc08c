// Stand-in for the LemonUI library (SHVDN3 build): not the real library; screen elements kept in memory, text drawn to stdout.
using System.Collections.Generic;
using System.Drawing;

using GTA;

namespace LemonUI.Elements
{
	/// <summary>
	/// An element with a place on screen that can be drawn.
	/// </summary>
	public interface I2Dimensional
	{
		void Draw();
	}

	/// <summary>
	/// A coloured box in 1080p-scaled units.
	/// </summary>
	public abstract class BaseElement : I2Dimensional
	{
		public PointF Position { get; set; }
		public SizeF Size { get; set; }
		public Color Color { get; set; } = Color.FromArgb(255, 255, 255, 255);

		protected BaseElement(PointF pos, SizeF size)
		{
			Position = pos;
			Size = size;
		}

		/// <summary>
		/// Boxes and pictures have no text, so drawing them shows nothing here.
		/// </summary>
		public virtual void Draw()
		{
		}
	}

	public class ScaledRectangle : BaseElement
	{
		public ScaledRectangle(PointF pos, SizeF size) : base(pos, size)
		{
		}

		public override void Draw()
		{
			PanelCapture.Parts?.Add(new DrawnPart(Position, Size, null));
		}
	}

	/// <summary>
	/// A picture: drawing it shows nothing here, so which texture it is goes unused.
	/// </summary>
	public class ScaledTexture : BaseElement
	{
		public ScaledTexture(string dictionary, string texture) : base(PointF.Empty, SizeF.Empty)
		{
		}
	}

	/// <summary>
	/// A line of text. Drawing prints it (channel "text") when it differs from what this element showed
	/// last or when it was not drawn the frame before; a menu drawing its panel collects the text into
	/// the menu instead.
	/// </summary>
	public class ScaledText
	{
		// Text width and height per unit of scale, in 1080p-scaled units.
		const float charWidth = 28f;
		const float lineHeight = 70f;

		string lastText;
		int lastFrame = int.MinValue;
		internal readonly float Scale;

		public PointF Position { get; set; }
		public string Text { get; set; }
		public Color Color { get; set; } = Color.FromArgb(255, 255, 255, 255);
		/// <summary>
		/// The width after which the text goes on a new line; 0 for no wrapping.
		/// </summary>
		public float WordWrap { get; set; }

		public float Width => (Text ?? "").Length * charWidth * Scale;
		public float LineHeight => lineHeight * Scale;

		public int LineCount
		{
			get
			{
				if (string.IsNullOrEmpty(Text))
				{
					return 0;
				}
				if (WordWrap <= 0f)
				{
					return 1;
				}
				// Words are laid out one by one; a word that does not fit starts the next line.
				int lines = 1;
				float x = 0f;
				float space = charWidth * Scale;
				foreach (string word in Text.Split(' '))
				{
					float w = word.Length * charWidth * Scale;
					if (x > 0f && x + space + w > WordWrap)
					{
						lines++;
						x = w;
					}
					else
					{
						x += (x > 0f ? space : 0f) + w;
					}
				}
				return lines;
			}
		}

		public ScaledText(PointF pos, string text, float scale)
		{
			Position = pos;
			Text = text;
			Scale = scale;
		}

		public void Draw()
		{
			if (PanelCapture.Parts != null)
			{
				PanelCapture.Parts.Add(new DrawnPart(Position, SizeF.Empty, Text));
				return;
			}
			int frame = Game.FrameCount;
			bool onScreen = lastFrame == frame || lastFrame == frame - 1;
			lastFrame = frame;
			if (!onScreen || Text != lastText)
			{
				lastText = Text;
				StandIn.Output.Print("text", Text);
			}
		}
	}

	/// <summary>
	/// Something a panel drew: a text (Text set) or a box.
	/// </summary>
	internal struct DrawnPart
	{
		internal readonly PointF Position;
		internal readonly SizeF Size;
		internal readonly string Text;

		internal DrawnPart(PointF position, SizeF size, string text)
		{
			Position = position;
			Size = size;
			Text = text;
		}
	}

	/// <summary>
	/// While a menu draws a panel, what the panel draws is collected here instead of being printed.
	/// </summary>
	internal static class PanelCapture
	{
		internal static List<DrawnPart> Parts;
	}
}
