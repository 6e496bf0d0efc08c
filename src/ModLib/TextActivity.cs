/*
 * Draws on-screen text through a script activity site. Show registers a per-tick activity that
 * draws until a timeout elapses. Poll registers one that draws every tick and refreshes the text
 * from a source each time its interval elapses. Draw renders once, straight away. Starting Show or
 * Poll switches off the other. Subclasses supply four hooks for position, text, format and
 * drawing: one subclass backs them with a single TextElement, the other with a TextElementBlock
 * that stacks one TextElement per line and recomputes their positions whenever the text, format,
 * width or coordinates change.
 */
using Selvedex.Core;
using System.Collections.Generic;
using System;
using System.Drawing;
namespace Selvedex.ModLib
{
    public abstract class TextActivityProto : ITextActivity
    {
        public readonly string Name;
        protected readonly IScriptActivitySite ActivitySite;
        protected TextFormat _textFormat;
        /// <summary>
        /// Non-null only while a one-off color override is on screen, and _textFormat stays the
        /// persistent format underneath it.
        /// </summary>
        private TextFormat _temporaryFormat;

        /// <summary>
        /// Set by Poll and reset only by ClearPollState. While it is false, PollTextActivity
        /// returns Done without drawing.
        /// </summary>
        protected bool IsPollConfigured;
        protected Func<string> PollSource;
        protected ITimeout PollInterval;

        protected bool IsShowConfigured;
        protected ITimeout ShowDuration;

        protected abstract void UpdateTextCoords(PointF coords);
        protected abstract void UpdateText(string text);
        protected abstract void UpdateTextFormat(TextFormat format);
        protected abstract void DrawText();

        public TextFormat TextFormat
        {
            // Pushes the new format to the rendered text at once, which also replaces any
            // temporary color currently on screen.
            set
            {
                this._textFormat = value;
                UpdateTextFormat(value);
            }
            get
            {
                return _textFormat;
            }
        }
        protected TextActivityProto(IScriptActivitySite activitySite, string name) : this(activitySite, name, new TextFormat()) { }
        protected TextActivityProto(IScriptActivitySite activitySite, string name, TextFormat format)
        {
            this.ActivitySite = activitySite;
            this.Name = name;
            this._textFormat = format;
        }

        /// <summary>
        /// Sets the position for the current screen metrics now, then again on every
        /// ResolutionChanged event, with handler mapping the metrics to coordinates. Each call adds
        /// one more handler to the event.
        /// </summary>
        public void BindScreenPosition(ResolutionWatcher detector, Func<ScreenMetrics, PointF> handler)
        {
            UpdateTextCoords(handler(detector.Current));
            detector.ResolutionChanged += delegate (object s, ResolutionChangeArgs e)
            {
                UpdateTextCoords(handler(e.New));
            };
        }

        /// <summary>
        /// When the color differs from the base format, renders with a copy that carries that
        /// color. When it matches and an override is in place, reverts to the base format. When it
        /// matches and there is no override, it makes no format update.
        /// </summary>
        private void ApplyTemporaryColor(Color color)
        {
            if (color != _textFormat.Color)
            {
                _temporaryFormat = _textFormat.CopyWith(color: color);
                UpdateTextFormat(_temporaryFormat);
            }
            else if (_temporaryFormat != null)
            {
                _temporaryFormat = null;
                UpdateTextFormat(_textFormat);
            }
        }
        public void Show(string text, int duration = 5000)
        {
            Show(text, this.TextFormat.Color, duration);
        }
        /// <summary>
        /// Order matters here. Poll is switched off first so that its state is cleared, and
        /// IsShowConfigured is set before activation so that the first tick draws instead of
        /// returning Done.
        /// </summary>
        public void Show(string text, Color color, int duration = 5000)
        {
            if (IsPollConfigured)
            {
                this.IsPollActive = false; //only one configuration can be used at a time
            }

            // A new timeout on each call restarts the countdown when Show is called while text is
            // already showing, because the activity itself is not added a second time.
            this.ShowDuration = new LocalTimeout(duration);
            this.ApplyTemporaryColor(color);
            this.UpdateText(text); //preset text
            this.IsShowConfigured = true; //show execution can proceed
            this.IsShowActive = true; //enable execution
        }
        /// <summary>
        /// Show counts as active while the site holds the ShowTextActivity delegate, and the getter
        /// asks the site on each read.
        /// </summary>
        public Boolean IsShowActive
        {
            get
            {
                return ActivitySite.Has(new ScriptActivityFunc(ShowTextActivity));
            }
            set
            {
                // Adding is skipped when the delegate is already registered, so repeated Show
                // calls keep a single activity. Removing it also clears the show state and
                // restores the base format.
                Boolean found = ActivitySite.Has(new ScriptActivityFunc(ShowTextActivity)); // avoid multiple calls to .Has
                if (value && !found)
                {
                    ActivitySite.Add(this.Name + "-Show", ShowTextActivity);
                }
                else if (!value && found)
                {
                    ActivitySite.Remove(ShowTextActivity);
                    ClearShowState();
                }
            }
        }

        /// <summary>
        /// Runs once per tick. When the timeout reports elapsed, it switches itself off, which
        /// removes it and clears its state, and returns Done. Otherwise it draws and returns
        /// Continue.
        /// </summary>
        private ScriptActivityStatus ShowTextActivity(float elapsed, IScriptActivitySite site)
        {
            if (IsShowConfigured)
            {
                if (ShowDuration.CheckForElapse(elapsed))
                {
                    this.IsShowActive = false;
                    return ScriptActivityStatus.Done;
                }
                DrawText();
                return ScriptActivityStatus.Continue;
            }
            return ScriptActivityStatus.Done;
        }

        /// <summary>
        /// Restores the base format only when a color override is in effect.
        /// </summary>
        private void ClearShowState()
        {
            if (_temporaryFormat != null)
            {
                UpdateTextFormat(_textFormat);
                _temporaryFormat = null;
            }
            this.ShowDuration = null;
            this.IsShowConfigured = false;
        }

        /// <summary>
        /// Same registration rules as IsShowActive, applied to PollTextActivity. Removing it drops
        /// the source and the interval.
        /// </summary>
        public Boolean IsPollActive
        {
            get
            {
                return ActivitySite.Has(new ScriptActivityFunc(PollTextActivity));
            }
            set
            {
                Boolean found = ActivitySite.Has(new ScriptActivityFunc(PollTextActivity));
                if (value && !found)
                { 
                    ActivitySite.Add(this.Name + "-Poll", PollTextActivity);
                }
                else if (!value && found)
                {
                    ActivitySite.Remove(PollTextActivity);
                    ClearPollState();
                }
            }
        }

        /// <summary>
        /// Switches off any running Show first, then stores the source and a timeout for the
        /// interval.
        /// </summary>
        public void Poll(float interval, Func<string> source)
        {
            if (IsShowConfigured)
            {
                this.IsShowActive = false; //only one configuration can be used at a time
            }

            this.PollSource = source;
            this.PollInterval = new LocalTimeout(interval);
            this.IsPollConfigured = true;
            // Calls the source once straight away, so the first drawn tick shows current text
            // instead of stale text. A null from the source becomes an empty string.
            this.UpdateText(PollSource() ?? ""); //preset poll text
            this.IsPollActive = true;
        }

        /// <summary>
        /// Draws on every tick but refreshes the text only when the interval elapses. It keeps
        /// running until IsPollActive is set to false.
        /// </summary>
        private ScriptActivityStatus PollTextActivity(float elapsed, IScriptActivitySite site)
        {
            if (this.IsPollConfigured)
            {
                if (this.PollInterval.CheckForElapse(elapsed))
                {
                    UpdateText(PollSource() ?? "");
                }
                DrawText();
                return ScriptActivityStatus.Continue;
            }
            return ScriptActivityStatus.Done;
        }
        private void ClearPollState()
        {
            this.PollInterval = null;
            this.PollSource = null;
            this.IsPollConfigured = false;
        }

        /// <summary>
        /// A one-off draw outside any activity. It overwrites the text shared with a running Show
        /// or Poll.
        /// </summary>
        public void Draw(string text)
        {
            UpdateText(text);
            DrawText();
        }

        /// <summary>
        /// The color lasts for this draw only. Afterwards the base format comes back whenever an
        /// override was made, which also drops a color set by an active Show.
        /// </summary>
        public void Draw(string text, Color color)
        {
            ApplyTemporaryColor(color);
            UpdateText(text);
            DrawText();
            if (_temporaryFormat != null)
            {
                _temporaryFormat = null;
                UpdateTextFormat(_textFormat);
            }
        }
    }

    /// <summary>
    /// Holds one TextElement that starts with an empty caption at PointF.Empty, so its position
    /// comes from BindScreenPosition.
    /// </summary>
    public sealed class TextElementActivity : TextActivityProto
    {
        private readonly GTA.UI.TextElement TextElement;
        public TextElementActivity(IScriptActivitySite acvitivySite, string name) : base(acvitivySite, name)
        {
            TextFormat format = this._textFormat;
            // Uses the base class's default TextFormat, which is set by the two-argument base
            // constructor.
            TextElement = new GTA.UI.TextElement("", PointF.Empty, format.Scale, format.Color, format.Font, format.Alignment, format.Shadow, format.Outline);
        }
        public TextElementActivity(IScriptActivitySite acvitivySite, string name, TextFormat format) : base(acvitivySite, name, format)
        {
            TextElement = new GTA.UI.TextElement("", PointF.Empty, format.Scale, format.Color, format.Font, format.Alignment, format.Shadow, format.Outline);
        }

        protected override void UpdateTextCoords(PointF coords)
        {
            TextElement.Position = coords;
        }

        protected override void UpdateText(string text)
        {
            this.TextElement.Caption = text;
        }

        protected override void UpdateTextFormat(TextFormat format)
        {
            format.ApplyTo(this.TextElement);
        }

        protected override void DrawText()
        {
            TextElement.ScaledDraw();
        }
    }

    /// <summary>
    /// Same hooks backed by a TextElementBlock, so text containing "\n" is drawn as stacked lines.
    /// </summary>
    public sealed class TextElementBlockActivity : TextActivityProto
    {
        private readonly TextElementBlock TextBlock;
        public TextElementBlockActivity(IScriptActivitySite activitySite, string name) : base(activitySite, name)
        {
            TextBlock = new TextElementBlock(this._textFormat);
        }
        public TextElementBlockActivity(IScriptActivitySite activitySite, string name, TextFormat format) : base(activitySite, name, format)
        {
            TextBlock = new TextElementBlock(format);
        }

        protected override void UpdateTextCoords(PointF coords)
        {
            TextBlock.Coordinates = coords;
        }

        protected override void UpdateText(string text)
        {
            TextBlock.Text = text;
        }

        protected override void UpdateTextFormat(TextFormat format)
        {
            TextBlock.TextFormat = format;
        }

        protected override void DrawText()
        {
            TextBlock.Draw();
        }
    }

    /// <summary>
    /// Multi-line text drawn as one TextElement per line, each placed below the lines before it,
    /// starting at Coordinates.
    /// </summary>
    public sealed class TextElementBlock
    {
        private TextFormat _textFormat;

        public TextFormat TextFormat
        {
            set
            {
                this._textFormat = value;
                UpdateTextElements();
            }
            get
            {
                return _textFormat;
            }
        }

        private const int Initial_Line_Capacity = 10;
        private float _width;
        private float _height;
        private PointF _coords;
        private readonly float textYSpacing;

        private readonly List<String> TextLines = new List<String>(Initial_Line_Capacity);
        private readonly List<GTA.UI.TextElement> TextElements = new List<GTA.UI.TextElement>(Initial_Line_Capacity);
        private readonly PointF textMargin = new PointF(0, 0);

        public TextElementBlock() : this(new TextFormat()) { }

        public TextElementBlock(TextFormat format)
        {
            _textFormat = format;
        }

        /// <summary>
        /// Wrap width given to every line's element. Setting it runs the layout again.
        /// </summary>
        public float Width
        {
            get{ return _width; }
            set
            {
                _width = value;
                UpdateLayout();
            }
        }

        /// <summary>
        /// Total stacked height, computed by UpdateLayout.
        /// </summary>
        public float Height
        {
            get { return _height; }
        }

        public PointF Coordinates
        {
            get {  return _coords; }
            set
            {
                _coords = value;
                UpdateLayout();
            }
        }

        public String Text
        {
            get { return String.Join("\n", TextLines); }
            set
            {
                TextLines.Clear();
                if (value == null) return;
                // Splits on "\n" only. For example, "A\n\nB" gives the lines "A", "" and "B".
                TextLines.AddRange(value.Split(new String[] { "\n" }, StringSplitOptions.None));
                UpdateTextElements();
            }
        }

        /// <summary>
        /// The getter returns the live list, so changing it directly does not rebuild the elements
        /// until a setter runs.
        /// </summary>
        public List<String> Lines
        {
            get{  return TextLines; }
            set
            {
                TextLines.Clear();
                if (value == null) return;
                TextLines.AddRange(value);
                UpdateTextElements();
            }
        }

        /// <summary>
        /// Rebuilds every element from the stored lines with the current format. An empty line gets
        /// " " so that it still takes up a row. A trailing blank is then dropped, so "A\n" gives
        /// the lines "A" and "" but ends up as a single element.
        /// </summary>
        private void UpdateTextElements()
        {
            TextElements.Clear();
            for (int i = 0; i < TextLines.Count; i++)
            {
                String line = TextLines[i];
                TextElements.Add(new GTA.UI.TextElement(line == "" ? " " : line,
                    PointF.Empty, _textFormat.Scale, _textFormat.Color, _textFormat.Font, _textFormat.Alignment, _textFormat.Shadow, _textFormat.Outline));
            }
            int lastTextLine = TextElements.Count;
            if (lastTextLine > 0 && TextElements[lastTextLine - 1].Caption == " ") TextElements.RemoveAt(lastTextLine - 1);
            UpdateLayout();
        }

        /// <summary>
        /// Places each element below the ones before it, with the running height as its Y offset,
        /// and also reapplies the wrap width and the base color. Example: a box with LineCount 2
        /// and LineHeight() times Scale equal to 12 takes 2*12 + (2-1) + textYSpacing, and
        /// textYSpacing is added once more before the next box starts.
        /// </summary>
        private void UpdateLayout()
        {
            float prevTextsHeight = 0;
            int textBoxes = TextElements.Count;
            for (int i = 0; i < textBoxes; ++i) 
            {
                GTA.UI.TextElement prevBox = TextElements[i];
                prevBox.WrapWidth = _width - textMargin.X;
                prevBox.Color = _textFormat.Color;
                prevBox.Position = new PointF(_coords.X + textMargin.X, _coords.Y + textMargin.Y + prevTextsHeight);
                // approximate the space this box occupies in caption lines
                int prevBoxLinesWithNextLine = prevBox.LineCount;
                // now convert to vertical height regardless of print scale
                float prevBoxHeightWithNextLineScaled = prevBoxLinesWithNextLine * (prevBox.LineHeight() * prevBox.Scale) + (prevBoxLinesWithNextLine - 1) + textYSpacing;
                // save for block height too
                prevTextsHeight += prevBoxHeightWithNextLineScaled + textYSpacing; // by the time the loop reaches the last one prevTextsHeight will equal block height
                _height = prevTextsHeight;
            }
        }
        
        /// <summary>
        /// Draws the lines in order, top to bottom.
        /// </summary>
        public void Draw()
        {
            for(int i = 0; i < TextElements.Count; ++ i)
            {
                TextElements[i].ScaledDraw();
            }
        }
    }
}
