/*
 * Toggles a Bunifu gradient menu panel between two widths, resizing an optional container to match
 * and replaying a transition to show it again.
 */
using System.Linq;
using Bunifu.Framework.UI;
using BunifuAnimatorNS;
using System.Windows.Forms;

namespace RALLAZO
{
    public class Bunifu
    {
        public class Win
        {
            public static void MenuResizer(BunifuGradientPanel gp, BunifuTransition t, int from, int to, Control container)
            {
                // Only an exact match with to collapses the panel to from; any other width,
                // including an in-between value, expands it to to.
                if (gp.Width == to)
                {
                    if(container!= null) container.Width = from;
                    gp.Visible = false;
                    gp.Width = from;
                    t.ShowSync(gp, false);
                }
                else
                {
                    if(container!= null) container.Width = to;
                    gp.Visible = false;
                    gp.Width = to;
                    t.ShowSync(gp, false);
                }
            }
        }
    }
}
