/*
 * The main window: the street network drawn through the camera on a picture, with the menus that
 * reach the jobs of tGraph and tNode. Each menu item that needs a file asks for it and then calls
 * a method that takes the path; a job's exception is shown as a message.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Dijkstra
{
    // ----------------------------------------------------------------------
    public class FormMain : Form
    {
        public tGraph pGraph = new tGraph();
        public tCar pCar = null;
        public tCameraPosition pCameraPosition = new tCameraPosition();
        public tTripleAnglePoint pScreenOrigin = new tTripleAnglePoint();
        public double ScaleView = 1.0;
        public bool bGameMode = false;
        public bool bDrawNodeID = false;
        public int iCarSize = 10;
        public static int DecimalDelimeterType = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ? CONST.COMMA_DELIMETER : CONST.POINT_DELIMETER;
        public double prTimeGame = 0;
        public StreamWriter pStreamWriterOutJunction = null;
        public SetUpForm pSetUpForm = new SetUpForm();
        public string strLastResult = "";

        tCamera pCamera = new tCamera();
        Graphics pGraphicsCurrent = null;
        PictureBox pictureBox1 = new PictureBox();
        MenuStrip pMenuStrip = new MenuStrip();
        ToolStripStatusLabel pStatusLabel = new ToolStripStatusLabel();
        ToolStripMenuItem pMenuItemNodeID;

        const double MapPhi = Math.PI / 4;
        const double CarLength = 4.5;

        // ----------------------------------------------------------------------
        public FormMain()
        {
            ToolStripMenuItem pMenu;
            StatusStrip pStatusStrip = new StatusStrip();

            Text = "Dijkstra";
            ClientSize = new Size(1000, 700);
            KeyPreview = true;
            pGraph.pFormMain = this;

            pictureBox1.Dock = DockStyle.Fill;
            pictureBox1.BackColor = Color.Black;
            pictureBox1.Paint += PictureBox1_Paint;
            pictureBox1.MouseDown += PictureBox1_MouseDown;
            pictureBox1.Resize += (s, e) => pictureBox1.Invalidate();
            MouseWheel += FormMain_MouseWheel;
            pictureBox1.MouseWheel += FormMain_MouseWheel;

            pMenu = AddMenu("File");
            AddItem(pMenu, "Load nodes...", (s, e) => RunWithFile("Nodes", LoadNodes));
            AddItem(pMenu, "Load edges...", (s, e) => RunWithFile("Edges", LoadEdges));
            AddItem(pMenu, "Load lots...", (s, e) => RunWithFile("Lots", LoadLots));
            AddItem(pMenu, "Exit", (s, e) => Close());

            pMenu = AddMenu("View");
            pMenuItemNodeID = AddItem(pMenu, "Node IDs", (s, e) => { bDrawNodeID = !bDrawNodeID; pMenuItemNodeID.Checked = bDrawNodeID; UpdateView(); });

            pStatusStrip.Items.Add(pStatusLabel);
            Controls.Add(pictureBox1);
            Controls.Add(pMenuStrip);
            Controls.Add(pStatusStrip);
            MainMenuStrip = pMenuStrip;

            UpdateView();
        }

        // ----------------------------------------------------------------------
        ToolStripMenuItem AddMenu(string strText)
        {
            ToolStripMenuItem pMenu = new ToolStripMenuItem(strText);
            pMenuStrip.Items.Add(pMenu);
            return pMenu;
        }

        // ----------------------------------------------------------------------
        ToolStripMenuItem AddItem(ToolStripMenuItem pMenu, string strText, EventHandler pHandler)
        {
            ToolStripMenuItem pItem = new ToolStripMenuItem(strText, null, pHandler);
            pMenu.DropDownItems.Add(pItem);
            return pItem;
        }

        // ----------------------------------------------------------------------
        void RunJob(Action pJob)
        {
            try
            {
                pJob();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            UpdateView();
        }

        // ----------------------------------------------------------------------
        void RunWithFile(string strTitle, Action<string> pJob)
        {
            OpenFileDialog pDialog = new OpenFileDialog();
            pDialog.Title = strTitle;
            if (pDialog.ShowDialog(this) == DialogResult.OK)
                RunJob(() => pJob(pDialog.FileName));
        }

        // ----------------------------------------------------------------------
        public void LoadNodes(string FileName)
        {
            pGraph = new tGraph();
            pGraph.pFormMain = this;

            pGraph.bLoadNodesFromExcel(FileName);
            if (!pGraph.bWhetherNodesAreArrangedInFile(FileName))
                pGraph.Arrange_pNodesByNodeID();

            strLastResult = "Nodes loaded";
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void LoadEdges(string FileName)
        {
            using (StreamReader pReader = new StreamReader(FileName))
                pGraph.LoadEdgesFromExcel(pReader);

            strLastResult = "Edges loaded";
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void LoadLots(string FileName)
        {
            pGraph.bLoadLotsFromExcel(FileName);

            strLastResult = "Lots loaded";
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void UpdateView()
        {
            SetCamera();

            pStatusLabel.Text = "Nodes: " + pGraph.AmountOfNodes + "   Edges: " + pGraph.AmountOfEdges
                              + "   Lots: " + pGraph.AmountOfLots + "   Parking places: " + pGraph.GetTotalAmountOfStreetParking()
                              + "   " + strLastResult;
            pictureBox1.Invalidate();
        }

        // ----------------------------------------------------------------------
        void SetCamera()
        {
            int W = Math.Max(pictureBox1.Width, 2);
            int H = Math.Max(pictureBox1.Height, 2);
            double Alpha = Math.PI / 2, Phi = MapPhi;

            pCamera.SetSimple(W, H);
            pCameraPosition.SetCamera(pCamera, 0);
            pCameraPosition.SetByPlanimetricScreenOrigin(pScreenOrigin, Alpha, ScaleView * H / 2, H / 2, Phi);

            iCarSize = (int)(CarLength / ScaleView);
        }

        // ----------------------------------------------------------------------
        public bool bGetScreenCoordinates(double X, double Y, out int w, out int h)
        {
            double xIm = 0, yIm = 0, Range = 0;

            w = 0;
            h = 0;
            if (!pCameraPosition.bPointPositionInImage(new tPoint(X, Y, 0), ref xIm, ref yIm, ref Range))
                return false;

            w = (int)xIm;
            h = (int)yIm;
            return true;
        }

        // ----------------------------------------------------------------------
        public tEdge GetCurrentEdge()
        {
            if (bGameMode && pCar != null)
                return pCar.GetEdgeCurrent();

            return null;
        }

        // ----------------------------------------------------------------------
        public PictureBox GetPictureBox1()
        {
            return pictureBox1;
        }

        // ----------------------------------------------------------------------
        public void ContouredText(string strText, Color clText, Color clContour, int x, int y, Font pFont)
        {
            Brush pBrushContour = new SolidBrush(clContour);

            for (int dx = -1; dx <= 1; dx++)
                for (int dy = -1; dy <= 1; dy++)
                    if (dx != 0 || dy != 0)
                        pGraphicsCurrent.DrawString(strText, pFont, pBrushContour, x + dx, y + dy);

            pGraphicsCurrent.DrawString(strText, pFont, new SolidBrush(clText), x, y);
        }

        // ----------------------------------------------------------------------
        void PictureBox1_Paint(object sender, PaintEventArgs e)
        {
            pGraphicsCurrent = e.Graphics;
            SetCamera();

            DrawMap(e.Graphics);

            pGraphicsCurrent = null;
        }

        // ----------------------------------------------------------------------
        void DrawMap(Graphics g)
        {
            g.Clear(Color.Black);
            if (pGraph.AmountOfNodes == 0)
                return;

            pGraph.Draw(g, Color.Orange, Color.White);

            foreach (tNode pNode in pGraph.pNodes)
                if (pNode.bThisNodeIsLot)
                    pNode.Draw(g, Color.LightGreen, false, false, bDrawNodeID, true);
        }

        // ----------------------------------------------------------------------
        void PictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            double Dist;
            tNode pNode;

            if (bGameMode)
                return;

            SetCamera();
            if ((pNode = pGraph.GetNearestNode(e.X, e.Y, out Dist)) == null)
                return;

            if (e.Button == MouseButtons.Left)
                pGraph.pNodeBeg = pNode;
            else if (e.Button == MouseButtons.Right)
                pGraph.pNodeEnd = pNode;

            strLastResult = "BEG: " + (pGraph.pNodeBeg == null ? "-" : pGraph.pNodeBeg.NodeID)
                          + "   END: " + (pGraph.pNodeEnd == null ? "-" : pGraph.pNodeEnd.NodeID);
            UpdateView();
        }

        // ----------------------------------------------------------------------
        void FormMain_MouseWheel(object sender, MouseEventArgs e)
        {
            if (bGameMode)
                return;

            ScaleView *= e.Delta > 0 ? 1 / 1.25 : 1.25;
            UpdateView();
        }

        // ----------------------------------------------------------------------
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            double Step = 50 * ScaleView;

            if (!bGameMode)
            {
                switch (keyData)
                {
                    case Keys.Left:  pScreenOrigin.MoveOrigin(-Step, 0, 0); break;
                    case Keys.Right: pScreenOrigin.MoveOrigin(Step, 0, 0);  break;
                    case Keys.Up:    pScreenOrigin.MoveOrigin(0, Step, 0);  break;
                    case Keys.Down:  pScreenOrigin.MoveOrigin(0, -Step, 0); break;
                    default: return base.ProcessCmdKey(ref msg, keyData);
                }
                UpdateView();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    // ----------------------------------------------------------------------
}
