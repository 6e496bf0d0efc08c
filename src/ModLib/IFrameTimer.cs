/*
 * A frame timer contract where Capture returns a float and Elapsed reads a float.
 */
namespace Selvedex.ModLib
{
    public interface IFrameTimer
    {
        float Capture();
        float Elapsed { get; }
    }
}
