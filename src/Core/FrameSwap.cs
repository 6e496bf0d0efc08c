/*
 * Holds two buffers and a flag that chooses which one is current and which is next; Swap flips the
 * flag so the two exchange roles. At the start, Now is the second buffer and Next is the first.
 */
namespace Selvedex.Core
{
    public sealed class FrameSwap<TFrame>
    {
        private bool data_flip = false;

        private readonly TFrame data_A;
        private readonly TFrame data_B;

        public FrameSwap(TFrame a, TFrame b)
        {
            this.data_A = a;
            this.data_B = b;
        }

        public TFrame Now => !this.data_flip ? this.data_B : this.data_A;
        public TFrame Next => !this.data_flip ? this.data_A : this.data_B;

        public bool SwapState => this.data_flip;

        public void Swap() => this.data_flip = !this.data_flip;
        /// <summary>
        /// The new Now is the buffer that was Next before the flip.
        /// </summary>
        public void Swap(out TFrame newNow)
        {
            this.data_flip = !this.data_flip;
            newNow = this.Now;
        }
    }
}
