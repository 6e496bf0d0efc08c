/*
 * Keeps a regard score clamped to 1..100 and maps it to one of five RegardLevel bands of twenty
 * points each. Levels can be set directly, raised or lowered only in one direction, or shifted by
 * a signed nudge.
 */
using System;

namespace Selvedex.MechanicOnCall
{
    public sealed class RegardValue
    {
        /// <summary>
        /// The default of 50 falls in the Neutral band (41–60).
        /// </summary>
        internal sbyte Value=50;
        internal const sbyte Maximum=100, Minimum=1;

        internal bool IsMinimum=>Value==Minimum;
        internal bool IsMaximum=>Value==Maximum;
        /// <summary>
        /// Clamps to 1..100; it takes an int, so a sum above 127 is clamped rather than wrapped.
        /// </summary>
        internal sbyte getBoundedValue(int value) => (sbyte)Math.Min(Math.Max(value,Minimum),Maximum);
        internal RegardLevel Level 
        {
            get 
            {
                // Bands: 1–20 Lowest, 21–40 Low, 41–60 Neutral, 61–80 High, 81–100 Highest.
                if(Value<=20) return RegardLevel.Lowest;
                else if(Value<=40) return RegardLevel.Low;
                else if(Value<=60) return RegardLevel.Neutral;
                else if(Value<=80) return RegardLevel.High;
                else return RegardLevel.Highest;
            }
            set 
            {
                RegardLevel level=value;
                // Computes the difference between the current level's underlying number and Value,
                // then applies that same difference to the target level's number and clamps the
                // result.
                sbyte regardLevelValue=(sbyte)((sbyte)Level-Value);
                sbyte wantedValue=(sbyte)((sbyte)level-regardLevelValue);
                Value=getBoundedValue(wantedValue);
            }
        }

        internal RegardLevel DowngradeTo(RegardLevel level) 
        {
            RegardLevel current=Level;

            // Lowers only; if the level is already at or below the target, it stays and the
            // current level is returned. This relies on the enum's ordering.
            if(current<=level) return current;

            Level=level;
            return level;
        }

        internal RegardLevel UpgradeTo(RegardLevel level) 
        {
            RegardLevel current=Level;

            // Raises only, the mirror of DowngradeTo.
            if(current>=level) return current;

            Level=level;
            return level;
        }

        internal RegardLevel Nudge(sbyte amount) 
        {
            if(amount==0) 
            {
                return Level;
            }
            // Example: value 15 nudged by -30 gives -15, which is clamped to 1 (Lowest).
            Value=getBoundedValue(Value+amount);
            return Level;
        }
    }
}
