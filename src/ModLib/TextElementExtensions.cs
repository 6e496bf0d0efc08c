using LemonUI.Elements;
using GTA;
using GTA.UI;
using GTA.Native;

namespace Selvedex.ModLib
{
    public static class TextElementExtensions
    {
        /// <summary>
        /// Takes the scale and font of the TextElement to translate it into 1080p equivalent height (pixels tall).
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static float LineHeight(this TextElement text)
        {
            // The native gives height as a fraction of the screen, so multiplying by 1080 converts
            // it to pixels, e.g. 0.03 becomes 32.4.
            return 1080.0f * Function.Call<float>(Hash._GET_TEXT_SCALE_HEIGHT,
                (InputArgument)text.Scale, (InputArgument)(int)text.Font);
        }
    }
}
