/*
 * The main window: the street network drawn through the camera on a picture, with the menus that
 * reach the jobs of tGraph and tNode. Each menu item that needs a file asks for it and then calls
 * a method that takes the path; a job's exception is shown as a message.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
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
        /// <summary>
        /// Computed once, when the type is first used: a comma decimal separator in the current
        /// culture selects COMMA_DELIMETER, and anything else selects POINT_DELIMETER.
        /// </summary>
        public static int DecimalDelimeterType = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ? CONST.COMMA_DELIMETER : CONST.POINT_DELIMETER;
        /// <summary>
        /// Seconds of game time; GameTick adds 0.04 per tick.
        /// </summary>
        public double prTimeGame = 0;
        /// <summary>
        /// This writer is open only while a game runs; StartGame creates it and StopGame disposes
        /// of it.
        /// </summary>
        public StreamWriter pStreamWriterOutJunction = null;
        public SetUpForm pSetUpForm = new SetUpForm();
        public string strLastResult = "";
        public bool bOnlyBestPath = false;
        /// <summary>
        /// GetRadius reads its text for the exports.
        /// </summary>
        public ToolStripTextBox pRadiusTextBox = new ToolStripTextBox();
        /// <summary>
        /// FindShortestPath fills this list; LoadNodes and MakeMultiPath clear it so that an old
        /// path is not drawn.
        /// </summary>
        public List<tEdge> pPathFound = new List<tEdge>();

        tCamera pCamera = new tCamera();
        /// <summary>
        /// Set only during PictureBox1_Paint; ContouredText draws through it, so ContouredText
        /// works only inside a paint.
        /// </summary>
        Graphics pGraphicsCurrent = null;
        PictureBox pictureBox1 = new PictureBox();
        MenuStrip pMenuStrip = new MenuStrip();
        ToolStripStatusLabel pStatusLabel = new ToolStripStatusLabel();
        ToolStripMenuItem pMenuItemNodeID;
        /// <summary>
        /// Remembers the criterion of the last path search, so DrawMap labels the path nodes with
        /// length or with cost.
        /// </summary>
        int PathCriteria = CONST.LENGTH_CRITERIA;
        Timer pGameTimer = new Timer();
        int GameTickCounter = 0;
        /// <summary>
        /// Saves the map zoom when a game starts, because SetCamera overwrites ScaleView in game
        /// mode; StopGame restores it.
        /// </summary>
        double MapScaleView = 1.0;
        /// <summary>
        /// DrawGame sets this on every game paint; Park requires it to be non-null.
        /// </summary>
        tPoint pPointParkOffered = null;
        bool bShowMultiPath = false;

        const double MapPhi = Math.PI / 4;
        const double CarLength = 4.5;
        const double NoLengthLimitation = 1e10;
        const int FirstRouteNumber = 1, MaxAmountOfLots = 7, AmountOfIteration = 3;
        const double CostTreshFactor = 1.2;
        const double GameSemiSizeGround = 20;
        /// <summary>
        /// With the 40 ms timer, 25 ticks make one second of game time, which is the rhythm of the
        /// parking changes in GameTick.
        /// </summary>
        const int GameTicksASecond = 25;

        // ----------------------------------------------------------------------
        public FormMain()
        {
            ToolStripMenuItem pMenu, pMenuItem;
            StatusStrip pStatusStrip = new StatusStrip();

            Text = "Dijkstra";
            ClientSize = new Size(1000, 700);
            // KeyPreview lets the form see key events before the focused control does.
            KeyPreview = true;
            // The graph gets a reference back to this form; LoadNodes repeats this step because it
            // replaces pGraph.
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
            // Flips the flag, mirrors it in the menu check mark and repaints.
            pMenuItemNodeID = AddItem(pMenu, "Node IDs", (s, e) => { bDrawNodeID = !bDrawNodeID; pMenuItemNodeID.Checked = bDrawNodeID; UpdateView(); });

            pMenu = AddMenu("Path");
            AddItem(pMenu, "Shortest by length", (s, e) => RunJob(() => FindShortestPath(CONST.LENGTH_CRITERIA)));
            AddItem(pMenu, "Shortest by cost", (s, e) => RunJob(() => FindShortestPath(CONST.COST_CRITERIA)));
            AddItem(pMenu, "Multi-path", (s, e) => RunJob(MakeMultiPath));
            AddItem(pMenu, "Two-way streets", (s, e) => RunJob(MakeTwoWayStreets));

            pMenu = AddMenu("Export");
            pMenu.DropDownItems.Add(new ToolStripLabel("Radius, m"));
            pRadiusTextBox.Text = "1500";
            pMenu.DropDownItems.Add(pRadiusTextBox);
            // The item has no click handler; CheckOnClick toggles its check, and CheckedChanged
            // copies that state into bOnlyBestPath.
            pMenuItem = AddItem(pMenu, "Only best paths", null);
            pMenuItem.CheckOnClick = true;
            pMenuItem.CheckedChanged += (s, e) => bOnlyBestPath = ((ToolStripMenuItem)s).Checked;
            AddItem(pMenu, "Spanning trees, all...", (s, e) => RunWithFileToSave("AllSpanningTrees.csv", f => ExportSpanningTrees(f, false)));
            AddItem(pMenu, "Spanning trees, final...", (s, e) => RunWithFileToSave("FinalSpanningTrees.csv", f => ExportSpanningTrees(f, true)));
            AddItem(pMenu, "Lot paths...", (s, e) => RunWithFileToSave("LotPaths.csv", ExportLotPaths));
            AddItem(pMenu, "Lot route details...", (s, e) => RunWithFileToSave("LotRouteDetails.csv", ExportLotRouteDetails));
            AddItem(pMenu, "All lot routes...", (s, e) => RunWithFileToSave("AllLotRoutes.csv", ExportAllLotRoutes));
            // Two dialogs are chained: the input file is chosen first, then the output file;
            // cancelling either one runs nothing.
            AddItem(pMenu, "Link vertices...", (s, e) => RunWithFile("Link vertices", f => RunWithFileToSave("LinkVertices.csv", o => ExportLinkVertices(f, o))));

            pMenu = AddMenu("Parking");
            AddItem(pMenu, "Generate", (s, e) => RunJob(GenerateStreetParkings));
            AddItem(pMenu, "Save...", (s, e) => RunWithFileToSave("StreetParkings.csv", SaveStreetParkings));
            AddItem(pMenu, "Load...", (s, e) => RunWithFile("Street parkings", LoadStreetParkings));

            pMenu = AddMenu("Game");
            // The dialog receives the current edges before it is shown, and the view is refreshed
            // after it closes.
            AddItem(pMenu, "Set up...", (s, e) => { pSetUpForm.SetEdges(pGraph.pEdges); pSetUpForm.ShowDialog(this); UpdateView(); });
            AddItem(pMenu, "Start", (s, e) => RunJob(StartGame));
            AddItem(pMenu, "Stop", (s, e) => StopGame("Game stopped at " + COMMON.MyRound(prTimeGame, 1) + " s"));
            // Each click opens a new, modeless CollisionForm.
            pMenuStrip.Items.Add(new ToolStripMenuItem("Collision", null, (s, e) => new CollisionForm().Show()));

            // The 40 ms interval matches the 0.04 s that GameTick adds to the game time.
            pGameTimer.Interval = 40;
            pGameTimer.Tick += (s, e) => GameTick();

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
                // Any exception from the job becomes a message box, and UpdateView still runs, so
                // the status shows whatever strLastResult the job set before it failed.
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
            // Nothing runs when the dialog is cancelled.
            if (pDialog.ShowDialog(this) == DialogResult.OK)
                RunJob(() => pJob(pDialog.FileName));
        }

        // ----------------------------------------------------------------------
        void RunWithFileToSave(string strDefaultName, Action<string> pJob)
        {
            SaveFileDialog pDialog = new SaveFileDialog();
            pDialog.FileName = strDefaultName;
            if (pDialog.ShowDialog(this) == DialogResult.OK)
                RunJob(() => pJob(pDialog.FileName));
        }

        // ----------------------------------------------------------------------
        public void LoadNodes(string FileName)
        {
            // The whole graph is replaced, so earlier edges, lots, BEG and END are lost; edges and
            // lots must therefore be loaded after the nodes.
            pGraph = new tGraph();
            pGraph.pFormMain = this;
            pPathFound.Clear();

            pGraph.bLoadNodesFromExcel(FileName);
            // The nodes are sorted by NodeID only when the file is not already in that order.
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
        void CheckBegAndEnd(bool bEndNeeded)
        {
            // BEG is always required; END is required only when bEndNeeded is true.
            if (pGraph.pNodeBeg == null || (bEndNeeded && pGraph.pNodeEnd == null))
                throw new Exception(bEndNeeded ? "Pick BEG (left click) and END (right click) first" : "Pick BEG (left click) first");
        }

        // ----------------------------------------------------------------------
        public void FindShortestPath(int WhatIsCriteria)
        {
            CheckBegAndEnd(true);

            PathCriteria = WhatIsCriteria;
            bShowMultiPath = false;
            // A length limit of 1e10 puts no practical bound on the search; the found edges go
            // into pPathFound.
            pGraph.FindPath(pGraph.pNodeBeg, pGraph.pNodeEnd, WhatIsCriteria, NoLengthLimitation, pPathFound);
            if (pPathFound.Count == 0)
            {
                // The status is set before the throw, so the UpdateView in RunJob still shows "No
                // path".
                strLastResult = "No path";
                throw new Exception("No path from BEG to END");
            }

            // Length and cost are read from the values the search accumulated at END.
            strLastResult = "Path: " + pPathFound.Count + " edges, length " + COMMON.MyRound(pGraph.pNodeEnd.AccumLength, 1)
                          + ", cost " + COMMON.MyRound(pGraph.pNodeEnd.AccumCost, 1);
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void MakeMultiPath()
        {
            CheckBegAndEnd(true);

            // The single path is cleared so that only the multi-path set is drawn.
            pPathFound.Clear();
            pGraph.MakeMultiPath();
            pGraph.StoreToReserveCopy();
            bShowMultiPath = true;

            strLastResult = "Multi-path: " + pGraph.pListOfPaths.Count + " paths";
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void MakeTwoWayStreets()
        {
            // Counting edges before and after gives the number added; for example, 120 before and
            // 150 after report "30 reverse edges added".
            int AmountOfEdges = pGraph.AmountOfEdges;

            pGraph.ProvideReverseEdgesGuaranteed();
            pGraph.StoreToReserveCopy();

            strLastResult = (pGraph.AmountOfEdges - AmountOfEdges) + " reverse edges added";
            UpdateView();
        }

        // ----------------------------------------------------------------------
        double GetRadius()
        {
            double Radius;

            // double.TryParse uses the current culture, so the decimal separator of a fractional
            // radius must match it.
            if (!double.TryParse(pRadiusTextBox.Text, out Radius))
                throw new Exception("Radius should be a number of metres: " + pRadiusTextBox.Text);

            return Radius;
        }

        // ----------------------------------------------------------------------
        public void ExportSpanningTrees(string FileName, bool bFinalOnly)
        {
            tGraph pSubGraph = new tGraph();

            CheckBegAndEnd(false);
            // The sub-graph is built around BEG within the radius; END is not needed.
            pSubGraph.SetAsSubGraph(pGraph, pGraph.pNodeBeg, GetRadius());

            using (StreamWriter pWriter = new StreamWriter(FileName))
            {
                if (bFinalOnly)
                    pSubGraph.ExportFinalSpanningTreesInCSV(pWriter, pGraph.pNodeBeg, NoLengthLimitation, bOnlyBestPath);
                else
                    pSubGraph.ExportAllSpanningTreesInCSV(pWriter, pGraph.pNodeBeg, NoLengthLimitation);
            }

            // No repaint here; RunJob calls UpdateView afterward.
            strLastResult = "Spanning trees of " + pSubGraph.AmountOfNodes + " nodes written";
        }

        // ----------------------------------------------------------------------
        void ExportFromBeg(string FileName, string strHeader, Action<StreamWriter, double> pExport)
        {
            double Radius;

            CheckBegAndEnd(false);
            // The radius is parsed before the output file is opened, so a bad radius throws
            // without creating or overwriting the file.
            Radius = GetRadius();

            using (StreamWriter pWriter = new StreamWriter(FileName))
            {
                // The header row is written first, and the delegate then writes the data rows with
                // the parsed radius.
                pWriter.WriteLine(strHeader);
                pExport(pWriter, Radius);
            }

            strLastResult = "Written: " + Path.GetFileName(FileName);
        }

        // ----------------------------------------------------------------------
        public void ExportLotPaths(string FileName)
        {
            ExportFromBeg(FileName, "ORIGIN,ORIGIN_LOT,RouteType,Route_ID,LOT_NODE,NN,Number,Node_ID,LINK,Angle,AccumLength,AccumCost,AccumPP,AccumPPFree",
                (w, Radius) => pGraph.pNodeBeg.ExportLOT_PathsCSV(w, FirstRouteNumber, Radius, MaxAmountOfLots, AmountOfIteration, CostTreshFactor, bOnlyBestPath));
        }

        // ----------------------------------------------------------------------
        public void ExportLotRouteDetails(string FileName)
        {
            ExportFromBeg(FileName, "RouteID,Node0,Node1,NNodes,Number,Node_ID,LINK,Angle,Turn,StreetE,StreetH,AccumLength,AccumCost,AccumPP,AccumPPFree",
                (w, Radius) => pGraph.pNodeBeg.ExportToLotRouteDetailsTable(w, FirstRouteNumber, Radius, NoLengthLimitation, MaxAmountOfLots, AmountOfIteration, CostTreshFactor));
        }

        // ----------------------------------------------------------------------
        public void ExportAllLotRoutes(string FileName)
        {
            ExportFromBeg(FileName, "RouteID,Node0,Node1,RouteType,NNodes,AccumLength,AccumCost,AccumPP,AccumPPFree,LotName,Description,Price,MinLat,MaxLat,MinLon,MaxLon",
                (w, Radius) => pGraph.pNodeBeg.ExportToAllLotRoutesTable(w, FirstRouteNumber, Radius, NoLengthLimitation, MaxAmountOfLots, AmountOfIteration, CostTreshFactor));
        }

        // ----------------------------------------------------------------------
        public void ExportLinkVertices(string InputFileName, string FileName)
        {
            // The input is loaded into the graph before the output file is opened.
            pGraph.LoadEdgesSeptemberFromCSV(InputFileName);

            using (StreamWriter pWriter = new StreamWriter(FileName))
                pGraph.ExportEdgesSeptemberInCSV(pWriter);

            strLastResult = "Written: " + Path.GetFileName(FileName);
        }

        // ----------------------------------------------------------------------
        public void GenerateStreetParkings()
        {
            // The starting occupancy values for main roads and for other roads come from the setup
            // page.
            pGraph.MakeStreetParkingsForAllGraph(pSetUpForm.pParamPage.PinitialMainRoad, pSetUpForm.pParamPage.PinitialOtherRoad);

            strLastResult = "Street parking places generated";
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void SaveStreetParkings(string FileName)
        {
            using (StreamWriter pWriter = new StreamWriter(FileName))
                pGraph.SaveStreetParkingsForAllGraph(pWriter);

            strLastResult = "Written: " + Path.GetFileName(FileName);
        }

        // ----------------------------------------------------------------------
        public void LoadStreetParkings(string FileName)
        {
            pGraph.LoadStreetParkingsForAllGraph(FileName);

            strLastResult = "Street parking places loaded";
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void StartGame()
        {
            tParamPage pParamPage = pSetUpForm.pParamPage;

            // A second start while a game runs is ignored.
            if (bGameMode)
                return;

            pSetUpForm.SetEdges(pGraph.pEdges);
            // The dialog's initial edge is refreshed from the current edges; without edges there
            // is no starting edge.
            if (pSetUpForm.pInitialGameEdge == null)
                throw new Exception("Load the edges first");

            pCar = new tCar(this);
            // Each car parameter is looked up in a SetUpForm table by the index chosen on the
            // setup page.
            pCar.Feng = SetUpForm.DraftForceValues[pParamPage.DraftForceIndex];
            pCar.BreakAcceleration = SetUpForm.DecelerationValues[pParamPage.DecelerationIndex];
            pCar.SetVelocityMax(SetUpForm.MaxCarSpeedValues[pParamPage.MaxCarSpeedIndex]);

            // Parking places are generated only when none exist, so places loaded from a file are
            // kept.
            if (pGraph.GetTotalAmountOfStreetParking() == 0)
                pGraph.MakeStreetParkingsForAllGraph(pParamPage.PinitialMainRoad, pParamPage.PinitialOtherRoad);

            pCar.SetNewEdgeCurrent(pSetUpForm.pInitialGameEdge);

            // Junctions.csv is created in the working directory and replaced at every game start.
            pStreamWriterOutJunction = new StreamWriter("Junctions.csv");
            pStreamWriterOutJunction.WriteLine("Time,NodeID,Edge,Chosen");

            prTimeGame = 0;
            GameTickCounter = 0;
            pPointParkOffered = null;
            // The map zoom is saved here for StopGame to restore.
            MapScaleView = ScaleView;
            bGameMode = true;
            pCar.SetScreenOriginByCurrentPositionAndOrientation(pScreenOrigin);
            pGameTimer.Start();
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void GameTick()
        {
            tParamPage pParamPage = pSetUpForm.pParamPage;

            // Ignores a tick that arrives after the game has stopped.
            if (!bGameMode)
                return;

            prTimeGame += 0.04;
            // bMakeStep returning false ends the game.
            if (!pCar.bMakeStep())
            {
                StopGame("The street ends: game over at " + COMMON.MyRound(prTimeGame, 1) + " s");
                return;
            }

            // Runs on ticks 25, 50, 75 and so on, once a second; each count is a fraction of the
            // occupied places, truncated: 0.1 × 37 = 3.7 gives 3.
            if (++GameTickCounter % GameTicksASecond == 0)
                pGraph.ChangeStreetParking((int)(SetUpForm.PvacateValues[pParamPage.PvacateMainRoadIndex] * pGraph.GetAmountOfOccupiedPlaces(true)),
                                           (int)(SetUpForm.PvacateValues[pParamPage.PvacateOtherRoadIndex] * pGraph.GetAmountOfOccupiedPlaces(false)));

            pCar.SetScreenOriginByCurrentPositionAndOrientation(pScreenOrigin);
            UpdateView();
        }

        // ----------------------------------------------------------------------
        public void Park()
        {
            tEdge pEdge = pCar.GetEdgeCurrent();

            // Parking needs a running game, a place offered by the last paint and a speed no
            // higher than the ready-to-park value.
            if (!bGameMode || pPointParkOffered == null || pCar.GetSpeed() > SetUpForm.VelocityOfReadyToParkValues[pSetUpForm.pParamPage.VelocityOfReadyToParkIndex])
                return;

            // The chosen place is marked red before the game stops, so the final map shows it.
            pPointParkOffered.SetParameter(CONST.PARAM_RED);
            StopGame("Parked on " + pEdge.StreetE + " (link " + pEdge.ObjectID + ", " + COMMON.MyRound(pEdge.GetAlongDistanceToNodeBeg(pPointParkOffered.N, pPointParkOffered.E), 1)
                   + " m from node " + pEdge.pNodeBeg.NodeID + ") at " + COMMON.MyRound(prTimeGame, 1) + " s");
        }

        // ----------------------------------------------------------------------
        public void StopGame(string strMessage)
        {
            // Only a running game is stopped, so the Stop menu does nothing on the map.
            if (!bGameMode)
                return;

            pGameTimer.Stop();
            bGameMode = false;
            // Closes the junction log that StartGame opened.
            pStreamWriterOutJunction.Dispose();
            pStreamWriterOutJunction = null;

            // The screen origin's angles are reset and the saved map zoom is restored, so the map
            // view returns after a game.
            pScreenOrigin.ResetAngles();
            ScaleView = MapScaleView;

            strLastResult = strMessage;
            UpdateView();
            if (Visible)
                MessageBox.Show(this, strMessage);
        }

        // ----------------------------------------------------------------------
        public void UpdateView()
        {
            SetCamera();

            // During a game the status text is written by DrawGame instead.
            if (!bGameMode)
                pStatusLabel.Text = "Nodes: " + pGraph.AmountOfNodes + "   Edges: " + pGraph.AmountOfEdges
                                  + "   Lots: " + pGraph.AmountOfLots + "   Parking places: " + pGraph.GetTotalAmountOfStreetParking()
                                  + "   " + strLastResult;
            pictureBox1.Invalidate();
        }

        // ----------------------------------------------------------------------
        void SetCamera()
        {
            // Clamping keeps H / 2 at least 1, so the game-mode scale never divides by zero when
            // the picture is minimized.
            int W = Math.Max(pictureBox1.Width, 2);
            int H = Math.Max(pictureBox1.Height, 2);
            // The map view uses a fixed Alpha of π/2 and Phi of π/4; a game uses the setup page
            // values, converted from degrees.
            double Alpha = Math.PI / 2, Phi = MapPhi;

            if (bGameMode)
            {
                Alpha = SetUpForm.AlphaValues[pSetUpForm.pParamPage.AlphaIndex] * Math.PI / 180;
                Phi = SetUpForm.PhiValues[pSetUpForm.pParamPage.PhiIndex] * Math.PI / 180;
                // Fits GameSemiSizeGround metres into half the picture height; H = 600 gives 20 /
                // 300 ≈ 0.067.
                ScaleView = GameSemiSizeGround / (H / 2);
            }

            pCamera.SetSimple(W, H);
            pCameraPosition.SetCamera(pCamera, 0);
            pCameraPosition.SetByPlanimetricScreenOrigin(pScreenOrigin, Alpha, ScaleView * H / 2, H / 2, Phi);

            // With ScaleView 0.067, a 4.5 m car becomes 67 pixels; on the map at ScaleView 1 it
            // becomes 4.
            iCarSize = (int)(CarLength / ScaleView);
        }

        // ----------------------------------------------------------------------
        public bool bGetScreenCoordinates(double X, double Y, out int w, out int h)
        {
            double xIm = 0, yIm = 0, Range = 0;

            w = 0;
            h = 0;
            // Returns false, with both outputs left at 0, when the point does not fall in the
            // image.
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

            // Eight copies shifted by one pixel in every direction form the outline; the text is
            // then drawn on top at the exact position.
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
            // The camera is set again so the projection matches the current picture size.
            SetCamera();

            if (bGameMode)
                DrawGame(e.Graphics);
            else
                DrawMap(e.Graphics);

            pGraphicsCurrent = null;
        }

        // ----------------------------------------------------------------------
        void DrawMap(Graphics g)
        {
            g.Clear(Color.Black);
            // With no nodes loaded, only the black background is drawn.
            if (pGraph.AmountOfNodes == 0)
                return;

            pGraph.Draw(g, Color.Orange, Color.White);

            foreach (tEdge pEdge in pPathFound)
            {
                pEdge.Draw(g, Color.LightGreen);
                // The path nodes show the length labels or the cost labels according to the
                // criterion of the last search.
                pEdge.pNodeEnd.Draw(g, Color.LightGreen, PathCriteria == CONST.LENGTH_CRITERIA, PathCriteria == CONST.COST_CRITERIA, bDrawNodeID, false);
            }

            // The colours cycle through COMMON.pColors with the modulo, so more paths than colours
            // reuse them.
            if (bShowMultiPath)
                for (int i = 0; i < pGraph.pListOfPaths.Count; i++)
                    foreach (tEdge pEdge in pGraph.pListOfPaths[i].pListOfEdges)
                        pEdge.Draw(g, COMMON.pColors[i % COMMON.pColors.Length]);

            // Lots are drawn last, so they stay on top of the paths.
            foreach (tNode pNode in pGraph.pNodes)
                if (pNode.bThisNodeIsLot)
                    pNode.Draw(g, Color.LightGreen, false, false, bDrawNodeID, true);
        }

        // ----------------------------------------------------------------------
        void DrawGame(Graphics g)
        {
            tParamPage pParamPage = pSetUpForm.pParamPage;
            tEdge pEdgeCurrent = pCar.GetEdgeCurrent(), pEdgeNext = pCar.GetEdgeNext();
            tPoint pPointNotOffered;
            double Radius = SetUpForm.RadiusOfViewValues[pParamPage.RadiusOfViewIndex];
            double Xcar, Ycar;
            int Free, Occupied, FreeNext = 0, OccupiedNext = 0, w, h;

            g.Clear(Color.FromArgb(pParamPage.R, pParamPage.G, pParamPage.B));
            pGraph.Draw(g, Color.Orange, Color.White);

            // Sets pPointParkOffered on every paint; the last argument lets the current edge offer
            // a place only at or below the ready-to-park speed.
            pEdgeCurrent.DrawGameParking(g, Radius, out pPointParkOffered, out Free, out Occupied, false,
                                         pCar.GetSpeed() <= SetUpForm.VelocityOfReadyToParkValues[pParamPage.VelocityOfReadyToParkIndex]);
            // The next edge's places are counted for the status, but its offered point is
            // discarded.
            if (pEdgeNext != null)
                pEdgeNext.DrawGameParking(g, Radius, out pPointNotOffered, out FreeNext, out OccupiedNext, true, false);

            pEdgeCurrent.DrawAsArrowCurrent(g, Color.Yellow);
            if (pEdgeNext != null)
                pEdgeNext.DrawAsArrowNext(g, Color.Yellow, true);

            pCar.GetXY(out Xcar, out Ycar);
            // The car is drawn only when it projects into the image, as a rectangle half iCarSize
            // wide and iCarSize high, centred on its position.
            if (bGetScreenCoordinates(Xcar, Ycar, out w, out h))
            {
                g.FillRectangle(Brushes.Blue, w - iCarSize / 4, h - iCarSize / 2, iCarSize / 2, iCarSize);
                g.DrawRectangle(Pens.White, w - iCarSize / 4, h - iCarSize / 2, iCarSize / 2, iCarSize);
            }

            // The free and occupied counts add the current edge and the next edge.
            pStatusLabel.Text = "Time: " + COMMON.MyRound(prTimeGame, 1) + " s   Speed: " + COMMON.MyRound(pCar.GetSpeed(), 1)
                              + "   Cruise control: " + (pCar.bCruiseControlOn ? "on" : "off")
                              + "   Free places: " + (Free + FreeNext) + "   Occupied: " + (Occupied + OccupiedNext)
                              + "   " + pEdgeCurrent.StreetE;
        }

        // ----------------------------------------------------------------------
        void PictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            double Dist;
            tNode pNode;

            if (bGameMode)
                return;

            // The camera is refreshed so the nearest-node search uses the current projection.
            SetCamera();
            if ((pNode = pGraph.GetNearestNode(e.X, e.Y, out Dist)) == null)
                return;

            // A left click sets BEG and a right click sets END; other buttons only refresh the
            // status.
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

            // Scrolling up divides the scale by 1.25, which zooms in: 1.0 becomes 0.8; scrolling
            // down multiplies it by 1.25.
            ScaleView *= e.Delta > 0 ? 1 / 1.25 : 1.25;
            UpdateView();
        }

        // ----------------------------------------------------------------------
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The pan step grows with ScaleView, so a key press moves the view by about the same
            // screen distance at any zoom.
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

            switch (keyData)
            {
                case Keys.Left:  pCar.ChangeEdgeToLeft();  break;
                case Keys.Right: pCar.ChangeEdgeToRight(); break;
                case Keys.Up:    pCar.Accelerate();        break;
                case Keys.Down:  pCar.Break();             break;
                // C toggles cruise control.
                case Keys.C:
                    if (pCar.bCruiseControlOn)
                        pCar.DesactivateCruiseControl();
                    else
                        pCar.ActivateCruiseControl();
                    break;
                // P returns at once because a successful Park already repaints through StopGame.
                case Keys.P: Park(); return true;
                default: return base.ProcessCmdKey(ref msg, keyData);
            }
            UpdateView();
            return true;
        }
    }

    // ----------------------------------------------------------------------
}
