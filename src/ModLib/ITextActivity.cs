/*
 * A contract for on-screen text that can be drawn directly, shown for a duration that defaults to
 * 5000, or polled from a source at an interval. Its screen position can be bound to a resolution
 * watcher through a handler.
 */
using GTA.Graphics;
using LemonUI;

using System;
using System.Drawing;

namespace Selvedex.ModLib
{
    public interface ITextActivity
    {
        bool IsPollActive { get; set; }
        bool IsShowActive { get; set; }
        TextFormat TextFormat { get; set; }

        void BindScreenPosition(
            ResolutionWatcher detector, Func<ScreenMetrics, PointF> handler);
        void Draw(string text);
        void Draw(string text, Color color);
        void Poll(float interval, Func<string> source);
        void Show(string text, int duration = 5000);
        void Show(string text, Color color, int duration = 5000);
    }
}
