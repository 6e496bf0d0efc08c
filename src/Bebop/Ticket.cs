/*
 * Flag pair where Punch sets IsPunched and clears IsClean, while Unpunch clears only IsPunched.
 * IsClean therefore stays false until Reset, even after unpunching.
 */
namespace Selvedex.Bebop
{
    public sealed class Ticket
    {
        private bool _isPunched = false;
        private bool _isClean = true;

        public bool IsClean => _isClean;

        public bool IsPunched => _isPunched;

        public void Punch()
        {
            _isPunched = true;
            _isClean = false;
        }

        public void Unpunch()
        {
            _isPunched = false;
        }

        public void Reset()
        {
            _isPunched = false;
            _isClean = true;
        }
    }
}
