/*
 * Describes a jump scope by four step indices: control, begin, end and jump. A JumpIndex of -1
 * means no basic jump, and equal begin and end indices mark a single-step scope.
 */
using Selvedex.Core;

namespace Selvedex.Bebop.Execution
{
    internal class JumpFrame
    {
        public int ControlIndex;
        public int BeginIndex;
        public int EndIndex;
        public int JumpIndex;

        public bool JumpsBackToControl => this.JumpIndex == this.ControlIndex;
        public bool JumpsBasic => this.JumpIndex != -1 && this.JumpIndex != this.ControlIndex;

        public bool IsSingleStepScope => this.BeginIndex == this.EndIndex;
        public bool IsBlockScope => this.EndIndex > this.BeginIndex;

        /// <summary>
        /// Example: with BeginIndex 3 and EndIndex 6, index 3 is within only when includeBounds is
        /// true. The control index is accepted outright only when includeControl is set; otherwise
        /// it is judged by the bounds like any other index.
        /// </summary>
        public bool IsIndexWithin(int index, bool includeBounds = true, bool includeControl = false)
        {
            if (includeControl && index == this.ControlIndex)
                return true;

            if(includeBounds)
                return BeginIndex <= index && index <= EndIndex;
            else
                return BeginIndex < index && index < EndIndex;
        }
    }
}
