/*
 * The collision screen: a driver and pedestrians.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dijkstra
{
    // ----------------------------------------------------------------------
    public class CollisionForm : Form
    {
        public Graphics pGraph1 = null;

        // ----------------------------------------------------------------------
        public void GeodeticToScreen(double X, double Y, out int scX, out int scY)
        {
            scX = (int)X;
            scY = (int)Y;
        }
    }

    // ----------------------------------------------------------------------
}
