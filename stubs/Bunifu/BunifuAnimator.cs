// Stand-in for Bunifu Animator: only the members RALLAZO calls. No animation.
using System.ComponentModel;
using System.Windows.Forms;

namespace BunifuAnimatorNS
{
    public class BunifuTransition : Component
    {
        // Shows the control at once; the animation of the real library is not rebuilt,
        // so parallel makes no difference.
        public void ShowSync(Control control, bool parallel)
        {
            control.Visible = true;
        }
    }
}
