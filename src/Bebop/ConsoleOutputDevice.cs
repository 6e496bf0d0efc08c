/*
 * Writes program output to the system console, either inline or followed by a newline, optionally
 * in one fixed foreground color.
 */
using System;

namespace Selvedex.Bebop
{
    public sealed class ConsoleOutputDevice : IWorkerOutputDevice
    {
        /// <summary>
        /// Null when built with the parameterless constructor, in which case the console's current
        /// colors are left untouched.
        /// </summary>
        private readonly Nullable<ConsoleColor> TextColor;

        public void OutputDirectItem(object item)
        {
            if (TextColor.HasValue)
            {
                Console.ForegroundColor = TextColor.Value;
                Console.Write(item);
                // ResetColor restores the console's default colors, not whatever colors were set
                // before this call.
                Console.ResetColor();
            }
            else
            {
                Console.Write(item);
            }
        }

        public void OutputLinedItem(object item)
        {
            if (TextColor.HasValue)
            {
                Console.ForegroundColor = TextColor.Value;
                Console.WriteLine(item);
                Console.ResetColor();
            }
            else
            {
                Console.WriteLine(item);
            }
        }

        public ConsoleOutputDevice() { }

        public ConsoleOutputDevice(ConsoleColor textColor)
        {
            TextColor = textColor;
        }
    }
}
