/*
 * Represents one vertex of a directed graph and holds the per-search state of its shortest-path
 * wave. Process or ProcessSeptember relax outgoing edges into neighbours, writing accumulated
 * length, cost, PPFree and PP and queuing improved neighbours on the graph's wave list.
 * EstablishST_Edge and the reachability checks then read the tree that results. Reset returns
 * those totals and the candidate edge to their undefined start before a new search. The node also
 * draws itself through the owning graph's form, finds nearby lot nodes, and writes CSV route
 * tables from the graph's FindPath results; those exports share and overwrite the graph's
 * pListOfPathes, IndexOfBestPath, RouteNumber and, during the alternative-route search, edge
 * costs.
 */
using Dijkstra;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Globalization;

/// <summary>
/// A graph vertex that keeps both outgoing and incoming edges, so searches go forward through
/// pOutEdges and the reachability checks trace back through pInEdges.
/// </summary>
public class tNode
   {
    /// <summary>
    /// Owning graph, fixed at construction; drawing, wave queueing and every export reach shared
    /// graph state through it.
    /// </summary>
    private tGraph _pMyGraph;
    public string NodeID;

    public string strName;
    public string strDescription;
    /// <summary>
    /// Set only by MakeCopyForAnotherGraph, where it points back to the node the copy was made
    /// from.
    /// </summary>
    tNode pNodePro = null;
    public tGraph pMyGraph
       {
        get { return _pMyGraph; }
       }

    public int Style = CONST.COMMON_NODE;

    /// <summary>
    /// Process walks pOutEdges; bIsItReachable and bIsItFinallyReachable walk pInEdges to find the
    /// tree edge that reached this node.
    /// </summary>
    public List<tEdge> pOutEdges = new List<tEdge>();
    public List<tEdge> pInEdges = new List<tEdge>();

    /// <summary>
    /// Totals of edge Length, Cost, PPFree and PP along the best path found so far in the current
    /// search; Reset sets them to CONST.UNDEFINED, and Process overwrites all four together
    /// whenever the chosen criterion improves.
    /// </summary>
    public double AccumLength = CONST.UNDEFINED;
    public double AccumCost = CONST.UNDEFINED;
    public double AccumPPFree = CONST.UNDEFINED;
    public double AccumPP = CONST.UNDEFINED;

    /// <summary>
    /// Once true, Process and ProcessSeptember running on neighbours stop relaxing edges into this
    /// node.
    /// </summary>
    public bool bVisited = false;
    /// <summary>
    /// Edge through which the current best total arrived; EstablishST_Edge turns it into a tree
    /// edge.
    /// </summary>
    public tEdge pEdgeCandidate = null;

    /// <summary>
    /// Plane coordinates used for distances, lot search and screen placement; they start as
    /// CONST.EMPTY until set.
    /// </summary>
    public double Xgeo = CONST.EMPTY;
    public double Ygeo = CONST.EMPTY;

    /// <summary>
    /// Lot data: PriceOfLot decides the Cheapest lot in ExportLOT_PathsCSV and is written into the
    /// CSV rows.
    /// </summary>
    public bool bThisNodeIsLot = false;
    public double PriceOfLot = 0;
    public int Capacity = 0;

    /// <summary>
    /// Parallel lists filled by FindLotsAround: entry i of the distance list is the straight-line
    /// distance to entry i of the lot list, and both are trimmed together.
    /// </summary>
    public List<tNode> pListOfLotsAround = new List<tNode>();
    public List<double> pListOfDistanceOfLotsAround = new List<double>();

    /// <summary>
    /// Cleared by Reset along with the other per-search state.
    /// </summary>
    public List<tPath> pListOfMultipaths = new List<tPath>();


    //--------------------------------------------------------------------------
    public tNode(tGraph __pMyGraph)
       {
        _pMyGraph = __pMyGraph;
       }
    //--------------------------------------------------------------------------
    public tNode(tGraph __pMyGraph, double _Xgeo, double _Ygeo, string _NodeID)
       {
        _pMyGraph = __pMyGraph;
        Xgeo = _Xgeo;
        Ygeo = _Ygeo;
        NodeID = _NodeID;
       }
    //-------------------------------------------------------------------
    public void Reset()
       {
        AccumLength = CONST.UNDEFINED;
        AccumCost = CONST.UNDEFINED;
        AccumPPFree = CONST.UNDEFINED;
        AccumPP = CONST.UNDEFINED;
        bVisited = false;
        pEdgeCandidate = null;
        pListOfMultipaths.Clear();
       }
    //-------------------------------------------------------------------
    public double DistanceTo(tNode pNodeAnother)
       {
        return (Math.Sqrt(Math.Pow(this.Xgeo - pNodeAnother.Xgeo, 2) + Math.Pow(this.Ygeo - pNodeAnother.Ygeo, 2)));
       }
    //-------------------------------------------------------------------
    public tNode MakeCopyForAnotherGraph(tGraph pAnotherGraph)
       {
        tNode pResult = new tNode(pAnotherGraph, this.Xgeo, this.Ygeo, this.NodeID);
        pResult.pNodePro = this;
        return pResult;
       }
    //-------------------------------------------------------------------
    public void SetXgeoYgeo(double _Xgeo, double _Ygeo)
       {
        Xgeo = _Xgeo;
        Ygeo = _Ygeo;

        for (int i = 0; i < pOutEdges.Count; i++)
            pOutEdges[i].SetGeodeticDirection();

        for (int i = 0; i < pInEdges.Count; i++)
            pInEdges[i].SetGeodeticDirection();
       }

    //-------------------------------------------------------------------
    public void RemoveEdgeFromList(tEdge pEdgeToRemove)
       {
        pOutEdges.Remove(pEdgeToRemove);
        pInEdges.Remove(pEdgeToRemove);
       }

    //-------------------------------------------------------------------
    public int w
       {
        get { int w, h; pMyGraph.pFormMain.bGetScreenCoordinates(Xgeo, Ygeo, out w, out h); return w; }
       }
    //-------------------------------------------------------------------
    public int h
       {
        get { int w, h; pMyGraph.pFormMain.bGetScreenCoordinates(Xgeo, Ygeo, out w, out h); return h; }
       }
    //-------------------------------------------------------------------
    public bool bGetScreenCoordinates(out int w, out int h)
       {
        if (pMyGraph.pFormMain.bGetScreenCoordinates(Xgeo, Ygeo, out w, out h))
            return true;
        else
            return false;
       }
    //-------------------------------------------------------------------
    public bool bNodeControl()
       {//checking for duplicate edges
        for (int i = 0; i < pOutEdges.Count; i++)
            for (int j = i + 1; j < pOutEdges.Count; j++)
                if (pOutEdges[i].pNodeEnd == pOutEdges[j].pNodeEnd)
                    return false;
        return true;
       }
    //-------------------------------------------------------------------
    public void Draw(Graphics Gr, Color ColorToDraw, bool bDrawAccumLength, bool bDrawAccumCost, bool bDrawNodeID, bool bDrawLOT)
       {
        int w, h;

        if (pMyGraph.pFormMain.bGameMode)
            return;


        string style = null;
        Point pt = new Point();

        if (!bGetScreenCoordinates(out w, out h))
            return;

        Gr.DrawEllipse(new Pen(ColorToDraw, 1), w - 3, h - 3, 6, 6);

        if (Style == CONST.ORIGIN_NODE)
            style = "Org";
        else
            if (Style == CONST.DESTINATION_NODE)
                style = "Dst";

        pt.X = w - 10;
        pt.Y = h + 15;
        if (Style != CONST.COMMON_NODE)
            Gr.DrawString(style,
                          new Font("Arial", 8, FontStyle.Italic),
                          new SolidBrush(Color.Yellow),
                          pt
                          );
        if (bDrawAccumLength)
           {
            pt.X = w + 5;
            pt.Y = h -20;
            // Skipped while the search has not reached this node; the length is shown rounded to
            // one decimal.
            if (AccumLength != CONST.UNDEFINED)
                Gr.DrawString(COMMON.MyRound(AccumLength, 1).ToString(),
                              new Font("Arial", 8, FontStyle.Italic),
                              new SolidBrush(Color.Red),
                              pt
                              );
           }

        if (bDrawAccumCost)
           {
            pt.X = w + 5;
            pt.Y = h - 20;
            if (AccumLength != CONST.UNDEFINED)
                Gr.DrawString(AccumCost.ToString(),
                              new Font("Arial", 8, FontStyle.Italic),
                              new SolidBrush(Color.Red),
                              pt
                              );
           }

        if (bDrawNodeID)
           {
            pt.X = w + 5;
            pt.Y = h + 10;
            Gr.DrawString(NodeID,
                          new Font("Arial", 8, FontStyle.Italic),
                          new SolidBrush(Color.White),
                          pt
                          );
           }


        if (bDrawLOT && bThisNodeIsLot)
        {
            pt.X = w + 5;
            pt.Y = h - 12;
            Gr.DrawString("LOT (" + PriceOfLot.ToString() + ")",
                          new Font("Arial", 10, FontStyle.Italic),
                          new SolidBrush(Color.LightGreen),
                          pt
                          );
        }

        // BEG and END reuse pt from the last label block that set it: the lot label position if
        // drawn, else the node ID position, else the length or cost position, else the style
        // position.
        if (pMyGraph.pNodeBeg == this)
            Gr.DrawString("BEG",
                          new Font("Arial", 10, FontStyle.Italic),
                          new SolidBrush(Color.LightGreen),
                          pt
                          );
        if (pMyGraph.pNodeEnd == this)
            Gr.DrawString("END",
                          new Font("Arial", 10, FontStyle.Italic),
                          new SolidBrush(Color.LightGreen),
                          pt
                          );
       }
    //------------------------------------------------------------------
    public void Process(int WhatIsCriteria, double AccumLenghtLimitation)
       {
        double TempAccumLength;
        double TempAccumCost;
        double TempAccumPPFree;
        double TempAccumPP;
        for (int i = 0; i < pOutEdges.Count; i++)
            if (!pOutEdges[i].pNodeEnd.bVisited)
               {
                TempAccumLength = this.AccumLength + pOutEdges[i].Length;
                if (TempAccumLength > AccumLenghtLimitation)
                    continue;
                TempAccumCost = this.AccumCost + pOutEdges[i].Cost;
                TempAccumPPFree = this.AccumPPFree + pOutEdges[i].PPFree;
                TempAccumPP = this.AccumPP + pOutEdges[i].PP;
                // Only the selected criterion decides; a criterion value other than length or cost
                // updates nothing, and on a tie the path found first stays.
                if (
                    ((WhatIsCriteria == CONST.LENGTH_CRITERIA) && (TempAccumLength < pOutEdges[i].pNodeEnd.AccumLength)) ||
                    ((WhatIsCriteria == CONST.COST_CRITERIA) && (TempAccumCost < pOutEdges[i].pNodeEnd.AccumCost))
                    )
                   {
                    // All four totals are overwritten together so they describe one and the same
                    // path.
                    pOutEdges[i].pNodeEnd.AccumLength = TempAccumLength;
                    pOutEdges[i].pNodeEnd.AccumCost = TempAccumCost;
                    pOutEdges[i].pNodeEnd.AccumPPFree = TempAccumPPFree;
                    pOutEdges[i].pNodeEnd.AccumPP = TempAccumPP;

                    pOutEdges[i].pNodeEnd.pEdgeCandidate = pOutEdges[i];
                    // The neighbour is appended every time it improves, so it can sit on the wave
                    // list more than once.
                    pMyGraph.pListOfNodesUnderWave.Add(pOutEdges[i].pNodeEnd);
                   }
               }
       }
    //------------------------------------------------------------------
    public void ProcessSeptember(int WhatIsCriteria, double AccumLenghtLimitation, tNode pNodeSeed, double MaxDistanceToNodeSeed)
       {
        double TempAccumLength;
        double TempAccumCost;
        double TempAccumPPFree;
        double TempAccumPP;
        for (int i = 0; i < pOutEdges.Count; i++)
            if (!pOutEdges[i].pNodeEnd.bVisited)
               {
                //Node Length Limitation!
                TempAccumLength = this.AccumLength + pOutEdges[i].Length;
                // The edge's length is not part of this test, so this node at 130 with a 30-long
                // edge and limit 140 still relaxes the neighbour to 160; expansion stops only from
                // nodes already past the limit.
                if (this.AccumLength > AccumLenghtLimitation)
                    continue;
                // Neighbours outside the circle around the seed are never reached, whatever their
                // path length.
                if (pOutEdges[i].pNodeEnd.DistanceTo(pNodeSeed) > MaxDistanceToNodeSeed)
                    continue;
                TempAccumCost = this.AccumCost + pOutEdges[i].Cost;
                TempAccumPPFree = this.AccumPPFree + pOutEdges[i].PPFree;
                TempAccumPP = this.AccumPP + pOutEdges[i].PP;
                if (
                    ((WhatIsCriteria == CONST.LENGTH_CRITERIA) && (TempAccumLength < pOutEdges[i].pNodeEnd.AccumLength)) ||
                    ((WhatIsCriteria == CONST.COST_CRITERIA) && (TempAccumCost < pOutEdges[i].pNodeEnd.AccumCost))
                    )
                   {
                    pOutEdges[i].pNodeEnd.AccumLength = TempAccumLength;
                    pOutEdges[i].pNodeEnd.AccumCost = TempAccumCost;
                    pOutEdges[i].pNodeEnd.AccumPPFree = TempAccumPPFree;
                    pOutEdges[i].pNodeEnd.AccumPP = TempAccumPP;

                    pOutEdges[i].pNodeEnd.pEdgeCandidate = pOutEdges[i];
                    pMyGraph.pListOfNodesUnderWave.Add(pOutEdges[i].pNodeEnd);
                   }
               }
       }

    //------------------------------------------------------------------
    public int IndexInList
       {
        get { return (pMyGraph.pNodes.IndexOf(this)); }
       }
    //------------------------------------------------------------------
    public tEdge EstablishST_Edge()
       {
        if (pEdgeCandidate != null)
           {
            pEdgeCandidate.bSTmember = true;
            pMyGraph.pListOfST_EdgesSequence.Add(pEdgeCandidate);
           }
        return pEdgeCandidate;
       }
    //------------------------------------------------------------------
    public bool bWhetherThisCloser(double Xp, double Yp, double Radius)
       {
        if (Math.Sqrt(Math.Pow(this.Xgeo - Xp, 2) + Math.Pow(this.Ygeo - Yp, 2)) <= Radius)
            return true;
        return false;
       }
    //------------------------------------------------------------------
    public bool bWhetherThisInsideSquare(double Xp, double Yp, double Radius)
       {
        if ((Math.Abs(this.Xgeo - Xp) <= Radius) && (Math.Abs(this.Ygeo - Yp) <= Radius))
            return true;
        return false;
       }
    //------------------------------------------------------------------
    public bool bIsItReachable(List<tEdge> pEdgesOfPath)
       {
        pEdgesOfPath.Clear();
        for (int i = 0; i < pInEdges.Count; i++)
            if (pInEdges[i].bSTmember)
               {
                pInEdges[i].GetPath(pEdgesOfPath);
                return true;
               }
        return false;
       }
    //------------------------------------------------------------------
    public bool bIsItFinallyReachable(List<tEdge> pEdgesOfPath)
       {
        pEdgesOfPath.Clear();
        for (int i = 0; i < pOutEdges.Count; i++)
           if (pOutEdges[i].bSTmember)
               return false;

        for (int i = 0; i < pInEdges.Count; i++)
            if (pInEdges[i].bSTmember)
               {
                pInEdges[i].GetPath(pEdgesOfPath);
                return true;
               }
        return false;
       }
    //------------------------------------------------------------------
    public void SaveToFile(StreamWriter pStreamWriter)
       {
       }
    //------------------------------------------------------------------
    public void LoadFromFile(StreamReader pStreamReader)
       {
       }
    //------------------------------------------------------------------
    public void FindLotsAround(double Radius = 1500, int MaxAmountOfLots = 7)
       {
        List<tNode> pAllLots = new List<tNode>();

        pListOfLotsAround.Clear();
        pListOfDistanceOfLotsAround.Clear();

        pMyGraph.GetListOfAllLots(pAllLots);

        tNode pCurrentLot;
        double CurrentDistance;
        for(int i = 0; i < pAllLots.Count; i++)
           {
            pCurrentLot = pAllLots[i];
            // Distance is the Euclidean one while the filter is a square, so a kept lot near a
            // corner can be up to Radius times the square root of 2 away.
            CurrentDistance = Math.Sqrt(Math.Pow(pCurrentLot.Xgeo - Xgeo, 2) + Math.Pow(pCurrentLot.Ygeo - Ygeo, 2));
            if((Math.Abs(pCurrentLot.Xgeo - Xgeo) > Radius) || (Math.Abs(pCurrentLot.Ygeo - Ygeo) > Radius))
                continue;
            pListOfLotsAround.Add(pCurrentLot);
            pListOfDistanceOfLotsAround.Add(CurrentDistance);
           }

        while(pListOfLotsAround.Count > MaxAmountOfLots)
           {
            int Farthest = 0;
            for(int i = 1; i < pListOfDistanceOfLotsAround.Count; i++)
                if(pListOfDistanceOfLotsAround[i] > pListOfDistanceOfLotsAround[Farthest]) Farthest = i;
            // Removing at the same index from both lists keeps them aligned.
            pListOfLotsAround.RemoveAt(Farthest);
            pListOfDistanceOfLotsAround.RemoveAt(Farthest);
           }
       }
    //------------------------------------------------------------------
    public void ExportLOT_PathsCSV(StreamWriter pStreamWriter, int JustNodeNumber, double Radius, int MaxAmountOfLots, int AmountOfIteration, double CostTreshFactor, bool bOnlyBestPath)
       {
        List<tEdge> pCurrentPath = null;
        List<tEdge> pPathJustForReference = null;
        int CriteriaIndex = CONST.LENGTH_CRITERIA;

        List<tNode> pNodesTerminalsOfPathes = new List<tNode>();
        tNode pCurrentNode;
        tEdge pEdge;
        int Idx;
        double Min, CurrentPathCost;
        bool bDuplicate;
        double Angle;

        //------------------------------------
        int CheapestIDX = CONST.EMPTY;
        int ClosestIDX = CONST.EMPTY;
        double MinimalLength = CONST.EMPTY;
        double MinimalCost = CONST.EMPTY;
        string RouteID;
        string LotNodeID;
        string NNodes;
        string Node;
        string Number;
        string Length;
        string AccumCost;
        string AccumPP;
        string AccumPPFree;
        // Both origin columns carry this node's ID.
        string OriginStrRoute = NodeID;
        string OriginStrLot = NodeID;
        string OptimalStrLOT = "Optimal";
        string LinkID;
        string AngleStr;

        FindLotsAround(Radius, MaxAmountOfLots);

        pMyGraph.pListOfPathes.Clear();
        for (int i = 0; i < pListOfLotsAround.Count; i++)
           {
            pCurrentPath = new List<tEdge>();
            // FindPath gets a length limit of 1E6; a lot with no path yields an empty list and is
            // dropped.
            pMyGraph.FindPath(this,pListOfLotsAround[i],CriteriaIndex,1E6,pCurrentPath);
            if(pCurrentPath.Count != 0)
                pMyGraph.pListOfPathes.Add(pCurrentPath);
           }
        
        // The terminal nodes of the found paths decide which lots get alternative routes below, so
        // unreachable lots are left out.
        pNodesTerminalsOfPathes.Clear();
        for (int i = 0; i < pMyGraph.pListOfPathes.Count; i++)
            pNodesTerminalsOfPathes.Add(COMMON.GetTerminalNodeOfPath(pMyGraph.pListOfPathes[i]));
        
        // From here on every search, including the Cheapest and Closest blocks, uses the cost
        // criterion.
        CriteriaIndex = CONST.COST_CRITERIA;
        for (int i = 0; i < pNodesTerminalsOfPathes.Count; i++)
           {
            pCurrentNode = pNodesTerminalsOfPathes[i];
            pMyGraph.pListOfPathes.Clear();
            // Up to AmountOfIteration searches; after each one the edge with the least PPFree on
            // the route just found has its Cost doubled, steering the next search elsewhere. The
            // loop ends early when no path is returned.
            for (int j = 0; j < AmountOfIteration; j++)
               {
                pCurrentPath = new List<tEdge>();
                pMyGraph.FindPath(this, pCurrentNode, CriteriaIndex, 1E5, pCurrentPath);
                if (pCurrentPath.Count == 0)
                    break;

                //Checking for duplicates, just for sure
                bDuplicate = false;
                // A repeated route is not stored again, but its edge is still penalised so later
                // searches can differ.
                for (int L = 0; L < pMyGraph.pListOfPathes.Count; L++)
                   {
                    pPathJustForReference = pMyGraph.pListOfPathes[L];
                    if (COMMON.bIsTwoPathesEqual(pCurrentPath, pPathJustForReference))
                       {
                        bDuplicate = true;
                        break;
                       }
                   }

                if (!bDuplicate)
                    pMyGraph.pListOfPathes.Add(pCurrentPath);

                pEdge = pMyGraph.GetEdgeOfPathWithMinimumPPFree(pCurrentPath);
                // Doubling accumulates: an edge picked three times carries eight times its cost
                // until the restore below.
                pEdge.Cost *= 2;
               }
           

            // Called after the loop that changed edge costs and before route costs are compared.
            pMyGraph.RestoreFromReserveCopy();
            Min = pMyGraph.GetMinimumCostOfListOfPathes(out Idx);
            // Threshold example: a cheapest route costing 200 with CostTreshFactor 1.2 drops every
            // route costing more than 240; of the rest, the one with the largest PPFree becomes
            // IndexOfBestPath.
            CurrentPathCost = Min * CostTreshFactor;

            pMyGraph.ExcludePathesWithCostMoreThan(CurrentPathCost);
            pMyGraph.GetMaximumPPFreeOfListOfPathes(out Idx);
            pMyGraph.IndexOfBestPath = Idx;

            if(!bOnlyBestPath)
               {
                for (int p = 0; p < pMyGraph.pListOfPathes.Count; p++)
                   {
                    pCurrentPath = pMyGraph.pListOfPathes[p];
                    // Rows read per-node totals that each FindPath run rewrites; the route goes
                    // through COMMON.RecalculatePath right before those reads.
                    COMMON.RecalculatePath(pCurrentPath);

                    // Each written route takes the next number, counting on from the
                    // JustNodeNumber passed in.
                    RouteID = (JustNodeNumber++).ToString();
                    LotNodeID = pCurrentNode.NodeID;
                    NNodes = pCurrentPath.Count.ToString();

                    // Edges are walked from the end of the list down to index 0, the edge into the
                    // lot, so Number counts 1, 2, and so on outward from this node.
                    for (int j = pCurrentPath.Count - 1, z = 1; j >= 0; j--, z++)
                       {
                        Node = pCurrentPath[j].pNodeEnd.NodeID;
                        Number = z.ToString();

                        // Angle to the next edge of the route, written in degrees; the last edge,
                        // which has no successor, gets 0.
                        if (j != 0)
                            Angle = pCurrentPath[j].GetAngle(pCurrentPath[j - 1]);
                        else
                            Angle = 0;
                        AngleStr = COMMON.MyRound(Angle * 180 / Math.PI, 1).ToString(CultureInfo.InvariantCulture);
                        Length = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumLength, 2).ToString(CultureInfo.InvariantCulture);
                        AccumCost = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumCost, 2).ToString(CultureInfo.InvariantCulture);
                        AccumPP = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPP, 2).ToString(CultureInfo.InvariantCulture);
                        AccumPPFree = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPPFree, 2).ToString(CultureInfo.InvariantCulture);

                        LinkID = pCurrentPath[j].ObjectID;
                        pStreamWriter.WriteLine(
                            OriginStrRoute + "," +
                            OriginStrLot + "," +
                            OptimalStrLOT + "," +
                            RouteID + "," +
                            LotNodeID + "," +
                            NNodes + "," +
                            Number + "," +
                            Node + "," +
                            LinkID + "," +
                            AngleStr + "," +
                            Length + "," +
                            AccumCost + "," +
                            AccumPP + "," +
                            AccumPPFree
                            );
                       }
                   }

               }
            else
           {
                // The best route's length decides Closest and the lot's PriceOfLot decides
                // Cheapest; both tests are strict, so on a tie the earlier lot stays.
                pCurrentPath = pMyGraph.pListOfPathes[pMyGraph.IndexOfBestPath];
                double LengthOfPath = COMMON.GetTotalLengthForPath(pCurrentPath);
                double CostOfLot = pNodesTerminalsOfPathes[i].PriceOfLot;
                // CONST.EMPTY marks that no value has been taken yet, so the first lot sets both.
                if ((MinimalLength == CONST.EMPTY) || (LengthOfPath < MinimalLength))
                   {
                    MinimalLength = LengthOfPath;
                    ClosestIDX = i;
                   }

                if ((MinimalCost == CONST.EMPTY) || (CostOfLot < MinimalCost))
                   {
                    MinimalCost = CostOfLot;
                    CheapestIDX = i;
                   }
            }
           }

        // Runs only when some lot was processed; the alternative-route search is repeated for the
        // cheapest lot because pListOfPathes now holds only the last lot's routes.
        if (bOnlyBestPath && (CheapestIDX != CONST.EMPTY))
           {
            pCurrentNode = pNodesTerminalsOfPathes[CheapestIDX];
            pMyGraph.pListOfPathes.Clear();
            for (int j = 0; j < AmountOfIteration; j++)
               {
                pCurrentPath = new List<tEdge>();
                pMyGraph.FindPath(this, pCurrentNode, CriteriaIndex, 1E5, pCurrentPath);
                if (pCurrentPath.Count == 0)
                    break;

                //Checking for duplicates, just for sure
                bDuplicate = false;
                for (int L = 0; L < pMyGraph.pListOfPathes.Count; L++)
                   {
                    pPathJustForReference = pMyGraph.pListOfPathes[L];
                    if (COMMON.bIsTwoPathesEqual(pCurrentPath, pPathJustForReference))
                       {
                        bDuplicate = true;
                        break;
                       }
                   }
                if (!bDuplicate)
                    pMyGraph.pListOfPathes.Add(pCurrentPath);

                pEdge = pMyGraph.GetEdgeOfPathWithMinimumPPFree(pCurrentPath);
                pEdge.Cost *= 2;
               }


            pMyGraph.RestoreFromReserveCopy();
            Min = pMyGraph.GetMinimumCostOfListOfPathes(out Idx);
            CurrentPathCost = Min * CostTreshFactor;

            pMyGraph.ExcludePathesWithCostMoreThan(CurrentPathCost);
            pMyGraph.GetMaximumPPFreeOfListOfPathes(out Idx);
            pMyGraph.IndexOfBestPath = Idx;

            pCurrentPath = pMyGraph.pListOfPathes[pMyGraph.IndexOfBestPath];
                    COMMON.RecalculatePath(pCurrentPath);

                    RouteID = (JustNodeNumber++).ToString();
                    LotNodeID = pCurrentNode.NodeID;
                    NNodes = pCurrentPath.Count.ToString();

                    for (int j = pCurrentPath.Count - 1, z = 1; j >= 0; j--, z++)
                       {
                        Node = pCurrentPath[j].pNodeEnd.NodeID;
                        Number = z.ToString();

                        if (j != 0)
                            Angle = pCurrentPath[j].GetAngle(pCurrentPath[j - 1]);
                        else
                            Angle = 0;
                        AngleStr = COMMON.MyRound(Angle * 180 / Math.PI, 1).ToString(CultureInfo.InvariantCulture);

                        Length = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumLength, 2).ToString(CultureInfo.InvariantCulture);
                        AccumCost = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumCost, 2).ToString(CultureInfo.InvariantCulture);
                        AccumPP = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPP, 2).ToString(CultureInfo.InvariantCulture);
                        AccumPPFree = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPPFree, 2).ToString(CultureInfo.InvariantCulture);

                        LinkID = pCurrentPath[j].ObjectID;
                        pStreamWriter.WriteLine(
                            OriginStrRoute + "," +
                            OriginStrLot + "," +
                            "Cheapest" + "," +
                            RouteID + "," +
                            LotNodeID + "," +
                            NNodes + "," +
                            Number + "," +
                            Node + "," +
                            LinkID + "," +
                            AngleStr + "," +
                            Length + "," +
                            AccumCost + "," +
                            AccumPP + "," +
                            AccumPPFree
                            );
                       }
           }
        // Same search and output as the Cheapest block, for the lot whose best route had the
        // smallest total length; a lot that is both cheapest and closest gets two sets of rows.
        if (bOnlyBestPath && (ClosestIDX != CONST.EMPTY))
           {//Here "Closest" means the closest path!
            pCurrentNode = pNodesTerminalsOfPathes[ClosestIDX];
            pMyGraph.pListOfPathes.Clear();
            for (int j = 0; j < AmountOfIteration; j++)
               {
                pCurrentPath = new List<tEdge>();
                pMyGraph.FindPath(this, pCurrentNode, CriteriaIndex, 1E5, pCurrentPath);
                if (pCurrentPath.Count == 0)
                    break;

                //Checking for duplicates, just for sure
                bDuplicate = false;
                for (int L = 0; L < pMyGraph.pListOfPathes.Count; L++)
                   {
                    pPathJustForReference = pMyGraph.pListOfPathes[L];
                    if (COMMON.bIsTwoPathesEqual(pCurrentPath, pPathJustForReference))
                       {
                        bDuplicate = true;
                        break;
                       }
                   }
                if (!bDuplicate)
                    pMyGraph.pListOfPathes.Add(pCurrentPath);

                pEdge = pMyGraph.GetEdgeOfPathWithMinimumPPFree(pCurrentPath);
                pEdge.Cost *= 2;
               }


            pMyGraph.RestoreFromReserveCopy();
            Min = pMyGraph.GetMinimumCostOfListOfPathes(out Idx);
            CurrentPathCost = Min * CostTreshFactor;

            pMyGraph.ExcludePathesWithCostMoreThan(CurrentPathCost);
            pMyGraph.GetMaximumPPFreeOfListOfPathes(out Idx);
            pMyGraph.IndexOfBestPath = Idx;

            pCurrentPath = pMyGraph.pListOfPathes[pMyGraph.IndexOfBestPath];
                    COMMON.RecalculatePath(pCurrentPath);

                    RouteID = (JustNodeNumber++).ToString();
                    LotNodeID = pCurrentNode.NodeID;
                    NNodes = pCurrentPath.Count.ToString();

                    for (int j = pCurrentPath.Count - 1, z = 1; j >= 0; j--, z++)
                       {
                        Node = pCurrentPath[j].pNodeEnd.NodeID;
                        Number = z.ToString();

                        if (j != 0)
                            Angle = pCurrentPath[j].GetAngle(pCurrentPath[j - 1]);
                        else
                            Angle = 0;
                        AngleStr = COMMON.MyRound(Angle * 180 / Math.PI, 1).ToString(CultureInfo.InvariantCulture);

                        Length = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumLength, 2).ToString(CultureInfo.InvariantCulture);
                        AccumCost = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumCost, 2).ToString(CultureInfo.InvariantCulture);
                        AccumPP = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPP, 2).ToString(CultureInfo.InvariantCulture);
                        AccumPPFree = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPPFree, 2).ToString(CultureInfo.InvariantCulture);

                        LinkID = pCurrentPath[j].ObjectID;
                        pStreamWriter.WriteLine(
                            OriginStrRoute + "," +
                            OriginStrLot + "," +
                            "Closest" + "," +
                            RouteID + "," +
                            LotNodeID + "," +
                            NNodes + "," +
                            Number + "," +
                            Node + "," +
                            LinkID + "," +
                            AngleStr + "," +
                            Length + "," +
                            AccumCost + "," +
                            AccumPP + "," +
                            AccumPPFree
                            );
                       }
           }
       }
    //------------------------------------------------------------------
    public void ExportToLotRouteDetailsTable(StreamWriter pStreamWriter, int JustNodeNumber, double Radius, double MaxAccumeLength, int MaxAmountOfLots, int AmountOfIteration, double CostTreshFactor)
       {
        List<tEdge> pCurrentPath = null;
        int CriteriaIndex = CONST.LENGTH_CRITERIA;

        string Node0 = "Node0";
        string Node1 = "Node1";
        string NNodes = "NNodes";
        string RouteName = "RouteID";
        string Number;
        string Node;
        string Length;
        string Cost;
        string AccumPP;
        string AccumPPFree;
        string LinkID;
        string AngleStr;
        string Turn;
        string StreetE;
        string StreetH;
        double Angle, AngleDeg;

        FindLotsAround(Radius, MaxAmountOfLots);

        pMyGraph.pListOfPathes.Clear();
        for (int i = 0; i < pListOfLotsAround.Count; i++)
           {
            pCurrentPath = new List<tEdge>();
            pMyGraph.FindPath(this, pListOfLotsAround[i], CriteriaIndex, 1E6, pCurrentPath);
            if (pCurrentPath.Count != 0)
                pMyGraph.pListOfPathes.Add(pCurrentPath);
           }

        for (int i = 0; i < pMyGraph.pListOfPathes.Count; i++)
        {
            pCurrentPath = pMyGraph.pListOfPathes[i];
            Node0 = NodeID.ToString();
            Node1 = pCurrentPath[0].pNodeEnd.NodeID.ToString();
            // The graph's RouteNumber is taken before the length check, so a skipped route still
            // uses up a number.
            RouteName = (pMyGraph.RouteNumber++).ToString();
            NNodes = pCurrentPath.Count.ToString();
            // pCurrentPath[0] is the edge arriving at the lot, so its end node holds the route's
            // full length.
            if (pCurrentPath[0].pNodeEnd.AccumLength > MaxAccumeLength)
                continue;
            for (int j = pCurrentPath.Count - 1, z = 0; j >= 0; j--, z++)
            {
                if (j != 0)
                {
                    Angle = pCurrentPath[j].GetAngle(pCurrentPath[j - 1]);
                    AngleStr = COMMON.MyRound(Angle * 180 / Math.PI, 1).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // 999 marks the final edge, which has no following edge to turn onto; the turn
                    // test below checks that marker rather than the degree value.
                    Angle = 999;
                    AngleStr = "999";
                }
                AngleDeg = Angle * 180 / Math.PI;

                // Turn classes in degrees: 10 gives STRAIGHT, 30 gives RIGHT, -90 gives LEFT, and
                // 170 or -170 gives U-TURN; exactly 15 counts as STRAIGHT and exactly 165 as
                // RIGHT.
                if (Angle == 999)
                    Turn = "NONE";
                else if (Math.Abs(AngleDeg) <= 15)
                    Turn = "STRAIGHT";
                else if ((AngleDeg > 15) && (AngleDeg <= 165))
                    Turn = "RIGHT";
                else if ((AngleDeg < -15) && (AngleDeg >= -165))
                    Turn = "LEFT";
                else
                    Turn = "U-TURN";

                // Number starts at 1 for the edge leaving this node.
                Number = (z + 1).ToString();
                Node = pCurrentPath[j].pNodeEnd.NodeID;
                Length = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumLength, 2).ToString(CultureInfo.InvariantCulture);
                Cost = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumCost, 2).ToString(CultureInfo.InvariantCulture);
                AccumPP = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPP, 2).ToString(CultureInfo.InvariantCulture);
                AccumPPFree = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPPFree, 2).ToString(CultureInfo.InvariantCulture);
                LinkID = pCurrentPath[j].ObjectID;
                StreetE = pCurrentPath[j].StreetE;
                StreetH = pCurrentPath[j].StreetH;

                pStreamWriter.WriteLine(
                   RouteName + "," +
                   Node0 + "," +
                   Node1 + "," +
                   NNodes + "," +
                   Number + "," +
                   Node + "," +
                   LinkID + "," +
                   AngleStr + "," +
                   Turn + "," +
                   StreetE + "," +
                   StreetH + "," +
                   Length + "," +
                   Cost + "," +
                   AccumPP + "," +
                   AccumPPFree
                   );
            }

        }
       }

    //------------------------------------------------------------------
    public void ExportToAllLotRoutesTable(StreamWriter pStreamWriter, int JustNodeNumber, double Radius, double MaxAccumeLength, int MaxAmountOfLots, int AmountOfIteration, double CostTreshFactor)
       {
        List<tEdge> pCurrentPath = null;
        int CriteriaIndex = CONST.LENGTH_CRITERIA;

        string Node0 = NodeID;
        string Node1 = NodeID;
        // Every route here comes from the length criterion, hence the fixed type.
        string RouteType = "Shortest";
        FindLotsAround(Radius, MaxAmountOfLots);

        pMyGraph.pListOfPathes.Clear();
        for (int i = 0; i < pListOfLotsAround.Count; i++)
        {
            pCurrentPath = new List<tEdge>();
            pMyGraph.FindPath(this, pListOfLotsAround[i], CriteriaIndex, 1E6, pCurrentPath);
            if (pCurrentPath.Count != 0)
                pMyGraph.pListOfPathes.Add(pCurrentPath);
        }

        string RouteName;
        string NNodes;
        string Length;
        string Cost;
        string AccumPP;
        string AccumPPFree;
        string LotPrice;
        string LotName;
        string LotDescription;
        string strMinLat;
        string strMaxLat;
        string strMinLon;
        string strMaxLon;
        double MinLat;
        double MaxLat;
        double MinLon;
        double MaxLon;
        for (int i = 0; i < pMyGraph.pListOfPathes.Count; i++)
        {
            pCurrentPath = pMyGraph.pListOfPathes[i];
            Node0 = NodeID.ToString();
            Node1 = pCurrentPath[0].pNodeEnd.NodeID.ToString();
            RouteName = (pMyGraph.RouteNumber++).ToString();
            NNodes = pCurrentPath.Count.ToString();
            LotPrice = pCurrentPath[0].pNodeEnd.PriceOfLot.ToString(CultureInfo.InvariantCulture);
            LotName = pCurrentPath[0].pNodeEnd.strName;
            LotDescription = pCurrentPath[0].pNodeEnd.strDescription;
            // The box starts from the edge into the lot and grows over every edge of the route in
            // the loop below.
            MinLat = pCurrentPath[0].MinLat;
            MaxLat = pCurrentPath[0].MaxLat;
            MinLon = pCurrentPath[0].MinLon;
            MaxLon = pCurrentPath[0].MaxLon;
            // As in ExportToLotRouteDetailsTable, a route over MaxAccumeLength is skipped after it
            // has taken a route number.
            if (pCurrentPath[0].pNodeEnd.AccumLength > MaxAccumeLength)
                continue;

            for (int j = pCurrentPath.Count - 1; j >= 0; j--)
            {
                MinLat = Math.Min(MinLat, pCurrentPath[j].MinLat);
                MaxLat = Math.Max(MaxLat, pCurrentPath[j].MaxLat);
                MinLon = Math.Min(MinLon, pCurrentPath[j].MinLon);
                MaxLon = Math.Max(MaxLon, pCurrentPath[j].MaxLon);

                // The strings are rebuilt on every step but only those of the final step are
                // written; coordinates keep five decimals.
                strMinLat = COMMON.MyRound(MinLat, 5).ToString(CultureInfo.InvariantCulture);
                strMaxLat = COMMON.MyRound(MaxLat, 5).ToString(CultureInfo.InvariantCulture);
                strMinLon = COMMON.MyRound(MinLon, 5).ToString(CultureInfo.InvariantCulture);
                strMaxLon = COMMON.MyRound(MaxLon, 5).ToString(CultureInfo.InvariantCulture);
                Length = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumLength, 2).ToString(CultureInfo.InvariantCulture);
                Cost = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumCost, 2).ToString(CultureInfo.InvariantCulture);
                AccumPP = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPP, 2).ToString(CultureInfo.InvariantCulture);
                AccumPPFree = COMMON.MyRound(pCurrentPath[j].pNodeEnd.AccumPPFree, 2).ToString(CultureInfo.InvariantCulture);

                // Only at index 0, the edge into the lot, are the totals those of the whole route
                // and the box complete, so that is the single row written.
                if (j == 0)
                {
                    pStreamWriter.WriteLine(
                        RouteName + "," +
                        Node0 + "," +
                        Node1 + "," +
                        RouteType + "," +
                        NNodes + "," +
                        Length + "," +
                        Cost + "," +
                        AccumPP + "," +
                        AccumPPFree + "," +
                        LotName + "," +
                        LotDescription + "," +
                        LotPrice + "," +
                        strMinLat + "," +
                        strMaxLat + "," +
                        strMinLon + "," +
                        strMaxLon
                        );
                }

            }

        }
       }
    //------------------------------------------------------------------
   }
