/*
 * Named byte priorities that span the full range from 0 to 255.
 */
namespace Selvedex.Bebop
{
    public enum WorkerPriorityPreset : byte
    {
        Minimal = 0,
        Low = 50,
        Medium = 150,
        High = 200,
        Maximum = 255
    }
}
