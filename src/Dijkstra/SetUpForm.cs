/*
 * The parking game's set-up dialog. It edits a copy of pParamPage and keeps it only on OK; the
 * index fields of tParamPage pick values from the short lists below.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dijkstra
{
    // ----------------------------------------------------------------------
    public class SetUpForm : Form
    {
        /// <summary>
        /// Each tParamPage index field picks an entry from one of these arrays. AddCombo adds the
        /// items in array order, so a box's SelectedIndex is also the array index. For example,
        /// AlphaIndex 2 means 20 degrees.
        /// </summary>
        public static double[] AlphaValues              = { 10, 15, 20, 25, 30, 40, 50, 60, 70, 90 };    // degrees
        public static double[] PhiValues                = { 30, 40, 50, 60, 70, 80, 90 };                // degrees
        public static double[] RadiusOfViewValues       = { 20, 30, 40, 50, 60, 80, 100 };               // metres
        public static double[] MaxCarSpeedValues        = { 5, 6, 7, 8, 9, 10, 12, 15, 20 };
        public static double[] VelocityOfReadyToParkValues = { 0.5, 1, 1.5, 2, 2.5, 3, 4, 5 };
        public static double[] DecelerationValues       = { 5, 10, 15, 20, 30 };
        /// <summary>
        /// DraftForceIndex 2 picks 4000 here, and DecelerationIndex 2 picks 15 from
        /// DecelerationValues.
        /// </summary>
        public static double[] DraftForceValues         = { 2000, 3000, 4000, 5000, 6000 };
        /// <summary>
        /// Both vacate-probability boxes list this one array, so PvacateMainRoadIndex and
        /// PvacateOtherRoadIndex index the same values.
        /// </summary>
        public static double[] PvacateValues            = { 0, 0.01, 0.02, 0.05, 0.1, 0.2 };             // a game second

        /// <summary>
        /// Keep replaces this field with a new tParamPage instead of editing it, and only after
        /// validation succeeds. Cancel leaves it as it was.
        /// </summary>
        public tParamPage pParamPage = new tParamPage();
        /// <summary>
        /// SetEdges derives both edges from the page's index fields. Each is null while its index
        /// is at or past the end of the edge list.
        /// </summary>
        public tEdge pInitialGameEdge = null, pDestinationGameEdge = null;

        /// <summary>
        /// This list is empty until SetEdges is called, so both street boxes are empty and both
        /// game edges stay null.
        /// </summary>
        List<tEdge> pEdges = new List<tEdge>();
        TableLayoutPanel pTable = new TableLayoutPanel();
        ComboBox pInitialBox, pDestinationBox, pAlphaBox, pPhiBox, pRadiusOfViewBox, pMaxCarSpeedBox, pVelocityOfReadyToParkBox,
                 pDecelerationBox, pDraftForceBox, pPvacateMainRoadBox, pPvacateOtherRoadBox;
        TextBox pPinitialMainRoadBox = new TextBox(), pPinitialOtherRoadBox = new TextBox();
        /// <summary>
        /// NumericUpDown starts at Minimum 0, and the loop below raises Maximum to 255, so each
        /// colour channel is limited to 0..255.
        /// </summary>
        NumericUpDown pRBox = new NumericUpDown(), pGBox = new NumericUpDown(), pBBox = new NumericUpDown();

        // ----------------------------------------------------------------------
        public SetUpForm()
        {
            FlowLayoutPanel pColour = new FlowLayoutPanel();
            FlowLayoutPanel pButtons = new FlowLayoutPanel();
            Button pOK = new Button(), pCancel = new Button();

            Text = "Game set-up";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // With two columns, the labels and controls that AddRow adds alternately fill one row
            // per call. The order of the calls below is the order of the rows.
            pTable.ColumnCount = 2;
            pTable.AutoSize = true;
            pTable.Dock = DockStyle.Fill;
            pTable.Padding = new Padding(8);

            // A null value list leaves the two street boxes empty. OnVisibleChanged fills them
            // from pEdges each time the dialog is shown.
            pInitialBox                 = AddCombo("Initial street", null);
            pDestinationBox             = AddCombo("Destination street", null);
            pAlphaBox                   = AddCombo("View angle to the ground, deg", AlphaValues);
            pPhiBox                     = AddCombo("Field of view, deg", PhiValues);
            pRadiusOfViewBox            = AddCombo("Radius of view, m", RadiusOfViewValues);
            pMaxCarSpeedBox             = AddCombo("Maximal car speed", MaxCarSpeedValues);
            pVelocityOfReadyToParkBox   = AddCombo("Ready-to-park speed", VelocityOfReadyToParkValues);
            pDecelerationBox            = AddCombo("Deceleration", DecelerationValues);
            pDraftForceBox              = AddCombo("Draft force", DraftForceValues);
            pPvacateMainRoadBox         = AddCombo("Vacate probability, main roads", PvacateValues);
            pPvacateOtherRoadBox        = AddCombo("Vacate probability, other roads", PvacateValues);
            AddRow("Initial occupancy, main roads (0..1)", pPinitialMainRoadBox);
            AddRow("Initial occupancy, other roads (0..1)", pPinitialOtherRoadBox);

            foreach (NumericUpDown pBox in new[] { pRBox, pGBox, pBBox })
            {
                pBox.Maximum = 255;
                pBox.Width = 55;
                pColour.Controls.Add(pBox);
            }
            pColour.AutoSize = true;
            AddRow("Background R, G, B", pColour);

            pOK.Text = "OK";
            // OK gets no DialogResult of its own. Keep sets DialogResult only after both occupancy
            // texts pass, so an invalid entry keeps the dialog open.
            pOK.Click += (s, e) => Keep();
            pCancel.Text = "Cancel";
            // Cancel closes the dialog through its DialogResult, and Keep never runs, so
            // pParamPage is unchanged.
            pCancel.DialogResult = DialogResult.Cancel;
            pButtons.Controls.Add(pOK);
            pButtons.Controls.Add(pCancel);
            pButtons.AutoSize = true;
            AddRow("", pButtons);
            // Enter triggers OK, and so Keep, while Escape triggers Cancel.
            AcceptButton = pOK;
            CancelButton = pCancel;

            Controls.Add(pTable);
        }

        // ----------------------------------------------------------------------
        void AddRow(string strLabel, Control pControl)
        {
            // The label goes into the first column and the control into the second. An empty label
            // still takes its cell, so the buttons line up under the controls.
            pTable.Controls.Add(new Label() { Text = strLabel, AutoSize = true, Anchor = AnchorStyles.Left });
            pTable.Controls.Add(pControl);
        }

        // ----------------------------------------------------------------------
        ComboBox AddCombo(string strLabel, double[] pValues)
        {
            ComboBox pBox = new ComboBox();
            // DropDownList forbids typed text, so SelectedIndex is either -1 or an index into the
            // items.
            pBox.DropDownStyle = ComboBoxStyle.DropDownList;
            pBox.Width = 220;
            if (pValues != null)
                foreach (double Value in pValues)
                    pBox.Items.Add(Value);

            AddRow(strLabel, pBox);
            return pBox;
        }

        // ----------------------------------------------------------------------
        public void SetEdges(List<tEdge> _pEdges)
        {
            pEdges = _pEdges;
            // An index at or past pEdges.Count gives null rather than throwing. For example,
            // InitialIndex 5 with three edges leaves pInitialGameEdge null.
            pInitialGameEdge = pParamPage.InitialIndex < pEdges.Count ? pEdges[pParamPage.InitialIndex] : null;
            pDestinationGameEdge = pParamPage.DestinationIndex < pEdges.Count ? pEdges[pParamPage.DestinationIndex] : null;
        }

        // ----------------------------------------------------------------------
        protected override void OnVisibleChanged(EventArgs e)
        {
            // The snapshot is taken on every visibility change, hiding included, before the early
            // return below.
            tParamPage pCopy = new tParamPage(pParamPage);

            base.OnVisibleChanged(e);
            // Only showing refills the controls. Edits dropped with Cancel are therefore replaced
            // by pParamPage's values the next time the dialog opens.
            if (!Visible)
                return;

            foreach (ComboBox pBox in new[] { pInitialBox, pDestinationBox })
            {
                pBox.Items.Clear();
                foreach (tEdge pEdge in pEdges)
                    pBox.Items.Add(pEdge.ObjectID + ": " + pEdge.StreetE + " (" + pEdge.GetSimbolicName() + ")");
            }
            // After Items.Clear the selection is -1. An out-of-range index leaves the box
            // unselected rather than throwing.
            if (pCopy.InitialIndex < pEdges.Count) pInitialBox.SelectedIndex = pCopy.InitialIndex;
            if (pCopy.DestinationIndex < pEdges.Count) pDestinationBox.SelectedIndex = pCopy.DestinationIndex;

            // Each index must lie within its value array, because setting SelectedIndex outside
            // -1..Count-1 throws ArgumentOutOfRangeException.
            pAlphaBox.SelectedIndex                 = pCopy.AlphaIndex;
            pPhiBox.SelectedIndex                   = pCopy.PhiIndex;
            pRadiusOfViewBox.SelectedIndex          = pCopy.RadiusOfViewIndex;
            pMaxCarSpeedBox.SelectedIndex           = pCopy.MaxCarSpeedIndex;
            pVelocityOfReadyToParkBox.SelectedIndex = pCopy.VelocityOfReadyToParkIndex;
            pDecelerationBox.SelectedIndex          = pCopy.DecelerationIndex;
            pDraftForceBox.SelectedIndex            = pCopy.DraftForceIndex;
            pPvacateMainRoadBox.SelectedIndex       = pCopy.PvacateMainRoadIndex;
            pPvacateOtherRoadBox.SelectedIndex      = pCopy.PvacateOtherRoadIndex;
            // ToString and the later double.TryParse both use the current culture, so the shown
            // text parses back to the same value. Under a comma culture, 0.5 is shown as "0,5".
            pPinitialMainRoadBox.Text               = pCopy.PinitialMainRoad.ToString();
            pPinitialOtherRoadBox.Text              = pCopy.PinitialOtherRoad.ToString();
            // NumericUpDown.Value throws ArgumentOutOfRangeException for a channel outside 0..255.
            pRBox.Value = pCopy.R;
            pGBox.Value = pCopy.G;
            pBBox.Value = pCopy.B;
        }

        // ----------------------------------------------------------------------
        bool bGetProbability(TextBox pBox, out double Probability)
        {
            // Both ends are accepted. "0.5" and "1" pass, while "1.2", "-0.1" and "abc" fail.
            if (double.TryParse(pBox.Text, out Probability) && Probability >= 0 && Probability <= 1)
                return true;

            // The message names the rejected text, and focus moves to that box so it can be
            // corrected.
            MessageBox.Show("Initial occupancy should be a probability from 0 to 1: " + pBox.Text);
            pBox.Focus();
            return false;
        }

        // ----------------------------------------------------------------------
        void Keep()
        {
            // Edits go into a fresh copy, so a failed validation leaves pParamPage untouched even
            // though the out arguments have already been written.
            tParamPage pCopy = new tParamPage(pParamPage);

            // With ||, a failed main-road check skips the other-road check, so only one message is
            // shown.
            if (!bGetProbability(pPinitialMainRoadBox, out pCopy.PinitialMainRoad) || !bGetProbability(pPinitialOtherRoadBox, out pCopy.PinitialOtherRoad))
                return;

            // The -1 from an empty street box keeps the previous index instead of storing it.
            if (pInitialBox.SelectedIndex >= 0) pCopy.InitialIndex = pInitialBox.SelectedIndex;
            if (pDestinationBox.SelectedIndex >= 0) pCopy.DestinationIndex = pDestinationBox.SelectedIndex;
            // These indices are stored without the -1 check used for the street boxes.
            pCopy.AlphaIndex                    = pAlphaBox.SelectedIndex;
            pCopy.PhiIndex                      = pPhiBox.SelectedIndex;
            pCopy.RadiusOfViewIndex             = pRadiusOfViewBox.SelectedIndex;
            pCopy.MaxCarSpeedIndex              = pMaxCarSpeedBox.SelectedIndex;
            pCopy.VelocityOfReadyToParkIndex    = pVelocityOfReadyToParkBox.SelectedIndex;
            pCopy.DecelerationIndex             = pDecelerationBox.SelectedIndex;
            pCopy.DraftForceIndex               = pDraftForceBox.SelectedIndex;
            pCopy.PvacateMainRoadIndex          = pPvacateMainRoadBox.SelectedIndex;
            pCopy.PvacateOtherRoadIndex         = pPvacateOtherRoadBox.SelectedIndex;
            // The casts drop no digits here, because the boxes keep the default of zero decimal
            // places.
            pCopy.R = (int)pRBox.Value;
            pCopy.G = (int)pGBox.Value;
            pCopy.B = (int)pBBox.Value;

            // SetEdges then recomputes both game edges from the new indices, using the edge list
            // it already has.
            pParamPage = pCopy;
            SetEdges(pEdges);
            // On a dialog shown with ShowDialog, setting DialogResult closes it and returns OK.
            DialogResult = DialogResult.OK;
        }
    }

    // ----------------------------------------------------------------------
}
