/*
 * Counts cycles from zero; Cycle adds one and Reset returns to zero.
 */
namespace Selvedex.Bebop
{
    public sealed class CycleCounter
    {
        private int _count = 0;

        public int Count => _count;

        public void Cycle()
        {
            _count++;
        }

        public void Reset()
        {
            _count = 0;
        }
    }
}
