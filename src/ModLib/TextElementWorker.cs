/*
 * Draws one on-screen text element through a daemon worker on the work site. Show programs the
 * worker to draw fixed text for a duration, Poll redraws every cycle and refreshes the text from a
 * callback on an interval, and Flash draws once immediately. Each call builds a new element from
 * the current style fields and Coordinates. The running program reads the TextElement field on
 * every cycle, so a later call changes what it draws.
 */
using System;
using System.Drawing;
using GTA.UI;
using Selvedex.Bebop;
using Selvedex.Core;
using Font = GTA.UI.Font;

namespace Selvedex.ModLib;

public sealed class TextElementWorker
{
    public Font Font = Font.Pricedown;
    public PointF Coordinates;
    public Color Color = Color.LightCyan;
    public float Scale = 1f;
    public Alignment Alignment = Alignment.Left;
    public bool Outline = false;
    public bool Shadow = false;
    
    TextElement TextElement;
    Worker MyWorker;

    public TextElementWorker(WorkSite Bebop, string name)
    {
        MyWorker = Bebop.Add(new Worker()
        {
            Name = name,
            IsDaemon = true,
            Priority = byte.MaxValue,
        });
    }

    public bool IsPaused
    {
        get => MyWorker.IsPaused;
        set
        {
            if (value)
            {
                MyWorker.Pause();
            }
            else
            {
                MyWorker.Unpause();
            }
        }
        
    }

    public void Hide()
        => MyWorker.Reset();

    /// <summary>
    /// The handler runs now and on every resolution change, but only elements built afterwards pick
    /// up the new coordinates.
    /// </summary>
    public void BindScreenPosition(ResolutionWatcher detector, Func<ScreenMetrics, PointF> handler)
    {
        Coordinates = handler(detector.Current);
        detector.ResolutionChanged += (s, e) =>
        {
            Coordinates = handler(e.New);
        };
    }

    public void Show(string text, int duration = 5000)
    {
        Show(text, Color, duration);
    }

    public void Show(string text, Color color, int duration = 5000)
    {
        TextElement = new (text, Coordinates, Scale, color, Font, Alignment, Shadow, Outline);
        MyWorker.Program(Start =>
        {
            Start
            .For(duration)
            .Do(c =>
            {
                TextElement.ScaledDraw();
            });
            
        });
    }

    public void Poll(float interval, ProgramStringFunction source)
    {
        var timeout = new LocalTimeout(interval);
        // The text starts empty, so nothing readable appears until the first interval elapses. A
        // null from the source keeps the previous text.
        TextElement = new (string.Empty, Coordinates, Scale, Color, Font, Alignment, Shadow, Outline);
        MyWorker.Program(Start =>
        {
            Start
            .Cycle(0)
            .Do(c =>
            {
                TextElement.ScaledDraw();
                timeout.Elapse(c.LastElapsed);
                if (timeout.IsElapsed)
                {
                    timeout.Reset();
                    var text = source(c);
                    if (text != null)
                        TextElement = new(text, Coordinates, Scale, Color, Font, Alignment, Shadow, Outline);
                }
            });
        });
    }

    public void Flash(string text, Color? color = null)
    {
        TextElement = new(text, Coordinates, Scale, color ?? Color, Font, Alignment, Shadow, Outline);
        TextElement.Draw();
    }
}
