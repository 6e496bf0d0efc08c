/*
 * Base for objects kept in a LemonUI pool: Process draws only while isVisible is set, and
 * subclasses override Draw, Recalculate and Visible to supply their own behaviour.
 */
using LemonUI;
using LemonUI.Tools;

namespace Selvedex.LemonUI
{
    [System.CLSCompliant(true)]
    public abstract class LUIPoolObject : IRecalculable, IProcessable
    {
        protected bool isVisible;
        public virtual bool Visible
        {
            get => isVisible;
            set => isVisible = value;
        }

        public virtual void Process()
        {
            if (isVisible) {
                Draw();
            }
        }

        public virtual void Recalculate()
        {
        }

        public virtual void Draw()
        {
        }
    }//class LUIPoolObject

}
