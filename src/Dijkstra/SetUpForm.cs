/*
 * The parking game's set-up dialog.
 */
using System.Windows.Forms;

namespace Dijkstra
{
    // ----------------------------------------------------------------------
    public class SetUpForm : Form
    {
        public tParamPage pParamPage = new tParamPage();
        public tEdge pInitialGameEdge = null, pDestinationGameEdge = null;
    }

    // ----------------------------------------------------------------------
}
