// Stand-in for Bunifu UI: only the controls RALLAZO uses, as plain WinForms controls. No custom painting.
using System.Windows.Forms;

namespace Bunifu.Framework.UI
{
    public class BunifuGradientPanel : Panel
    {
    }

    public class BunifuCustomDataGrid : DataGridView
    {
    }
}
