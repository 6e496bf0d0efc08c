/*
 * Holds one text style and copies it onto GTA.UI text elements; Copy and CopyWith build separate
 * instances, so a shared base format is left unchanged.
 */
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.UI;
using Font = GTA.UI.Font;

namespace Selvedex.ModLib
{

    // Holds basic settings for text display.
    public sealed class TextFormat
    {
        public float Scale = 1.0f;
        public Font Font = Font.ChaletComprimeCologne;
        public Color Color = Color.White;
        public bool Outline = false;
        public bool Shadow = false;
        public Alignment Alignment = Alignment.Left;     // rarely useful

        /// <summary>
        /// All six style properties are overwritten, so any earlier styling on the element is
        /// replaced.
        /// </summary>
        public void ApplyTo(TextElement e)
        {
            e.Scale = Scale;
            e.Font = Font;
            e.Color = Color;
            e.Outline = Outline;
            e.Shadow = Shadow;
            e.Alignment = Alignment;
        }

        public TextFormat Copy()
        {
            return new TextFormat {
                Scale = Scale,
                Font = Font,
                Color = Color,
                Outline = Outline,
                Shadow = Shadow,
                Alignment = Alignment
            };
        }

        /// <summary>
        /// Each non-null argument overrides its value and the rest come from this instance; e.g.
        /// CopyWith(scale: 0.5f) gives a half-size copy with the same font, colour, outline, shadow
        /// and alignment.
        /// </summary>
        public TextFormat CopyWith(
            float? scale = null, Font? font = null, Color? color = null, 
            bool? outline = null, bool? shadow = null, Alignment? alignment = null)
        {
            return new TextFormat {
                Scale = scale.HasValue ? scale.GetValueOrDefault() : this.Scale,
                Font = font.HasValue ? font.GetValueOrDefault() : this.Font,
                Color = color.HasValue ? color.GetValueOrDefault() : this.Color,
                Outline = outline.HasValue ? outline.GetValueOrDefault() : this.Outline,
                Shadow = shadow.HasValue ? shadow.GetValueOrDefault() : this.Shadow,
                Alignment = alignment.HasValue ? alignment.GetValueOrDefault() : this.Alignment
            };
        }
    }
}
