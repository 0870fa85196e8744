/*
 * Holds a directed road graph in pNodes and pEdges, plus a grid index in pCubicConstruction that
 * drawing reads cell by cell, and runs a Dijkstra-style search over the graph. Tab-separated node,
 * edge and lot files fill the graph. pNodes must be in ascending numeric NodeID order when edges
 * or lots load, because GetNodeWithThisNodeID does a binary search. A search works in place: node
 * Style marks origins, and the search writes accumulated values and tree-edge flags onto nodes and
 * edges, which the export and path methods read afterwards. Street parking places per edge are
 * generated, saved, reloaded and shuffled, and a separate list of multi-vertex links is loaded and
 * written back as CSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Drawing;

using Dijkstra;
using ParkGame;

public class tGraph
{
    /// <summary>
    /// Cleared at the start of each search and by Reset, and set to true when a search loop ends
    /// normally. Callers may also set it directly through the setter.
    /// </summary>
    public bool bSTmade
    {
        get { return _bSTmade;}
        set { _bSTmade = value;}
    }

    /// <summary>
    /// Counts come straight from the two lists, so they include nodes and edges that were never
    /// added to pCubicConstruction.
    /// </summary>
    public int AmountOfNodes 
    {
        get { return pNodes.Count; } 
    }

    public int AmountOfEdges
    {
        get { return pEdges.Count; }
    }

    /// <summary>
    /// Only appends to pNodes. It does not place the node in pCubicConstruction and does not keep
    /// NodeID order; the loaders add to the grid themselves, and a sort is needed before binary
    /// lookups.
    /// </summary>
    public void AddNode( tNode pNodeNew )
    { pNodes.Add( pNodeNew ); }


    /// <summary>
    /// Selection sort by numeric NodeID. Each pass scans the remaining nodes for the smallest ID,
    /// moves it to a new list and removes it from pNodes, so the work grows with the square of the
    /// node count. Equal IDs keep their relative order, because only a strictly smaller ID replaces
    /// the current minimum. Convert.ToInt32 throws on an ID that is not an integer. This is the
    /// order GetNodeWithThisNodeID relies on.
    /// </summary>
    public void Arrange_pNodesByNodeID()
    {
        List<tNode> pNodesTemp = new List<tNode>();
        tNode pNodeMinimum = null;

        int ProgressionCounter = 0;

        // The progress window stays open for the whole sort; its position counts nodes already
        // moved, out of the starting node count.
        ProgresserForm pProgresserForm = new ProgresserForm();
        pProgresserForm.Visible = true;
        pProgresserForm.SetMaxPosition( pNodes.Count );

        while( pNodes.Count > 0 )
        {
            pProgresserForm.SetPosition( ProgressionCounter++ );

            pNodeMinimum = pNodes[0];
            for( int i = 1; i < pNodes.Count; i++ )
            {
                if( Convert.ToInt32( pNodes[i].NodeID ) < Convert.ToInt32( pNodeMinimum.NodeID ) ) pNodeMinimum = pNodes[i];
            }

            pNodesTemp.Add( pNodeMinimum );
            pNodes.Remove( pNodeMinimum );
        }

        // The old list object was emptied by the removals and is replaced, so any outside
        // reference to the previous pNodes now sees an empty list.
        pNodes = pNodesTemp;

        pProgresserForm.Dispose();
    }

    /// <summary>
    /// Registers the new edge in three places: the start node's out-list, the end node's in-list
    /// and pEdges. It is not placed in pCubicConstruction; loaders do that separately so that Draw
    /// finds it.
    /// </summary>
    public tEdge AddEdge( tNode pNodeBeg, tNode pNodeEnd )
    {
        tEdge pEdgeNew = new tEdge( pNodeBeg, pNodeEnd );
        pNodeBeg.pOutEdges.Add( pEdgeNew );
        pNodeEnd.pInEdges.Add( pEdgeNew );

        pEdges.Add( pEdgeNew );

        return pEdgeNew;
    }

    /// <summary>
    /// Clears nodes, edges, the active node and the tree flag. The grid, the path lists and
    /// pFormMain are left untouched here; SetAsSubGraph calls Set on the grid right after calling
    /// this.
    /// </summary>
    public void Reset()
    {
        pNodes.Clear();
        pEdges.Clear();
        pNodeActive = null;
        _bSTmade = false;
    }

    /// <summary>
    /// The four bounds are grid cell indices, not coordinates, and are passed straight to the
    /// grid's own count.
    /// </summary>
    public int GetAmountOfNodesInside( int IcubMin, int IcubMax, int JcubMin, int JcubMax )
    {
        return pCubicConstruction.GetAmountOfNodesInside( IcubMin, IcubMax, JcubMin, JcubMax );
    } 


    /// <summary>
    /// Rebuilds this graph as a copy of the part of pGraphOriginal around pNodeCenter. Nodes are
    /// kept when bWhetherThisInsideSquare(Xc, Yc, Radius) holds. An edge is copied only when both
    /// of its ends were copied, so no copied edge points outside the kept set. For example, with
    /// Radius 500 and a centre at (1000, 2000), the grid spans X 500..1500 and Y 1500..2500.
    /// </summary>
    public void SetAsSubGraph( tGraph pGraphOriginal, tNode pNodeCenter, double Radius )
    {
        double Xc       = pNodeCenter.Xgeo;
        double Yc       = pNodeCenter.Ygeo;

        tNode pNodeOriginal      = null;
        tNode pNodeNew           = null;

        tEdge pEdgeNew           = null;

        List<tNode>         pListOfOriginalNodes    = new List<tNode>();
        List<tNode>         pListOfNewNodes         = new List<tNode>();
        int i, ii, j;

        ProgresserForm pProgresserForm = new ProgresserForm();
        pProgresserForm.Visible = true;

        // Reset runs first so that calling this again on the same graph does not mix an earlier
        // subgraph with the new one.
        Reset();
        pFormMain = pGraphOriginal.pFormMain;

        // The grid bounds must be set before any node or edge is added to it in the loops below.
        pCubicConstruction.Set( pNodeCenter.Xgeo - Radius, pNodeCenter.Xgeo + Radius,
                                pNodeCenter.Ygeo - Radius, pNodeCenter.Ygeo + Radius );

        for( i=0; i< pGraphOriginal.pNodes.Count; i++ )
        {
            if( pGraphOriginal.pNodes[i].bWhetherThisInsideSquare(Xc, Yc, Radius) )
            {
                // Each copy is built for this graph, added to pNodes and also placed in the grid
                // so that Draw can find it.
                pNodeNew = pGraphOriginal.pNodes[i].MakeCopyForAnotherGraph( this );
                AddNode( pNodeNew );
                pCubicConstruction.AddNode( pNodeNew );

                // The two lists stay parallel: position i in the original list and position i in
                // the new list refer to the same node, which is how edge ends are mapped to their
                // copies below.
                pListOfOriginalNodes.Add(pGraphOriginal.pNodes[i]);
                pListOfNewNodes.Add(pNodeNew);
            }
        }

        pProgresserForm.SetMaxPosition( pNodes.Count );

        for( i=0; i< pListOfOriginalNodes.Count;  i++ )
        {
            pNodeOriginal = pListOfOriginalNodes[i];

            for( j=0; j<pNodeOriginal.pOutEdges.Count;  j++ )
            {
                pProgresserForm.SetPosition( i );

                // IndexOf is a linear search, so copying edges costs roughly edges times kept
                // nodes. A result of -1 means the edge ends outside the kept set, and the edge is
                // skipped.
                if( ( (ii = pListOfOriginalNodes.IndexOf(pNodeOriginal.pOutEdges[j].pNodeEnd)) ) != -1 )
                {
                    pEdgeNew                    = AddEdge( pListOfNewNodes[i], pListOfNewNodes[ii] );
                    // Only the attributes listed here are carried over. StreetType, bLpermit and
                    // bRpermit are not copied in this method.
                    pEdgeNew.Length             = pNodeOriginal.pOutEdges[j].Length;
                    pEdgeNew.Cost               = pNodeOriginal.pOutEdges[j].Cost;
                    pEdgeNew.StreetE            = pNodeOriginal.pOutEdges[j].StreetE;
                    pEdgeNew.StreetH            = pNodeOriginal.pOutEdges[j].StreetH;
                    pEdgeNew.MaxLat             = pNodeOriginal.pOutEdges[j].MaxLat;
                    pEdgeNew.MinLat             = pNodeOriginal.pOutEdges[j].MinLat;
                    pEdgeNew.MaxLon             = pNodeOriginal.pOutEdges[j].MaxLon;
                    pEdgeNew.MinLon             = pNodeOriginal.pOutEdges[j].MinLon;
                    pEdgeNew.PPFree             = pNodeOriginal.pOutEdges[j].PPFree;
                    pEdgeNew.PP                 = pNodeOriginal.pOutEdges[j].PP;
                    pEdgeNew.ObjectID           = pNodeOriginal.pOutEdges[j].ObjectID;

                    pCubicConstruction.AddEdge( pEdgeNew );
                }
            }
        }

        pProgresserForm.Dispose();
    }

    /// <summary>
    /// A graph counts as ready once it has at least one node and at least one edge; connectivity is
    /// not checked.
    /// </summary>
    public bool bWhetherGraphIsReady()
    {
        if( pNodes.Count != 0 && pEdges.Count != 0 ) return true;
        return false;
    }

    /// <summary>
    /// Deletes every edge touching the node, then the node itself. Because DeleteEdge shrinks
    /// pEdges, the scan restarts from the beginning after each deletion and stops when a full pass
    /// finds no touching edge. For example, a node with three edges takes four passes.
    /// </summary>
    public void DeleteNode( tNode pNodeToDelete )
    {
        bool bEdgeDeleted;

        for( ;; )
        {
            bEdgeDeleted = false;

            for( int i=0; i<pEdges.Count; i++ )
                if( pEdges[i].bIsNodeInside(pNodeToDelete ) )
                {
                    DeleteEdge( pEdges[i] );
                    bEdgeDeleted = true;
                    break;
                }

            if( !bEdgeDeleted ) break;
	    }

        pNodes.Remove( pNodeToDelete );
    }

    /// <summary>
    /// Every node, not only the two ends, is asked to drop the edge from its lists. The edge leaves
    /// pEdges only after that.
    /// </summary>
    public void DeleteEdge( tEdge pEdgeToDelete )
    {
        for( int i=0; i<pNodes.Count; i++ )
            pNodes[i].RemoveEdgeFromList( pEdgeToDelete );

        pEdges.Remove( pEdgeToDelete );
    }

    /// <summary>
    /// Finds the node closest to screen position (w, h). Squared distances are compared so that
    /// only one square root is taken, at the end. An empty graph gives null with a distance of 0.
    /// On a tie the earlier node in pNodes wins, since only a strictly smaller distance replaces
    /// the best so far.
    /// </summary>
    public tNode GetNearestNode( int w, int h, out double DistMinOut )
    {
        double Dist;
        // CONST.EMPTY marks that no distance has been recorded yet, so the first node is always
        // accepted.
        double DistMin =  CONST.EMPTY;
        tNode pNodeOut = null;

        if( pNodes.Count == 0 )
        {
            DistMinOut = 0.0;
            return pNodeOut;
	    }

        for( int i=0; i<pNodes.Count; i++ )
        {
            Dist = Math.Pow( pNodes[i].w - w, 2 ) + Math.Pow( pNodes[i].h - h, 2 );

            if( DistMin == CONST.EMPTY || Dist < DistMin )
            {
                pNodeOut = pNodes[i];
                DistMin = Dist;
            }
        }

        DistMinOut = Math.Sqrt( DistMin );

        return pNodeOut;
    }


    /// <summary>
    /// Same scan as GetNearestNode, but over edges, using geo coordinates and each edge's
    /// GetDistance. The reported distance is the square root of the smallest GetDistance value. An
    /// empty edge list gives null and 0.
    /// </summary>
    public tEdge GetNearestEdge( double Xp, double Yp, out double DistMinOut ) 
    {
        double Dist;
        double DistMin =  CONST.EMPTY;
        tEdge pEdgeOut = null;

        if( pEdges.Count == 0 ) 
        {
            DistMinOut = 0.0;
            return pEdgeOut;
	    }

        for( int i=0; i<pEdges.Count; i++ )
        {
            Dist = pEdges[i].GetDistance( Xp, Yp );

            if( DistMin == CONST.EMPTY || Dist < DistMin )
            {
                pEdgeOut = pEdges[i];
                DistMin = Dist;
            }
        }

        DistMinOut = Math.Sqrt( DistMin );

        return pEdgeOut;
    }

    /// <summary>
    /// Every edge gets the length chosen by its own SetLengthDefault, overwriting lengths read from
    /// the edge file.
    /// </summary>
    public void AssignDefaultLengthToAllEdges()
    {
        for( int i=0; i<pEdges.Count; i++ )
            pEdges[i].SetLengthDefault();
    }

    /// <summary>
    /// Returns true only when exactly one node has the origin style; for example, zero or two
    /// origins give false. The destination count is gathered in the loop, but the result depends
    /// only on the origin count.
    /// </summary>
    public bool bCheckOriginAndDestinationDefined()
    {
        int NumberOfOrigin          = 0;
        int NumberOfDestinations    = 0;

        for( int i=0; i<pNodes.Count; i++ )
        {
            if( pNodes[i].Style == CONST.ORIGIN_NODE )          NumberOfOrigin++;
            else
            if( pNodes[i].Style == CONST.DESTINATION_NODE )     NumberOfDestinations++;
        }

        if( NumberOfOrigin == 1 ) return true;
        else return false;
    }

    /// <summary>
    /// Returns the first origin-styled node in pNodes order, or null when there is none. GetOrigin
    /// below does the same thing.
    /// </summary>
    public tNode GetOriginNode()
    {
        for( int i=0; i< pNodes.Count; i++ )
            if( pNodes[i].Style == CONST.ORIGIN_NODE ) return pNodes[i];

        return null;
    }

    /// <summary>
    /// Binary search over pNodes by numeric NodeID, valid only while pNodes is sorted ascending, as
    /// Arrange_pNodesByNodeID leaves it. Example with IDs 1,3,5,7,9 looking for 4: L=0 and R=4; M=2
    /// gives 5 &gt; 4, so R=2; M=1 gives 3 &lt; 4, so L=1; now R-L=1 and the method returns null.
    /// </summary>
    public tNode GetNodeWithThisNodeID( string _NodeID )
    {
        int L   = 0;
        int R   = pNodes.Count - 1;
        int M;

        // Both the argument and the stored IDs are compared as integers, so "007" finds the node
        // with ID "7". A non-numeric argument makes Convert.ToInt32 throw.
        int NodeID = Convert.ToInt32(_NodeID);
        int ValuedNodeID;

        if( pNodes.Count == 0 ) return null;

        // The two ends are tested first because the loop below only ever inspects positions
        // strictly between L and R.
        if( Convert.ToInt32(pNodes[0].NodeID) == NodeID ) return pNodes[0];
        if( Convert.ToInt32(pNodes[pNodes.Count-1].NodeID) == NodeID ) return pNodes[pNodes.Count-1];

        // The loop keeps the target strictly between positions L and R. It stops when they are
        // adjacent, which means the ID is absent.
        while( R-L > 1 ) 
        {
            M = (L+R)/2;

            ValuedNodeID = Convert.ToInt32( pNodes[M].NodeID );

            if( NodeID > ValuedNodeID) L = M;
            else if( NodeID < ValuedNodeID ) R = M;
	        else return pNodes[M];
        }

        return null;

    }

    /// <summary>
    /// True only if every node passes its own bNodeControl check. The first failing node stops the
    /// scan, and an empty graph gives true.
    /// </summary>
    public bool bNodeControl()
    {
        for( int i=0; i<pNodes.Count; i++ ) 
        {
            if( !pNodes[i].bNodeControl() ) return false;
        }

        return true;
    }

    /// <summary>
    /// Always returns the whole grid, cells 0..Imax-1 and 0..Jmax-1, whatever part of the map is
    /// visible.
    /// </summary>
    public void GetScreenCubicDimensions( out int IcubMin, out int IcubMax, out int JcubMin, out int JcubMax )
    {
        IcubMin = 0;
        IcubMax = pCubicConstruction.Imax - 1;

        JcubMin = 0;
        JcubMax = pCubicConstruction.Jmax - 1;
    }

    /// <summary>
    /// Draws what the grid holds and reports the mode used. It returns 0 without drawing when no
    /// main form is attached. Large graphs get a thinned node-only drawing; otherwise edges are
    /// drawn in two passes and nodes are drawn last.
    /// </summary>
    public int Draw( Graphics Gr, Color ColorOfNodes, Color ColorOfEdges )
    {
        int IcubMin, IcubMax, JcubMin, JcubMax;
        int DecimationComponent = 1;

        tNode pNode;
        tEdge pEdge;

        int i, j, k, NumberOfNodes;

        if( pFormMain == null ) return 0;
 
 
        GetScreenCubicDimensions( out IcubMin, out IcubMax, out JcubMin, out JcubMax );
        NumberOfNodes = GetAmountOfNodesInside( IcubMin, IcubMax, JcubMin, JcubMax );
 
        // Above 3000 nodes, only every DecimationComponent-th node of each cell is drawn and no
        // edges are drawn. For example, 4500 nodes gives (int)4.5 = 4, so nodes 0, 4, 8 and so on
        // are drawn in each cell.
        if( NumberOfNodes > 3000 ) 
        {
            DecimationComponent = (int)(NumberOfNodes/1000.0);
        
            for( i=IcubMin;  i<= IcubMax; i++ ) 
                for( j=JcubMin; j<=JcubMax; j++ )
                {
                    for( k=0; k<pCubicConstruction.pCubics[i,j].pNodes.Count;  k+=DecimationComponent) 
                    { 
                        pNode = pCubicConstruction.pCubics[i,j].pNodes[k];

 
                        pNode.Draw( Gr, ColorOfNodes, false, false, pFormMain.bDrawNodeID, false );
                    }
                }
        
            return CONST.REDUCED_MODE;
        }

        // First pass: every edge that is not a main road.
        for( i=IcubMin;  i<= IcubMax; i++ ) 
            for( j=JcubMin; j<=JcubMax; j++ )
            {
                for( k=0; k<pCubicConstruction.pCubics[i,j].pEdges.Count; k++ ) 
                { 
                    pEdge = pCubicConstruction.pCubics[i,j].pEdges[k];

                    // Main-road edges are skipped here and drawn in the next pass, so they lie on
                    // top of the other streets. The edge returned by GetCurrentEdge is drawn once
                    // with the highlight flag and then once more by the ordinary call below.
                    if( pEdge.StreetType == CONST.STREET_TYPE_MAIN_ROAD) continue;
                    else if( pEdge == pFormMain.GetCurrentEdge() ) pEdge.Draw(Gr, ColorOfEdges, true);

                    pEdge.Draw(Gr, ColorOfEdges, false);
                }
            }

        // Second pass: main-road edges only, with the same handling of the current edge.
        for( i=IcubMin;  i<= IcubMax; i++ ) 
            for( j=JcubMin;j<=JcubMax; j++ )
            {
                for( k=0; k<pCubicConstruction.pCubics[i,j].pEdges.Count; k++ ) 
                { 
                    pEdge = pCubicConstruction.pCubics[i,j].pEdges[k];

                    if( pEdge.StreetType != CONST.STREET_TYPE_MAIN_ROAD) continue;
                    else if( pEdge == pFormMain.GetCurrentEdge() ) pEdge.Draw( Gr, ColorOfEdges, true );

                    pEdge.Draw( Gr, ColorOfEdges, false );
                }
            }

        // Nodes are drawn after all edges so that they are not covered by lines.
        for( i=IcubMin;  i<= IcubMax; i++ ) 
            for( j=JcubMin; j<=JcubMax; j++ )
            {
                for( k=0; k<pCubicConstruction.pCubics[i,j].pNodes.Count;  k++ ) 
                { 
                    pNode = pCubicConstruction.pCubics[i,j].pNodes[k];

                    pNode.Draw( Gr, ColorOfNodes, false, false, pFormMain.bDrawNodeID, false );
                }
            }

        return CONST.NORMAL_MODE;
    }

    /// <summary>
    /// Multi-source shortest-tree search. Every node styled as origin starts at zero and joins the
    /// wave list; all other nodes start undefined. Each round picks the best unvisited wave node by
    /// the chosen criterion, lets it Process its edges under AccumLenghtLimitation, marks it
    /// visited and fixes its tree edge. The results stay on the nodes (Accum* values) and the edges
    /// (bSTmember).
    /// </summary>
    public void MakeDijkstra( int WhatIsCriteria, double AccumLenghtLimitation )
    {
        int ResultNextNodeSelection;

        // The wave list is emptied so that nodes from an earlier search cannot be selected again.
        pListOfNodesUnderWave.Clear();
        _bSTmade = false;
        
        // Inicializarea nodurilor cu valorile default
        for( int i=0; i<pNodes.Count; i++ )
        {
            // Origin nodes are the sources. Several origins are allowed, and each starts with all
            // four accumulators at zero.
            if( pNodes[i].Style == CONST.ORIGIN_NODE )
            {
                pNodes[i].AccumLength   = 0.0;
                pNodes[i].AccumCost     = 0.0;
                pNodes[i].AccumPPFree   = 0.0;
                pNodes[i].AccumPP       = 0.0;

                pListOfNodesUnderWave.Add( pNodes[i] );
            }
            else
            {
                // CONST.UNDEFINED marks a node that is not reached yet. SelectActiveNode reports a
                // blind alley when the best remaining candidate still carries this value.
                pNodes[i].AccumLength   = CONST.UNDEFINED;
                pNodes[i].AccumCost     = CONST.UNDEFINED;
                pNodes[i].AccumPPFree   = CONST.UNDEFINED;
                pNodes[i].AccumPP       = CONST.UNDEFINED;
            }

            // Clearing the visited flag and the candidate edge removes any trace of the previous
            // search.
            pNodes[i].bVisited    = false;
            pNodes[i].pEdgeCandidate  = null;
	    }

        // inicializarea muchiilor cu valoriile default
        for( int i=0; i<pEdges.Count; i++ )
        {
            // Tree membership from the previous run is wiped before the new tree is marked.
            pEdges[i].bSTmember  = false;
        }
        pListOfST_EdgesSequence.Clear();

        // Arborele minimal
        while( ( ResultNextNodeSelection = SelectActiveNode( out pNodeActive, WhatIsCriteria ) ) == CONST.CONTINUE )
        {
            // The node is marked visited only after Process, and before EstablishST_Edge; the
            // visited flag is what keeps SelectActiveNode from choosing it again.
            pNodeActive.Process( WhatIsCriteria, AccumLenghtLimitation );

            pNodeActive.bVisited = true;

            pNodeActive.EstablishST_Edge();
        }

        // The flag ends true whether the loop stopped with FINISH or with BLIND_ALLEY.
        if( ResultNextNodeSelection == CONST.FINISH ) _bSTmade = true;
        else
        {
            _bSTmade = true;
        }
    }

    /// <summary>
    /// Same setup and loop as MakeDijkstra, except that each active node runs ProcessSeptember,
    /// which also receives the seed node and the radius.
    /// </summary>
    public void MakeDijkstraSeptember( int WhatIsCriteria, double AccumLenghtLimitation, tNode pNodeSeed, double Radius )
    {
        int ResultNextNodeSelection;

        pListOfNodesUnderWave.Clear();
        _bSTmade = false;
        
        // Inicializarea nodurilor cu valorile default
        for( int i=0; i<pNodes.Count; i++ )
        {
            if( pNodes[i].Style == CONST.ORIGIN_NODE )
            {
                pNodes[i].AccumLength   = 0.0;
                pNodes[i].AccumCost     = 0.0;
                pNodes[i].AccumPPFree   = 0.0;
                pNodes[i].AccumPP       = 0.0;

                pListOfNodesUnderWave.Add( pNodes[i] );
            }
            else
            {
                pNodes[i].AccumLength   = CONST.UNDEFINED;
                pNodes[i].AccumCost     = CONST.UNDEFINED;
                pNodes[i].AccumPPFree   = CONST.UNDEFINED;
                pNodes[i].AccumPP       = CONST.UNDEFINED;
            }

            pNodes[i].bVisited    = false;
            pNodes[i].pEdgeCandidate  = null;
	    }

        // inicializarea muchiilor cu valoriile default
        for( int i=0; i<pEdges.Count; i++ )
        {
            pEdges[i].bSTmember  = false;
        }
        pListOfST_EdgesSequence.Clear();

        // Arborele minimal
        while( ( ResultNextNodeSelection = SelectActiveNode( out pNodeActive, WhatIsCriteria ) ) == CONST.CONTINUE )
        {
            pNodeActive.ProcessSeptember( WhatIsCriteria, AccumLenghtLimitation, pNodeSeed, Radius );

            pNodeActive.bVisited = true;

            pNodeActive.EstablishST_Edge();
        }

        if( ResultNextNodeSelection == CONST.FINISH ) _bSTmade = true;
        else
        {
            _bSTmade = true;
        }
    }



    /// <summary>
    /// Single-source search from pNode0, whatever the node styles are, that stops early. It returns
    /// a path as soon as pNode1 becomes active, or as soon as an active node reached through a tree
    /// edge already carries multipaths. These early returns leave bSTmade false. It returns null
    /// only when the search runs out of candidates without either event.
    /// </summary>
    public tPath MakeDijkstraForMultiPath( int WhatIsCriteria, double AccumLenghtLimitation, tNode pNode0, tNode pNode1 )
    {
        int ResultNextNodeSelection;
        tEdge pEdgeNew;
        tPath pPath = null;

        pListOfNodesUnderWave.Clear();
        _bSTmade = false;
        
        // Inicializarea nodurilor cu valorile default
        for( int i=0; i<pNodes.Count; i++ )
        {
            
            // Unlike MakeDijkstra, every node is reset to undefined, including origin-styled ones,
            // so only pNode0 starts the wave.
            pNodes[i].AccumLength   = CONST.UNDEFINED;
            pNodes[i].AccumCost     = CONST.UNDEFINED;
            pNodes[i].AccumPPFree   = CONST.UNDEFINED;
            pNodes[i].AccumPP       = CONST.UNDEFINED;

            pNodes[i].bVisited    = false;
            pNodes[i].pEdgeCandidate  = null;
	    }

        pNode0.AccumLength   = 0.0;
        pNode0.AccumCost     = 0.0;
        pNode0.AccumPPFree   = 0.0;
        pNode0.AccumPP       = 0.0;

        pListOfNodesUnderWave.Add( pNode0 );

        // inicializarea muchiilor cu valoriile default
        for( int i=0; i<pEdges.Count; i++ )
        {
            pEdges[i].bSTmember  = false;
        }
        pListOfST_EdgesSequence.Clear();

        // Arborele minimal
        while( ( ResultNextNodeSelection = SelectActiveNode( out pNodeActive, WhatIsCriteria ) ) == CONST.CONTINUE )
        {
            pNodeActive.Process( WhatIsCriteria, AccumLenghtLimitation );

            pNodeActive.bVisited = true;

            pEdgeNew = pNodeActive.EstablishST_Edge();

            // Reaching the target ends the search at once. When no tree edge was established for
            // the target, an empty tPath is returned rather than null.
            if( pNodeActive == pNode1 ) 
            {
                pPath = new tPath();

                if( pEdgeNew != null ) pPath.SetByFinalEdgeAndStartNode( pEdgeNew, pNode1 );

                return pPath;
            }

            // Reaching a node that already has stored multipaths also ends the search; the path is
            // then built from the edge that led here, with pNode1 passed as the second argument.
            if( pEdgeNew != null && pNodeActive.pListOfMultipaths.Count > 0 )
            {
                pPath = new tPath();
                
                pPath.SetByFinalEdgeAndStartNode( pEdgeNew, pNode1 );                

                return pPath;
            }
        }

        if( ResultNextNodeSelection == CONST.FINISH ) _bSTmade = true;
        else
        {
            _bSTmade = true;
        }

        return null;
    }

    /// <summary>
    /// Returns the first out-edge not yet marked bMultiPathEngaged, taken from the first node in
    /// pNodes order that has a non-empty multipath list. It returns null when every such edge is
    /// engaged or no node has multipaths.
    /// </summary>
    public tEdge GetEdgeForMultipath()
    {
        tEdge pEdge;

        for( int i=0; i<pNodes.Count; i++ )
        {
            if( pNodes[i].pListOfMultipaths.Count == 0 ) continue;

            for( int j=0; j<pNodes[i].pOutEdges.Count; j++ )
                if( !(pEdge = pNodes[i].pOutEdges[j]).bMultiPathEngaged ) return pEdge;
        }

        return null;
    }
        

    /// <summary>
    /// Fills pPath with the tree path from pNodeStart to pNodeFinish after a full MakeDijkstra run.
    /// pPath is cleared first and stays empty when either node is missing or the finish is not
    /// reached.
    /// </summary>
    public void FindPath( tNode pNodeStart, tNode pNodeFinish, int WhatIsCriteria, double AccumLenghtLimitation, List<tEdge> pPath )
    {
        bool bFlagStart         = false;
        bool bFlagFinish        = false;
        tEdge pEdgeWithMinPPFree   = null;

        pPath.Clear();

        // Every node's Style is overwritten so that pNodeStart is the only origin; this happens
        // even if the method then returns early.
        for( int i=0; i<pNodes.Count; i++ ) 
        {
            if( pNodes[i] == pNodeStart ) 
            {
                pNodes[i].Style = CONST.ORIGIN_NODE;
                bFlagStart     = true;
            }
            else pNodes[i].Style = CONST.COMMON_NODE;

            if( pNodes[i] == pNodeFinish ) bFlagFinish = true;
        }

        // Both nodes must belong to pNodes; otherwise no search runs.
        if( !bFlagStart || !bFlagFinish ) return;

        MakeDijkstra( WhatIsCriteria, AccumLenghtLimitation );

        // The first in-edge of the finish flagged as a tree member is the edge the tree used to
        // reach it. If none is flagged, the finish was not reached.
        for( int i=0; i<pNodeFinish.pInEdges.Count; i++ )
            if( pNodeFinish.pInEdges[i].bSTmember ) 
            {
                pEdgeWithMinPPFree = pNodeFinish.pInEdges[i];
                break;
            }

        if( pEdgeWithMinPPFree == null ) return;

        // The chosen tree edge fills pPath through its GetPath.
        pEdgeWithMinPPFree.GetPath( pPath );

    }

    /// <summary>
    /// Picks the next node by a linear scan of the wave list, skipping visited nodes, so each round
    /// costs the size of that list. It returns CONTINUE with a node, BLIND_ALLEY when the best
    /// candidate is still undefined, or FINISH when no unvisited node is left.
    /// </summary>
    int SelectActiveNode( out tNode pActiveNode, int WhatIsCriteria )
    {
        double MinCrit = 0.0;
        tNode pNodeCandidate = null;
        tNode pNodeCurrent = null;

        for( int i=0; i<pListOfNodesUnderWave.Count; i++ )
        {
            pNodeCurrent = pListOfNodesUnderWave[i];

            if( pNodeCurrent.bVisited ) continue;
            
            // Only a strictly smaller accumulated value replaces the candidate, so ties go to the
            // earlier entry in the list. With a criterion other than length or cost, the first
            // unvisited node is kept.
            if( pNodeCandidate == null || ( (WhatIsCriteria == CONST.LENGTH_CRITERIA && pNodeCurrent.AccumLength < pNodeCandidate.AccumLength) || (WhatIsCriteria == CONST.COST_CRITERIA && pNodeCurrent.AccumCost < pNodeCandidate.AccumCost ) ) ) pNodeCandidate = pNodeCurrent; 

            // MinCrit always holds the current candidate's value: AccumLength for the length
            // criterion, and AccumCost for anything else.
            MinCrit = ( WhatIsCriteria == CONST.LENGTH_CRITERIA ) ? pNodeCandidate.AccumLength : pNodeCandidate.AccumCost;

        }

        // A candidate with a defined value means the search goes on. A candidate that is still
        // undefined means the remaining wave is unreachable. No candidate at all means every wave
        // node is done.
        if( pNodeCandidate != null && MinCrit != CONST.UNDEFINED )
        {
            pActiveNode = pNodeCandidate;
            return CONST.CONTINUE;
	    }
        else
            if( pNodeCandidate != null && MinCrit == CONST.UNDEFINED )
            {
                pActiveNode = null;
                return CONST.BLIND_ALLEY;
	        }
            else
            {
                pActiveNode = null;
                return CONST.FINISH;
            }
    }

    /// <summary>
    /// For every node that has at least one out-edge, runs a cost-criterion search from that node
    /// alone and writes one row per tree edge, in the order those edges appear in
    /// pListOfST_EdgesSequence after the run.
    /// </summary>
    public void ExportAllSpanningTreesInCSV( StreamWriter pStreamWriter, tNode pNodeSubGraphCenter, double AccumLengthLimitation )
    {
        tEdge pEdge;
        List<tNode> ListOfNodesWithOutcomingEdges = new List<tNode>();
        // Nodes with no out-edges are left out because no search from them can leave the node.
        GetListOfNodesWithOutcomingEdges( ListOfNodesWithOutcomingEdges );

        // The header names eleven columns, and each data row below writes eleven values.
        pStreamWriter.WriteLine("DNODE,FNODE0,Step_ID,CurrentFNode_ID,Accum_Length_CurrentFNode,Accum_Cost_CurrentFNode,Accumulated_Parking_CurrentFNode,NextNode_ID,Accum_Length_NextNode,Accumu_Cost_NextNode,Accumulated_Parking_NextNode");

        for( int i=0; i<ListOfNodesWithOutcomingEdges.Count; i++ )
        {
            // SetOrigin rewrites every node's Style, so after the export the last processed node
            // remains the only origin.
            SetOrigin( ListOfNodesWithOutcomingEdges[i] );

            MakeDijkstra( CONST.COST_CRITERIA, AccumLengthLimitation );

            for( int j=0; j<pListOfST_EdgesSequence.Count; j++ )
            {
                pEdge = pListOfST_EdgesSequence[j];

                // Numbers are rounded to two decimals and written with the invariant culture, so
                // they always use a dot, whatever DecimalDelimeterType is. The extra spaces after
                // the step number and after the start node's parking value are written into the
                // file as part of the text.
                pStreamWriter.WriteLine(
                    pNodeSubGraphCenter.NodeID + "," +
                    ListOfNodesWithOutcomingEdges[i].NodeID +  ","  +    
                    (j+1).ToString() + ",   " +
                    pEdge.pNodeBeg.NodeID + "," + COMMON.MyRound(pEdge.pNodeBeg.AccumLength,2).ToString(CultureInfo.InvariantCulture) + "," + COMMON.MyRound(pEdge.pNodeBeg.AccumCost,2).ToString(CultureInfo.InvariantCulture) + "," + 
                    COMMON.MyRound(pEdge.pNodeBeg.AccumPPFree,2).ToString(CultureInfo.InvariantCulture) + ",        " + 
                    pEdge.pNodeEnd.NodeID + "," + COMMON.MyRound(pEdge.pNodeEnd.AccumLength,2).ToString(CultureInfo.InvariantCulture) + "," + 
                    COMMON.MyRound(pEdge.pNodeEnd.AccumCost,2).ToString(CultureInfo.InvariantCulture) + "," + 
                    COMMON.MyRound(pEdge.pNodeEnd.AccumPPFree,2).ToString(CultureInfo.InvariantCulture) 
                    );
            }
        }    
    }

    /// <summary>
    /// For each node with out-edges, runs a cost-criterion search from it. It then writes either
    /// every reachable node's path or only the path with the largest total PPFree, one row per
    /// edge. A progress window tracks the origins processed.
    /// </summary>
    public void ExportFinalSpanningTreesInCSV( StreamWriter pStreamWriter, tNode pNodeSubGraphCenter, double AccumLengthLimitation, bool bOnlyBestPath )
    {
        List<tNode> ListOfNodesWithOutcomingEdges   = new List<tNode>();
        List<tEdge> pPathMember                     = new List<tEdge>();

        string SubGraphID       = pNodeSubGraphCenter.NodeID;
        string PathID;
        string strRouteType     = "Optimal";
        string strRouteID;
        string fNodeID;
        string Node_1ID;
        string strAmountOfEdges;
        string StepID;
        string strAngle;
        string ToParkingAccumulatedLength;
        string ToParkingAccumulatedCost;
        string ToParkingPP;
        string ToParkingPPFree;
        string EdgeObjectID;

        double Angle;
        double PPFreeRoute;
        double PPFreeRouteMax;

        int iBestRoute;

        // RouteID keeps counting across all origins, so every route in the file gets a distinct
        // number.
        int RouteID = 1;

        ProgresserForm pProgresserForm = new ProgresserForm();
        pProgresserForm.Visible = true;


        GetListOfNodesWithOutcomingEdges( ListOfNodesWithOutcomingEdges );
        pProgresserForm.SetMaxPosition( ListOfNodesWithOutcomingEdges.Count );

        // The header lists fourteen names, and the spaces inside it are written as-is; each row
        // below writes fourteen values.
        pStreamWriter.WriteLine("DNODE,FNODE0,RouteType,Route_ID,NODE1,NN,     Number, Node_ID, LINK, Angle, AccumLength, AccumCost, AccumPP, AccumPPFree");

        for( int i=0; i<ListOfNodesWithOutcomingEdges.Count; i++ ) 
        {
            pProgresserForm.SetPosition( i );

            SetOrigin( ListOfNodesWithOutcomingEdges[i] );
            fNodeID = ListOfNodesWithOutcomingEdges[i].NodeID;

            MakeDijkstra( CONST.COST_CRITERIA, AccumLengthLimitation );

            if( !bOnlyBestPath )
            {

                for( int j=0; j<pNodes.Count; j++ ) 
                {
                        // bIsItReachable refills pPathMember with the path to node j; nodes it
                        // rejects produce no rows.
                        if( !pNodes[j].bIsItReachable( pPathMember ) ) continue;

                        PathID              = RouteID.ToString();
                        RouteID++;
                        strRouteID      = pNodes[j].NodeID;
                        strAmountOfEdges = pPathMember.Count.ToString();

                        // Walks pPathMember from its last element to its first, numbering steps
                        // from 1. For a three-edge path, steps 1, 2 and 3 come from positions 2, 1
                        // and 0.
                        for( int n=pPathMember.Count-1,  k=1;  n>=0;  n--,  k++ )
                        { 
                            // Each step's angle is taken against the next edge in the walk and
                            // converted from radians to degrees with one decimal. The final step,
                            // at position 0, gets 0.
                            if( n != 0 ) Angle = pPathMember[n].GetAngle( pPathMember[n-1] );
			                else Angle = 0.0;

                            strAngle        = COMMON.MyRound( Angle*180.0/Math.PI, 1 ).ToString(CultureInfo.InvariantCulture);

                            StepID                      = k.ToString();
                            Node_1ID                    = pPathMember[n].pNodeEnd.NodeID;
                            ToParkingAccumulatedLength  = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumLength, 2 ).ToString(CultureInfo.InvariantCulture);
                            ToParkingAccumulatedCost    = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumCost, 2 ).ToString(CultureInfo.InvariantCulture);
                            ToParkingPP                 = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumPP, 2 ).ToString(CultureInfo.InvariantCulture);
                            ToParkingPPFree             = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumPPFree, 2 ).ToString(CultureInfo.InvariantCulture);
                            EdgeObjectID                = pPathMember[n].ObjectID;


                            pStreamWriter.WriteLine( 
                                SubGraphID + "," +
                                fNodeID + "," +
                                strRouteType + "," +
                                PathID + "," +
                                strRouteID +  "," +
                                strAmountOfEdges + "," +
                                StepID + "," +
                                Node_1ID + "," +
                                EdgeObjectID + "," +
                                strAngle + "," +
                                ToParkingAccumulatedLength + "," +
                                ToParkingAccumulatedCost + "," +
                                ToParkingPP + "," +
                                ToParkingPPFree
                                );
                        }

                }
            }
            else
            {
                // iBestRoute stays -1 when no node is reachable, and then nothing is written for
                // this origin.
                iBestRoute = -1;
                PPFreeRouteMax = CONST.EMPTY;

                for( int j=0; j<pNodes.Count; j++ ) 
                {
                        if( !pNodes[j].bIsItReachable( pPathMember ) ) continue;

                        PPFreeRoute = COMMON.GetTotalPPFreeForPath( pPathMember );
                        // The best route has the largest total PPFree. Ties keep the earlier node,
                        // since only a strictly larger total replaces the best.
                        if( PPFreeRouteMax == CONST.EMPTY || PPFreeRoute > PPFreeRouteMax )
                        {
                            PPFreeRouteMax = PPFreeRoute;
                            iBestRoute     = j;
                        }
    
                }

                if( iBestRoute != -1 )
                {

                    // The call runs again because pPathMember now holds the last node checked, not
                    // the best one.
                    pNodes[iBestRoute].bIsItReachable( pPathMember );

                    PathID              = RouteID.ToString();
                    RouteID++;
                    strRouteID      = pNodes[iBestRoute].NodeID;
                    strAmountOfEdges = pPathMember.Count.ToString();

                    for( int n=pPathMember.Count-1,  k=1;  n>=0;  n--,  k++ )
                    { 
                        if( n != 0 ) Angle = pPathMember[n].GetAngle( pPathMember[n-1] );
			            else Angle = 0.0;

                        strAngle        = COMMON.MyRound( Angle*180.0/Math.PI, 1 ).ToString(CultureInfo.InvariantCulture);

                        StepID                      = k.ToString();
                        Node_1ID                    = pPathMember[n].pNodeEnd.NodeID;
                        ToParkingAccumulatedLength  = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumLength, 2 ).ToString(CultureInfo.InvariantCulture);
                        ToParkingAccumulatedCost    = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumCost, 2 ).ToString(CultureInfo.InvariantCulture);
                        ToParkingPP                 = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumPP, 2 ).ToString(CultureInfo.InvariantCulture);
                        ToParkingPPFree             = COMMON.MyRound( pPathMember[n].pNodeEnd.AccumPPFree, 2 ).ToString(CultureInfo.InvariantCulture);
                        EdgeObjectID                = pPathMember[n].ObjectID;


                        pStreamWriter.WriteLine( 
                            SubGraphID + "," +
                            fNodeID + "," +
                            strRouteType + "," +
                            PathID + "," +
                            strRouteID +  "," +
                            strAmountOfEdges + "," +
                            StepID + "," +
                            Node_1ID + "," +
                            EdgeObjectID + "," +
                            strAngle + "," +
                            ToParkingAccumulatedLength + "," +
                            ToParkingAccumulatedCost + "," +
                            ToParkingPP + "," +
                            ToParkingPPFree
                            );
                    }

                }
    
            }
        }    

        pProgresserForm.Dispose();
    }

    /// <summary>
    /// Reads the node file in two passes. The first pass only projects coordinates to find the
    /// bounding box, because the grid bounds must be set before any node is added to it. The second
    /// pass creates and stores the nodes. Any parse error throws out of the method. The method
    /// returns true whenever it completes.
    /// </summary>
    public bool bLoadNodesFromExcel( string FileName )
    {
        int Column_NodeID   = CONST.EMPTY;
        int Column_Latitude = CONST.EMPTY;
        int Column_Longitude= CONST.EMPTY;

        double Lat;
        double Lon;
        double Xgeo, Ygeo;

        double MinX         = CONST.EMPTY;
        double MaxX         = CONST.EMPTY;
        double MinY         = CONST.EMPTY;
        double MaxY         = CONST.EMPTY;

        StreamReader pReader;

        string[] strArrayOfStrings;
        string strCSVLine;

        tItm pItm = new tItm();

        // The finally block disposes whichever reader is current; the first reader is disposed
        // explicitly before the second pass opens a new one.
        pReader = new StreamReader( FileName );
        try
        {

        strCSVLine = pReader.ReadLine();

        if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
            strCSVLine = strCSVLine.Replace( ".", "," );

        // The header is split on any whitespace, while data rows below are split on tabs only.
        strArrayOfStrings = strCSVLine.Split();
        for( int i=0; i<strArrayOfStrings.Count(); i++ )
        {
            if( strArrayOfStrings[i] == "NODEID"    ) Column_NodeID     = i;
            if( strArrayOfStrings[i] == "Lat"       ) Column_Latitude   = i;
            if( strArrayOfStrings[i] == "Lon"       ) Column_Longitude  = i;
        }

        if( Column_NodeID == CONST.EMPTY || Column_Latitude == CONST.EMPTY || Column_Longitude == CONST.EMPTY )
            throw new Exception( "Heading should contain the fields: NODEID, Lat, Lon.");

        while( true )
        {

            try
            {
                // An OutOfMemoryException while reading ends the loop the same way the end of the
                // file does.
                if( (strCSVLine = pReader.ReadLine()) == null ) break;
	        }
            catch( System.OutOfMemoryException ex ) 
            {
                break; 
            }

            if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                strCSVLine = strCSVLine.Replace( ".", "," );

            strArrayOfStrings = strCSVLine.Split( '\t' );

            // Degrees become radians before GetItm projects them to Xgeo and Ygeo.
            Lat = Convert.ToDouble( strArrayOfStrings[Column_Latitude] )*Math.PI/180.0;
            Lon = Convert.ToDouble( strArrayOfStrings[Column_Longitude] )*Math.PI/180.0;

            pItm.GetItm( Lat, Lon, out Xgeo, out Ygeo );

            // CONST.EMPTY marks a bound that is not set yet, so the first row sets all four
            // bounds.
            if( MinX == CONST.EMPTY || Xgeo < MinX ) MinX = Xgeo; 
            if( MaxX == CONST.EMPTY || Xgeo > MaxX ) MaxX = Xgeo;
            if( MinY == CONST.EMPTY || Ygeo < MinY ) MinY = Ygeo;
            if( MaxY == CONST.EMPTY || Ygeo > MaxY ) MaxY = Ygeo;
        }
        // The grid is sized to the bounding box of all projected nodes before the second pass adds
        // them.
        pCubicConstruction.Set( MinX, MaxX, MinY, MaxY );

        pReader.Dispose();
        pReader = new StreamReader( FileName );

        // This reads the header again only to skip it; its text is not used.
        strCSVLine = pReader.ReadLine();

        if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
            strCSVLine = strCSVLine.Replace( ".", "," );

        while( true )
        {

            try
            {
                if( (strCSVLine = pReader.ReadLine()) == null ) break;
	        }
            catch( System.OutOfMemoryException ex ) 
            {
                break; 
            }

            if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                strCSVLine = strCSVLine.Replace( ".", "," );

            strArrayOfStrings = strCSVLine.Split( '\t' );

            tNode pNodeNew = new tNode( this, 0.0, 0.0, strArrayOfStrings[Column_NodeID] );

            Lat = Convert.ToDouble( strArrayOfStrings[Column_Latitude] )*Math.PI/180.0;
            Lon = Convert.ToDouble( strArrayOfStrings[Column_Longitude] )*Math.PI/180.0;

            // Coordinates are projected again here rather than kept from the first pass, and are
            // stored on the new node.
            pItm.GetItm( Lat, Lon, out Xgeo, out Ygeo );

            pNodeNew.Xgeo = Xgeo;
            pNodeNew.Ygeo = Ygeo;

            AddNode( pNodeNew );
            pCubicConstruction.AddNode( pNodeNew );
        }

        }
        finally
        {
            pReader.Dispose();
        }

        // Fits the view to the loaded nodes, which needs pFormMain to be set.
        InitialPositionAllNodesOnScreen();

        return true;
    }

    /// <summary>
    /// Checks that the first column of every data row holds strictly increasing integer IDs; the
    /// header is not searched for the NODEID column. The scan stops at the first ID that is not
    /// larger than the one before it. For example, 3, 5, 5 gives false because of the repeated 5.
    /// </summary>
    public bool bWhetherNodesAreArrangedInFile( string FileName )
    {
        int NodeID;
        int NodeIDPrevious          = CONST.EMPTY;

        string[] strArrayOfStrings;
        string strCSVLine;

        bool bSortedInFile          = true;

        StreamReader pReader;

        pReader             = new StreamReader( FileName );
        try
        {
        strCSVLine          = pReader.ReadLine();

        while( true )
        {
            try
            {
                if( (strCSVLine = pReader.ReadLine()) == null ) break;
	        }
            catch( System.OutOfMemoryException ex ) 
            {
                break; 
            }

            if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                strCSVLine = strCSVLine.Replace( ".", "," );

            strArrayOfStrings   = strCSVLine.Split( '\t' );

            NodeID              = Convert.ToInt32( strArrayOfStrings[0] );

            if( NodeIDPrevious == CONST.EMPTY || NodeID > NodeIDPrevious )
            {
                NodeIDPrevious = NodeID;
            }
            else
            {
                bSortedInFile   = false;
                break;
            }
        }

        }
        finally
        {
            pReader.Dispose();
        }

        return bSortedInFile;
    }

    /// <summary>
    /// Reads edge rows from a reader the caller owns; this method does not dispose it. Each row's
    /// FNODE and TNODE are found with the binary node lookup, so pNodes must already be sorted.
    /// After the loop, street parking totals are recomputed and every edge's reserve copy is
    /// stored.
    /// </summary>
    public void LoadEdgesFromExcel( StreamReader pStreamReader )
    {
        string strCSVLine;

        tNode pNodeBeg                      = null;
        tNode pNodeEnd                      = null;

        int Column_LINKID                   = CONST.EMPTY;
        int Column_FNODE                    = CONST.EMPTY;
        int Column_TNODE                    = CONST.EMPTY;
        int Column_StreetH                  = CONST.EMPTY;
        int Column_StreetE                  = CONST.EMPTY;
        int Column_Length                   = CONST.EMPTY;
        int Column_Cost                     = CONST.EMPTY;
        int Column_PP                       = CONST.EMPTY;
        int Column_PPFree                   = CONST.EMPTY;
        int Column_LPermit                  = CONST.EMPTY;
        int Column_RPermit                  = CONST.EMPTY;
        int Column_StreetType               = CONST.EMPTY;
        int Column_MinLat                   = CONST.EMPTY;
        int Column_MaxLat                   = CONST.EMPTY;
        int Column_MinLon                   = CONST.EMPTY;
        int Column_MaxLon                   = CONST.EMPTY;

        int StreetType;

        double Length                       = 0.0;
        double Cost                         = 0.0;
        double PP                           = 0.0;
        double PPFree                       = 0.0;
        bool   bLpermit                     = true;
        bool   bRpermit                     = true;

        string ObjectID;

        tEdge pEdge;

        strCSVLine                          = pStreamReader.ReadLine();


        if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                strCSVLine = strCSVLine.Replace( ".", "," );

        // The header is split on tabs here; header names are compared exactly, with no space
        // handling.
        string[] strArray = strCSVLine.Split( '\t' );

        for( int i=0; i<strArray.Count(); i++ )
        {
            if( strArray[i] == "LINKID"    ) Column_LINKID    = i;
            if( strArray[i] == "FNODE"     ) Column_FNODE     = i;
            if( strArray[i] == "TNODE"     ) Column_TNODE     = i;
            if( strArray[i] == "StreetH"   ) Column_StreetH   = i;
            if( strArray[i] == "StreetE"   ) Column_StreetE   = i;
            if( strArray[i] == "Length"    ) Column_Length    = i;
            if( strArray[i] == "Cost"      ) Column_Cost      = i;
            if( strArray[i] == "PP"        ) Column_PP        = i;
            if( strArray[i] == "PPFree"    ) Column_PPFree    = i;
            if( strArray[i] == "LPermit"   ) Column_LPermit   = i;
            if( strArray[i] == "RPermit"   ) Column_RPermit   = i;
            if( strArray[i] == "StreetType") Column_StreetType= i;
            if( strArray[i] == "MinLat")     Column_MinLat    = i;
            if( strArray[i] == "MaxLat")     Column_MaxLat    = i;
            if( strArray[i] == "MinLon")     Column_MinLon    = i;
            if( strArray[i] == "MaxLon")     Column_MaxLon    = i;
        }

        // StreetH and the four Lat/Lon bound columns are optional; the others must all be present,
        // or an exception is thrown before any row is read.
        if( Column_LINKID   == CONST.EMPTY || 
            Column_FNODE    == CONST.EMPTY ||
            Column_TNODE    == CONST.EMPTY ||
            Column_StreetE  == CONST.EMPTY ||
            Column_Length   == CONST.EMPTY ||
            Column_Cost     == CONST.EMPTY ||
            Column_PP       == CONST.EMPTY ||
            Column_PPFree   == CONST.EMPTY ||
            Column_LPermit  == CONST.EMPTY ||
            Column_RPermit  == CONST.EMPTY ||
            Column_StreetType == CONST.EMPTY )
            throw new Exception( "Heading should contain the fields: LINKID FNODE TNODE StreetE StreetType Length Cost\tPP PPFree LPermit RPermit.");

        while( true )
        {

            try
            {
                if( (strCSVLine = pStreamReader.ReadLine()) == null ) break;
	        }
            catch( System.OutOfMemoryException ex ) 
            {
                break; 
            }
            
            // Spaces in data rows become underscores, so a StreetType of "Main Road" matches
            // "Main_Road". The same change applies to LINKID and to the street name values.
            strCSVLine = strCSVLine.Replace( " ", "_" );

            if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                        strCSVLine = strCSVLine.Replace( ".", "," );

            strArray = strCSVLine.Split('\t');

            ObjectID    = strArray[Column_LINKID];
            pNodeBeg    = GetNodeWithThisNodeID(strArray[Column_FNODE]);
            pNodeEnd    = GetNodeWithThisNodeID(strArray[Column_TNODE]);

            Length      = Convert.ToDouble( strArray[Column_Length] );
            Cost        = Convert.ToDouble( strArray[Column_Cost] );
            PPFree      = Convert.ToDouble( strArray[Column_PPFree] );
            PP          = Convert.ToDouble( strArray[Column_PP] );

            // Only the value 1 grants a permit; any other integer means no permit.
            bLpermit    = Convert.ToInt32( strArray[Column_LPermit] ) == 1;
            bRpermit    = Convert.ToInt32( strArray[Column_RPermit] ) == 1;

            // Exactly three street types are accepted. No_Parking also clears both permits,
            // whatever the permit columns said, and any other text throws.
            if( strArray[Column_StreetType] == "Main_Road" ) StreetType = CONST.STREET_TYPE_MAIN_ROAD;
            else if( strArray[Column_StreetType] == "Secondary_Road" ) StreetType = CONST.STREET_TYPE_SECONDARY_ROAD;
            else if( strArray[Column_StreetType] == "No_Parking" ) 
            {
                StreetType = CONST.STREET_TYPE_NO_PARKING;
                bLpermit = false;
                bRpermit = false;
            }
            else throw new Exception( "Incorrect Street Type: " + strArray[Column_StreetType] );

            // The first link whose end node is not loaded stops the loading. Edges loaded before
            // it stay, and the steps after the loop still run.
            if( pNodeBeg == null || pNodeEnd == null) 
            {
                MessageBox.Show("Error: link " + ObjectID + " names a node that is not loaded");
                break;
            }
            
            pEdge           = AddEdge( pNodeBeg, pNodeEnd );
            pEdge.Length    = Length;
            pEdge.Cost      = Cost;
            pEdge.PPFree    = PPFree;
            pEdge.PP        = PP;
            pEdge.StreetE   = strArray[Column_StreetE];
            if( Column_StreetH != CONST.EMPTY ) pEdge.StreetH = strArray[Column_StreetH];
            if( Column_MinLat != CONST.EMPTY ) pEdge.MinLat = Convert.ToDouble( strArray[Column_MinLat] );
            if( Column_MaxLat != CONST.EMPTY ) pEdge.MaxLat = Convert.ToDouble( strArray[Column_MaxLat] );
            if( Column_MinLon != CONST.EMPTY ) pEdge.MinLon = Convert.ToDouble( strArray[Column_MinLon] );
            if( Column_MaxLon != CONST.EMPTY ) pEdge.MaxLon = Convert.ToDouble( strArray[Column_MaxLon] );
            pEdge.ObjectID  = ObjectID;
            pEdge.bLpermit = bLpermit;
            pEdge.bRpermit = bRpermit;
            pEdge.StreetType = StreetType;

            // The edge goes into the grid as well, so that Draw shows it.
            pCubicConstruction.AddEdge( pEdge );
        }

        // Parking totals and reserve copies are taken only after all edges are in place.
        CalculateAmountsOfStreetParkingsForAllGraph();
        StoreToReserveCopy();
    }

    /// <summary>
    /// Marks existing nodes as parking lots and stores their name, description and price. Every
    /// required header column must be present. A row whose NODEID matches no loaded node throws,
    /// and lots marked before that row stay marked.
    /// </summary>
    public bool bLoadLotsFromExcel( string FileName )
    {
        int Column_NodeID           = CONST.EMPTY;

        int Column_Latitude         = CONST.EMPTY;
        int Column_Longitude        = CONST.EMPTY;

        int Column_NameOfLot        = CONST.EMPTY;
        int Column_Description      = CONST.EMPTY;
        int Column_Price            = CONST.EMPTY;
        int Column_Capacity         = CONST.EMPTY;

        double Price;

        StreamReader pReader;

        string[] strArrayOfStrings;
        string strCSVLine;

        tNode pNode             = null;

 
        pReader             = new StreamReader( FileName );
        try
        {

        strCSVLine = pReader.ReadLine();

        if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                strCSVLine = strCSVLine.Replace( ".", "," );

        strArrayOfStrings = strCSVLine.Split( '\t' );
        for( int i=0; i<strArrayOfStrings.Count(); i++ )
        {
            if( strArrayOfStrings[i] == "NODEID"        ) Column_NodeID         = i;
            if( strArrayOfStrings[i] == "Lat"           ) Column_Latitude       = i;
            if( strArrayOfStrings[i] == "Lon"           ) Column_Longitude      = i;
            if( strArrayOfStrings[i] == "Name"          ) Column_NameOfLot      = i;
            if( strArrayOfStrings[i] == "Description"   ) Column_Description    = i;
            if( strArrayOfStrings[i] == "Price"         ) Column_Price          = i;
            if( strArrayOfStrings[i] == "Capacity"      ) Column_Capacity       = i;
        }

        // Lat and Lon must be in the header even though the rows below never read those columns.
        if( Column_NodeID       == CONST.EMPTY || 
            Column_Latitude     == CONST.EMPTY || 
            Column_Longitude    == CONST.EMPTY || 
            Column_NameOfLot    == CONST.EMPTY || 
            Column_Description  == CONST.EMPTY || 
            Column_Price        == CONST.EMPTY ||
            Column_Capacity     == CONST.EMPTY )
            throw new Exception( "Heading should contain the fields: NODEID\tLat\tLon\tName\tPrice\tDescription Capacity");

        while( true )
        {

            try
            {
                if( (strCSVLine = pReader.ReadLine()) == null ) break;
	        }
            catch( System.OutOfMemoryException ex ) 
            {
                break; 
            }

            if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                        strCSVLine = strCSVLine.Replace( ".", "," );

            strArrayOfStrings = strCSVLine.Split( '\t' );

            // The price is parsed before the node lookup, so a bad price throws even for an
            // unknown node.
            Price = Convert.ToDouble( strArrayOfStrings[Column_Price] );

            if( (pNode = GetNodeWithThisNodeID( strArrayOfStrings[Column_NodeID] )) != null )
            {
                pNode.bThisNodeIsLot = true;
                pNode.PriceOfLot     = Price;
                pNode.strName     = strArrayOfStrings[Column_NameOfLot];
                pNode.strDescription     = strArrayOfStrings[Column_Description];
                pNode.Capacity       = Convert.ToInt32(strArrayOfStrings[Column_Capacity]);
                pNode.Capacity       = 1;               
            }
            else throw new Exception ("Lot ID " + strArrayOfStrings[Column_NodeID] + ": No such Node");
        }

        }
        finally
        {
            pReader.Dispose();
        }

        return true;
    }

    /// <summary>
    /// Centres the view on the nodes' bounding box and picks a scale at which the box, enlarged by
    /// 10%, fits the picture box. It leaves the view unchanged when there are no nodes.
    /// </summary>
    void InitialPositionAllNodesOnScreen()
    {
        double MinX     = 0.0;
        double MaxX     = 0.0;
        double MinY     = 0.0;
        double MaxY     = 0.0;

        double dScaleX, dScaleY;

        if( pNodes.Count == 0 ) return;

        for( int i=0; i<pNodes.Count; i++ )
        {
            // If any node still has an EMPTY coordinate, the method returns without touching the
            // view.
            if( pNodes[i].Xgeo == CONST.EMPTY || pNodes[i].Ygeo == CONST.EMPTY ) return;

            if( i == 0 )
            {
                MinX = MaxX = pNodes[0].Xgeo;
                MinY = MaxY = pNodes[0].Ygeo;
            }

            MinX = Math.Min( MinX, pNodes[i].Xgeo );
            MaxX = Math.Max( MaxX, pNodes[i].Xgeo );
            MinY = Math.Min( MinY, pNodes[i].Ygeo );
            MaxY = Math.Max( MaxY, pNodes[i].Ygeo );
        }

        pFormMain.pScreenOrigin.SetOrigin( 0.5*(MaxX + MinX), 0.5*(MaxY + MinY), 0.0 );

        // Scale is map units per pixel. For example, a box 1000 units wide shown in a
        // 500-pixel-wide picture gives 1.1*1000/500 = 2.2.
        dScaleX = 1.1*(MaxX - MinX)/pFormMain.GetPictureBox1().Width;
        dScaleY = 1.1*(MaxY - MinY)/pFormMain.GetPictureBox1().Height;

        // The larger of the two scales is used, so the whole box fits in both directions.
        pFormMain.ScaleView = Math.Max( dScaleX, dScaleY );
    }

    /// <summary>
    /// Both output lists are cleared and then filled by linear scans, using each object's own
    /// bWhetherThisCloser test with the given point and radius.
    /// </summary>
    public void GetListsOfCloseNodesAndEdges( List<tNode> pListOfNodes, List<tEdge> pListOfEdges, double Xp, double Yp, double Radius )
    {
        pListOfNodes.Clear();
        pListOfEdges.Clear();

        for( int i=0; i<pNodes.Count; i++ )
            if( pNodes[i].bWhetherThisCloser( Xp, Yp, Radius ) ) pListOfNodes.Add( pNodes[i] );

        for( int i=0; i<pEdges.Count; i++ )
            if( pEdges[i].bWhetherThisCloser( Xp, Yp, Radius ) ) pListOfEdges.Add( pEdges[i] );        
    }

    /// <summary>
    /// Collects, in pNodes order, every node that has at least one out-edge; the export methods use
    /// this list as their set of origins.
    /// </summary>
    public void GetListOfNodesWithOutcomingEdges( List<tNode> pListOfOutcomingNodes )
    {
        pListOfOutcomingNodes.Clear();

        for( int i=0; i<pNodes.Count; i++ )
            if( pNodes[i].pOutEdges.Count != 0 ) pListOfOutcomingNodes.Add( pNodes[i] );

    }

    /// <summary>
    /// Makes the given node the only origin by resetting every other node to the common style; any
    /// destination styling is overwritten too.
    /// </summary>
    public void SetOrigin( tNode pNodeForOrigin )
    {
        for( int i=0; i<pNodes.Count; i++ ) pNodes[i].Style = CONST.COMMON_NODE;
        pNodeForOrigin.Style = CONST.ORIGIN_NODE;
    }

    public tNode GetOrigin()
    {
        for( int i=0; i<pNodes.Count; i++ ) 
            if( pNodes[i].Style == CONST.ORIGIN_NODE ) return pNodes[i];

        return null;
    }

    /// <summary>
    /// The output list is cleared first, then filled in pNodes order.
    /// </summary>
    public void GetListOfAllLots( List<tNode> pListOfAllLots )
    {
        pListOfAllLots.Clear();

        for( int i=0; i<pNodes.Count; i++ )
            if( pNodes[i].bThisNodeIsLot ) pListOfAllLots.Add( pNodes[i] );
    }

    public int AmountOfLots
    {
        get
        {
            int Count = 0;
            for( int i=0; i<pNodes.Count; i++ )
                if( pNodes[i].bThisNodeIsLot ) Count++;

            return Count;
        }
    }

    /// <summary>
    /// Each edge keeps its own reserve copy; RestoreFromReserveCopy below brings those values back
    /// edge by edge.
    /// </summary>
    public void StoreToReserveCopy()
    {
        for( int i=0; i<pEdges.Count; i++ )
            pEdges[i].StoreToReserveCopy();
    }

    public void RestoreFromReserveCopy()
    {
        for( int i=0; i<pEdges.Count; i++ )
            pEdges[i].RestoreFromReserveCopy();
    }

    /// <summary>
    /// Returns the edge with the smallest PPFree, the first one on ties, or null for an empty path.
    /// </summary>
    public tEdge GetEdgeOfPathWithMinimumPPFree( List<tEdge> pPath )
    {
        tEdge pEdgeWithMinPPFree = null;

        for( int i=0; i<pPath.Count; i++ )
        {
            if( pEdgeWithMinPPFree != null && pPath[i].PPFree >= pEdgeWithMinPPFree.PPFree ) continue;

            pEdgeWithMinPPFree = pPath[i];
        }

        return pEdgeWithMinPPFree;
    }


    /// <summary>
    /// Sums Length over each stored path and returns the smallest sum, with its index in iPathMin.
    /// Ties keep the first path. An empty list returns CONST.EMPTY with index -1.
    /// </summary>
    public double GetMinimumLenghtOfListOfPathes( out int iPathMin )
    {
        double DistMin          = CONST.EMPTY;
        double DistCurrent;
        List <tEdge> pPathCurrent;

        iPathMin = -1;

        if( pListOfPathes.Count == 0 ) return CONST.EMPTY;

        for( int i=0; i<pListOfPathes.Count; i++ )
        {
            pPathCurrent = pListOfPathes[i];

            DistCurrent  = 0.0;
            for( int j=0; j<pPathCurrent.Count; j++ )
                DistCurrent += pPathCurrent[j].Length;  

            if( DistMin != CONST.EMPTY && DistCurrent >= DistMin ) continue;

            iPathMin    = i;
            DistMin     = DistCurrent;
        }

        return DistMin;
    }

    /// <summary>
    /// Same scan as the length version, summing Cost instead.
    /// </summary>
    public double GetMinimumCostOfListOfPathes( out int iPathMin )
    {
        double CostMin          = CONST.EMPTY;
        double CostCurrent;
        List <tEdge> pPathCurrent;

        iPathMin = -1;

        if( pListOfPathes.Count == 0 ) return CONST.EMPTY;

        for( int i=0; i<pListOfPathes.Count; i++ )
        {
            pPathCurrent = pListOfPathes[i];

            CostCurrent  = 0.0;
            for( int j=0; j<pPathCurrent.Count; j++ )
                CostCurrent += pPathCurrent[j].Cost;  

            if( CostMin != CONST.EMPTY && CostCurrent >= CostMin ) continue;

            iPathMin    = i;
            CostMin     = CostCurrent;
        }

        return CostMin;
    }


    /// <summary>
    /// Sums PPFree over each path and keeps the largest. Only a strictly larger sum replaces the
    /// best, so ties keep the first path. An empty list returns CONST.EMPTY with index -1.
    /// </summary>
    public double GetMaximumPPFreeOfListOfPathes( out int iPathMax )
    {
        double PPFreeMax          = CONST.EMPTY;
        double PPFreeCurrent;
        List <tEdge> pPathCurrent;

        iPathMax = -1;

        if( pListOfPathes.Count == 0 ) return CONST.EMPTY;

        for( int i=0; i<pListOfPathes.Count; i++ )
        {
            pPathCurrent = pListOfPathes[i];

            PPFreeCurrent  = 0.0;
            for( int j=0; j<pPathCurrent.Count; j++ )
                PPFreeCurrent += pPathCurrent[j].PPFree;  

            if( PPFreeMax != CONST.EMPTY && PPFreeCurrent <= PPFreeMax ) continue;

            iPathMax    = i;
            PPFreeMax   = PPFreeCurrent;
        }

        return PPFreeMax;
    }

    /// <summary>
    /// Removes every stored path whose total Length exceeds the threshold; a path exactly at the
    /// threshold stays. After each removal the scan restarts from the first path.
    /// </summary>
    public void ExcludePathesWithLengthMoreThan( double LengthTresh )
    {
        double LengthOfPath          = CONST.EMPTY;
        List <tEdge> pPathCurrent;

        for( int i=0; i<pListOfPathes.Count; i++ )
        {
            pPathCurrent = pListOfPathes[i];

            LengthOfPath  = 0.0;
            for( int j=0; j<pPathCurrent.Count; j++ )
                LengthOfPath += pPathCurrent[j].Length;  

            if( LengthOfPath <= LengthTresh ) continue;

            pListOfPathes.Remove(pPathCurrent);
            // Setting i to -1 makes the loop's increment restart at index 0, so no path is skipped
            // after the list shifts. For example, with lengths 5, 20, 30 and a threshold of 10,
            // the path of 20 is removed, then the scan restarts and removes 30.
            i = -1;
        }
    }

    /// <summary>
    /// Same filtering as the length version, using each path's total Cost.
    /// </summary>
    public void ExcludePathesWithCostMoreThan( double CostTresh )
    {
        double CostOfPath          = CONST.EMPTY;
        List <tEdge> pPathCurrent;

        for( int i=0; i<pListOfPathes.Count; i++ )
        {
            pPathCurrent = pListOfPathes[i];

            CostOfPath  = 0.0;
            for( int j=0; j<pPathCurrent.Count; j++ )
                CostOfPath += pPathCurrent[j].Cost;  

            if( CostOfPath <= CostTresh ) continue;

            pListOfPathes.Remove(pPathCurrent);
            i = -1;
        }
    }

    /// <summary>
    /// Builds pListOfPaths from pNodeBeg to pNodeEnd. The first path is a direct search. Each later
    /// search starts from the end of an unused out-edge of a node that already carries multipaths,
    /// and that edge is then added to the resulting path. Nodes and edges are reset first, so
    /// earlier multipath marks are cleared.
    /// </summary>
    public void MakeMultiPath()
    {
        // This fixed length limit is passed to every search made here.
        double AccumLenghtLimitation = 10000.0;
        tEdge pEdgeForMultiPath = null;
        pListOfPaths.Clear();

        for( int i=0; i<pNodes.Count; i++ ) pNodes[i].Reset();
        for( int i=0; i<pEdges.Count; i++ ) pEdges[i].Reset();

        // MakeDijkstraForMultiPath does not read Style, so this call only sets which node is
        // styled as origin.
        SetOrigin( pNodeBeg );
        tPath pPathNew;

        if( (pPathNew = MakeDijkstraForMultiPath( CONST.LENGTH_CRITERIA, AccumLenghtLimitation, pNodeBeg, pNodeEnd )) != null ) 
        {
            pPathNew.Process();
            pListOfPaths.Add( pPathNew );
        }

        while( (pEdgeForMultiPath = GetEdgeForMultipath()) != null )
        {
            // The edge is marked before searching, so the next GetEdgeForMultipath call moves past
            // it whether or not a path is found.
            pEdgeForMultiPath.bMultiPathEngaged = true;

            if( (pPathNew = MakeDijkstraForMultiPath( CONST.LENGTH_CRITERIA, AccumLenghtLimitation, pEdgeForMultiPath.pNodeEnd, pNodeEnd )) != null ) 
            {
                // The search started at the edge's end node, so the edge itself is added to
                // complete the path.
                pPathNew.AddEdge(pEdgeForMultiPath);
                pPathNew.Process();
                pListOfPaths.Add( pPathNew );
            }
        }
    }

    /// <summary>
    /// Adds a reversed edge for every edge whose end node has no edge back to its start node. New
    /// edges appended to a later node's out-list are seen when that node is reached, but they find
    /// the original edge as their reverse, so no duplicates are made. A self-loop counts as its own
    /// reverse.
    /// </summary>
    public void ProvideReverseEdgesGuaranteed()
    {
        tEdge pEdge, pEdgeNew;
        tNode pNodeBeg, pNodeEnd;
        bool bReverseExists;

        for( int i=0; i<pNodes.Count; i++ )
        {
            pNodeBeg = pNodes[i];
            for( int j=0; j<pNodes[i].pOutEdges.Count; j++  )
            {
                pEdge   = pNodes[i].pOutEdges[j];
                pNodeEnd= pEdge.pNodeEnd;

                bReverseExists = false;
                for( int k=0; k<pNodeEnd.pOutEdges.Count; k++ )
                    if( pNodeEnd.pOutEdges[k].pNodeEnd == pNodeBeg )
                    {
                        bReverseExists = true;
                        break;
                    }

                if( bReverseExists ) continue;

                // The copy takes the street names, Length and StreetType; Cost, PP, PPFree and
                // ObjectID are not copied, and the new edge is not placed in pCubicConstruction.
                pEdgeNew    = AddEdge( pNodeEnd, pNodeBeg );
                pEdgeNew.StreetE    = pEdge.StreetE;
                pEdgeNew.StreetH    = pEdge.StreetH;
                pEdgeNew.Length     = pEdge.Length;
                pEdgeNew.StreetType = pEdge.StreetType;

                if( pEdgeNew.StreetType == CONST.STREET_TYPE_NO_PARKING )
                {
                    pEdgeNew.bLpermit = false;
                    pEdgeNew.bRpermit = false;
                }
                else
                {
                    // On a street that allows parking, the reverse edge gets no left permit, and
                    // its right permit is the original edge's left permit.
                    pEdgeNew.bLpermit = false;
                    pEdgeNew.bRpermit = pEdge.bLpermit;

                }
            }

        }

    }

    /// <summary>
    /// Totals the parking places each edge reports, split into main-road edges and all other edges.
    /// </summary>
    public void CalculateAmountsOfStreetParkingsForAllGraph()
    {
        AmountOfParkingMainStreet      = 0;
        AmountOfParkingOthers          = 0;

        for( int i=0; i<pEdges.Count; i++ )
        {
            if( pEdges[i].StreetType == CONST.STREET_TYPE_MAIN_ROAD ) AmountOfParkingMainStreet += pEdges[i].CalculateAmountOfGameParking();
            else AmountOfParkingOthers += pEdges[i].CalculateAmountOfGameParking();
        }
    }

    /// <summary>
    /// Every edge rebuilds its parking list using the occupancy probability for its street class:
    /// main road or any other type.
    /// </summary>
    public void MakeStreetParkingsForAllGraph( double OcupiedParkingProbabilityMainRoad, double OcupiedParkingProbabilityOtherRoad )
    {
        for( int i=0; i<pEdges.Count; i++ )
            if( pEdges[i].StreetType == CONST.STREET_TYPE_MAIN_ROAD ) pEdges[i].MakeListOfGameParking( OcupiedParkingProbabilityMainRoad );
            else pEdges[i].MakeListOfGameParking( OcupiedParkingProbabilityOtherRoad );
    }

    /// <summary>
    /// Writes the header line, then lets each edge append its own parking rows.
    /// </summary>
    public void SaveStreetParkingsForAllGraph( StreamWriter pTextWriter )
    {
        pTextWriter.WriteLine( "LinkID,X,Y,Status,Dist_To_Fnode" );
        for( int i=0; i<pEdges.Count; i++ )
            pEdges[i].SaveStreetParkings( pTextWriter );
    }

    /// <summary>
    /// Replaces every edge's parking list with the places read from a CSV file. The lists are
    /// cleared before the file is opened, so a failure part-way leaves only the places read so far.
    /// An unknown LinkID or a status other than FREE or OCCUPIED throws.
    /// </summary>
    public void LoadStreetParkingsForAllGraph( string strFileName )
    {
        int Column_LinkID       = CONST.EMPTY;
        int Column_X            = CONST.EMPTY;
        int Column_Y            = CONST.EMPTY;
        int Column_Status       = CONST.EMPTY;

        double X, Y;

        StreamReader pReader;

        string[] strArrayOfStrings;
        string strCSVLine;
        string LinkID, Status;

        tEdge pEdge;

        tPoint pPointParkingPlace;

        foreach( tEdge edge in pEdges )
            edge.pListOfGameParking.Clear();

        pReader             = new StreamReader( strFileName );
        try
        {

        strCSVLine = pReader.ReadLine();
        // Commas become spaces before the decimal fix below. Done the other way round, decimal
        // commas produced from dots would be split into separate fields.
        strCSVLine = strCSVLine.Replace( ",", " " );

        if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                strCSVLine = strCSVLine.Replace( ".", "," );

        strArrayOfStrings = strCSVLine.Split();
        for( int i=0; i<strArrayOfStrings.Count(); i++ )
        {
            if( strArrayOfStrings[i] == "LinkID"   )  Column_LinkID     = i;
            if( strArrayOfStrings[i] == "X"        )  Column_X          = i;
            if( strArrayOfStrings[i] == "Y"        )  Column_Y          = i;
            if( strArrayOfStrings[i] == "Status"   )  Column_Status     = i;
        }

        if( Column_LinkID   == CONST.EMPTY     || 
            Column_X        == CONST.EMPTY     ||        
            Column_Y        == CONST.EMPTY     ||
            Column_Status   == CONST.EMPTY ) throw new Exception( "Heading should contain the fields: LinkID, X, Y, Status" );

        while( true )
        {

            try
            {
                if( (strCSVLine = pReader.ReadLine()) == null ) break;
	        }
            catch( System.OutOfMemoryException ex ) 
            {
                break; 
            }

            strCSVLine = strCSVLine.Replace( ",", " " );

            if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                        strCSVLine = strCSVLine.Replace( ".", "," );

            strArrayOfStrings = strCSVLine.Split();

            LinkID                  = strArrayOfStrings[Column_LinkID];
            X                       = Convert.ToDouble( strArrayOfStrings[Column_X] );
            Y                       = Convert.ToDouble( strArrayOfStrings[Column_Y] );
            Status                  = strArrayOfStrings[Column_Status];

            // The edge lookup is a linear scan by ObjectID for every row.
            if( (pEdge = GetEdgeByObjectID(LinkID)) == null ) throw new Exception ("Unvalid LinkID");

            pPointParkingPlace      = new tPoint( X, Y, 0.0 );

            // FREE is stored as the green parameter and OCCUPIED as the red one;
            // GetAmountOfOccupiedPlaces counts red places.
            if( Status == "FREE" ) pPointParkingPlace.SetParameter( CONST.PARAM_GREEN );
		    else
            if( Status == "OCCUPIED" ) pPointParkingPlace.SetParameter( CONST.PARAM_RED );
            else throw new Exception( "Unvalid Status" );

            pEdge.pListOfGameParking.Add( pPointParkingPlace );
        }

        }
        finally
        {
            pReader.Dispose();
        }
    }

    /// <summary>
    /// Moves occupied spots around while keeping their number on each street class. For each class
    /// it first frees that many randomly chosen red places, then occupies the same number by
    /// turning the first green place of random edges red. For example, a request of 5 with only 3
    /// occupied main-road places frees 3 and then occupies 3.
    /// </summary>
    public void ChangeStreetParking( int AmountToChangeForMainStreet, int AmountToChangeForOtherStreet )
    {
        tEdge pEdge;

        // The generator is seeded from a new GUID's hash, so each call produces a different
        // shuffle.
        Random pRandom          = new Random( Guid.NewGuid().GetHashCode() );
        int iEdge, iPlace;

        int Counter, Iterator;

        // Clamping to the current occupied count ensures the freeing loop can find enough red
        // places to finish.
        AmountToChangeForMainStreet     = Math.Min( AmountToChangeForMainStreet, GetAmountOfOccupiedPlaces( true ) );
        AmountToChangeForOtherStreet    = Math.Min( AmountToChangeForOtherStreet, GetAmountOfOccupiedPlaces( false ) );

        if( AmountToChangeForMainStreet != 0 )
        {

            Counter   = 0;
            // Random edges of the wrong class or with no places are simply redrawn; a red place is
            // freed only when the random pick lands on one.
            while( true )
            {
                iEdge       = pRandom.Next( pEdges.Count );
                pEdge       = pEdges[iEdge];

                if( pEdge.StreetType != CONST.STREET_TYPE_MAIN_ROAD ) continue;

                if( pEdge.pListOfGameParking.Count == 0 ) continue;

                iPlace      = pRandom.Next( pEdge.pListOfGameParking.Count );
                if( pEdge.pListOfGameParking[iPlace].GetParameter() == CONST.PARAM_RED ) 
                {
                    pEdge.pListOfGameParking[iPlace].SetParameter( CONST.PARAM_GREEN );
                    Counter++;
                }

                if( Counter >= AmountToChangeForMainStreet ) break;
            }

            Iterator    = 0;
            // Each accepted edge turns at most one place red, its first green one; an edge with no
            // green place adds nothing and another edge is drawn.
            while( true )
            {
                iEdge       = pRandom.Next( pEdges.Count );
                pEdge       = pEdges[iEdge];

                if( pEdge.StreetType != CONST.STREET_TYPE_MAIN_ROAD ) continue;

                if( pEdge.pListOfGameParking.Count == 0 ) continue;

                for(int i=0; i<pEdge.pListOfGameParking.Count; i++ )
                {
                    if( pEdge.pListOfGameParking[i].GetParameter() == CONST.PARAM_GREEN )
                    {
                        pEdge.pListOfGameParking[i].SetParameter( CONST.PARAM_RED );
                        Iterator++;
                        break;
                    }
                }

                if( Iterator >= AmountToChangeForMainStreet ) break;
            }
        }

        // Same two steps for every street that is not a main road.
        if( AmountToChangeForOtherStreet != 0 )
        { 
            Counter   = 0;
            while( true )
            {
                iEdge       = pRandom.Next( pEdges.Count );
                pEdge       = pEdges[iEdge];

                if( pEdge.StreetType == CONST.STREET_TYPE_MAIN_ROAD ) continue;

                if( pEdge.pListOfGameParking.Count == 0 ) continue;

                iPlace      = pRandom.Next( pEdge.pListOfGameParking.Count );
                if( pEdge.pListOfGameParking[iPlace].GetParameter() == CONST.PARAM_RED ) 
                {
                    pEdge.pListOfGameParking[iPlace].SetParameter( CONST.PARAM_GREEN );
                    Counter++;
                }

                if( Counter >= AmountToChangeForOtherStreet ) break;
            }

            Iterator    = 0;
            while( true )
            {
                iEdge       = pRandom.Next( pEdges.Count );
                pEdge       = pEdges[iEdge];

                if( pEdge.StreetType == CONST.STREET_TYPE_MAIN_ROAD ) continue;

                if( pEdge.pListOfGameParking.Count == 0 ) continue;

                for(int i=0; i<pEdge.pListOfGameParking.Count; i++ )
                {
                    if( pEdge.pListOfGameParking[i].GetParameter() == CONST.PARAM_GREEN )
                    {
                        pEdge.pListOfGameParking[i].SetParameter( CONST.PARAM_RED );
                        Iterator++;
                        break;
                    }
                }

                if( Iterator >= AmountToChangeForOtherStreet ) break;
            }
        }
    }

    /// <summary>
    /// True counts red places on main-road edges; false counts red places on every other street
    /// type.
    /// </summary>
    public int GetAmountOfOccupiedPlaces( bool bMainRoad )
    {
        int Amount = 0;

        foreach( tEdge edge in pEdges )
            if( (edge.StreetType == CONST.STREET_TYPE_MAIN_ROAD) == bMainRoad )
                foreach( tPoint pPlace in edge.pListOfGameParking )
                    if( pPlace.GetParameter() == CONST.PARAM_RED )
                        Amount++;

        return Amount;
    }

    /// <summary>
    /// Counts every place on every edge, free or occupied.
    /// </summary>
    public int GetTotalAmountOfStreetParking()
    {
        int Count = 0;
        for( int i=0; i<pEdges.Count; i++ )
            Count += pEdges[i].pListOfGameParking.Count;

        return Count;
    }

    /// <summary>
    /// Linear scan that returns the first edge with a matching ObjectID, or null when none matches.
    /// </summary>
    public tEdge GetEdgeByObjectID( string ObjectID )
    {
        foreach( tEdge edge in pEdges ) 
            if( edge.ObjectID == ObjectID ) return edge;

        return null;
    }

    /// <summary>
    /// Reads a comma-separated file where each row is one vertex of a link. Consecutive rows with
    /// the same LINKID build one tEdgeSeptember, so a link's rows must be contiguous; if the same
    /// LINKID appears again later, it starts a second object. The previous list is cleared first.
    /// </summary>
    public void LoadEdgesSeptemberFromCSV( string FileName )
    {
        int Column_LINKID       = CONST.EMPTY;
        int Column_FNODE        = CONST.EMPTY;
        int Column_TNODE        = CONST.EMPTY;
        int Column_LINKTYPE     = CONST.EMPTY;
        int Column_NVERTICES    = CONST.EMPTY;
        int Column_Latitude     = CONST.EMPTY;
        int Column_Longitude    = CONST.EMPTY;

        string[] strArrayOfStrings;
        string strCSVLine;

        double Lat, Lon;

        tEdgeSeptember pEdgeSeptember = null;

        pListOfEdgesSeptember.Clear();

        using( StreamReader pReader = new StreamReader( FileName ) )
        {
            // The header is split on commas, and every listed column must be present.
            strArrayOfStrings = pReader.ReadLine().Split( ',' );
            for( int i=0; i<strArrayOfStrings.Count(); i++ )
            {
                if( strArrayOfStrings[i] == "LINKID"    ) Column_LINKID     = i;
                if( strArrayOfStrings[i] == "FNODE"     ) Column_FNODE      = i;
                if( strArrayOfStrings[i] == "TNODE"     ) Column_TNODE      = i;
                if( strArrayOfStrings[i] == "LINKTYPE"  ) Column_LINKTYPE   = i;
                if( strArrayOfStrings[i] == "NVERTICES" ) Column_NVERTICES  = i;
                if( strArrayOfStrings[i] == "Lat"       ) Column_Latitude   = i;
                if( strArrayOfStrings[i] == "Lon"       ) Column_Longitude  = i;
            }

            if( Column_LINKID == CONST.EMPTY || Column_FNODE == CONST.EMPTY || Column_TNODE == CONST.EMPTY || Column_LINKTYPE == CONST.EMPTY ||
                Column_NVERTICES == CONST.EMPTY || Column_Latitude == CONST.EMPTY || Column_Longitude == CONST.EMPTY )
                throw new Exception( "Heading should contain the fields: LINKID, FNODE, TNODE, LINKTYPE, NVERTICES, Lat, Lon." );

            while( (strCSVLine = pReader.ReadLine()) != null )
            {
                strArrayOfStrings = strCSVLine.Split( ',' );

                // The decimal fix is applied per field after splitting on commas, so comma
                // decimals cannot break the split.
                if( FormMain.DecimalDelimeterType == CONST.COMMA_DELIMETER )
                    for( int i=0; i<strArrayOfStrings.Count(); i++ )
                        strArrayOfStrings[i] = strArrayOfStrings[i].Replace( ".", "," );

                // A new link object starts whenever LINKID differs from the previous row; its
                // FNODE, TNODE, LINKTYPE and NVERTICES are taken from that first row only.
                if( pEdgeSeptember == null || pEdgeSeptember.LinkId != strArrayOfStrings[Column_LINKID] )
                {
                    pEdgeSeptember = new tEdgeSeptember();
                    pEdgeSeptember.SetParameters( strArrayOfStrings[Column_LINKID], Convert.ToInt32( strArrayOfStrings[Column_FNODE] ), Convert.ToInt32( strArrayOfStrings[Column_TNODE] ),
                                                  strArrayOfStrings[Column_LINKTYPE], Convert.ToInt32( strArrayOfStrings[Column_NVERTICES] ) );
                    pListOfEdgesSeptember.Add( pEdgeSeptember );
                }

                // Vertex coordinates are stored in radians.
                Lat = Convert.ToDouble( strArrayOfStrings[Column_Latitude] )*Math.PI/180.0;
                Lon = Convert.ToDouble( strArrayOfStrings[Column_Longitude] )*Math.PI/180.0;

                pEdgeSeptember.AddVertex( Lat, Lon );
            }
        }
    }

    /// <summary>
    /// Writes the header, then for each loaded link computes lengths, headings and distances to the
    /// ends before printing its rows.
    /// </summary>
    public void ExportEdgesSeptemberInCSV( StreamWriter pStreamWriter )
    {
        pStreamWriter.WriteLine( "LINKID,FNODE,TNODE,LINKTYPE,NVERTICES,VERTEX,LAT,LON,HEADING,DISTTOEND" );

        for( int i=0; i<pListOfEdgesSeptember.Count; i++ )
        {
            pListOfEdgesSeptember[i].CalculateLenghtsAndHeadingsAndDistToEndsOfAllVertices();
            pListOfEdgesSeptember[i].PrintToFile( pStreamWriter );
        }
    }


    /// <summary>
    /// The main form is needed by Draw, which returns 0 without it, and by
    /// InitialPositionAllNodesOnScreen.
    /// </summary>
    public FormMain pFormMain               = null;

    /// <summary>
    /// Must be in ascending numeric NodeID order whenever GetNodeWithThisNodeID is used, which the
    /// edge and lot loaders do.
    /// </summary>
    public List<tNode> pNodes               = new List<tNode>();
    public List<tEdge> pEdges               = new List<tEdge>();

    /// <summary>
    /// Set by SelectActiveNode through its out parameter during each search round.
    /// </summary>
    private tNode pNodeActive               = null;
    private bool _bSTmade                    = false;

    /// <summary>
    /// Cleared by every search; the export reads it afterwards to write tree edges in their
    /// recorded order.
    /// </summary>
    public List<tEdge> pListOfST_EdgesSequence = new List<tEdge>();
    /// <summary>
    /// Grid of cells, each holding lists of nodes and edges; Draw walks only what was added here.
    /// </summary>
    public tCubicsConstruction pCubicConstruction = new tCubicsConstruction();

    /// <summary>
    /// The search frontier; SelectActiveNode only reads it and skips visited entries.
    /// </summary>
    public List<tNode> pListOfNodesUnderWave = new List<tNode>();

    /// <summary>
    /// Each entry is a path given as a list of edges; the minimum, maximum and exclusion methods
    /// read and shrink this list.
    /// </summary>
    public List<List< tEdge>> pListOfPathes     = new List<List<tEdge>>();
    public int IndexOfBestPath                  = -1;

    /// <summary>
    /// The two endpoints MakeMultiPath searches between.
    /// </summary>
    public tNode pNodeBeg                       = null;
    public tNode pNodeEnd                       = null;

    /// <summary>
    /// Filled by MakeMultiPath, which clears it first.
    /// </summary>
    public List<tPath> pListOfPaths             = new List<tPath>();

    private List<tEdgeSeptember> pListOfEdgesSeptember = new List<tEdgeSeptember>();

    public int RouteNumber                      = 1;
    /// <summary>
    /// Set by CalculateAmountsOfStreetParkingsForAllGraph, which runs after every edge load.
    /// </summary>
    public int AmountOfParkingMainStreet        = 0;
    public int AmountOfParkingOthers            = 0;

}
