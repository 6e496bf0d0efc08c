namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Signed byte holds 20 to 100; there is no zero member, so default(RegardLevel) matches no
    /// named level.
    /// </summary>
    public enum RegardLevel : sbyte
    {
        Lowest = 20,
        Low = 40, 
        Neutral = 60,
        High = 80,
        Highest = 100,
        // The top of the Highest band, where RegardValue.IsMaximum tells it apart.
        Maximum = Highest
    }
}
