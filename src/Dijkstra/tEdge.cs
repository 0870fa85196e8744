/*
 * Models one directed edge of a road graph between two nodes. It holds the routing weights that
 * can be saved and restored, geometry kept as a unit direction and a perpendicular, and a list of
 * roadside parking spots for the game mode. SetGeodeticDirection must run before any geometric
 * method, because projection, drawing, angle and parking code all read vX, vY, pX, pY and Len.
 * Shortest-tree membership (bSTmember) links edges into paths that GetPath walks backward through
 * each node's incoming edges. Turn choice at the end node compares signed angles from GetAngle.
 */
namespace Dijkstra
{
  using System.Collections.Generic;
  using System.Drawing;
  using System.IO;
  using System;
  using System.Globalization;

  // ----------------------------------------------------------------------
  public class tEdge
  {
    public string ObjectID;
    public tNode pNodeBeg = null;
    public tNode pNodeEnd = null;
    /// <summary>
    /// Length and Cost are the routing weights and may differ from the geometric Len; both start at
    /// 1, so an edge built without Set still has a nonzero weight.
    /// </summary>
    public double Length  = 1;
    public double Cost    = 1;
    public double PPFree  = 0;
    public double PP      = 0;
    public double MinLat  = 0;
    public double MaxLat  = 0;
    public double MinLon  = 0;
    public double MaxLon  = 0;
    /// <summary>
    /// Geometric length between node coordinates, written only by SetGeodeticDirection; parking
    /// layout and projections clamp against it.
    /// </summary>
    public double Len     = 0;
    /// <summary>
    /// Unit direction (vX, vY) and its perpendicular (pX, pY) = (vY, -vX); the defaults (1,0) and
    /// (0,-1) keep that relation until SetGeodeticDirection replaces them.
    /// </summary>
    public double vX      = 1;
    public double vY      = 0;
    public double pX      = 0;
    public double pY      =-1;
    /// <summary>
    /// Marks the edge as part of the current shortest tree; GetPath, GetST_EdgeIncomingToNode and
    /// Draw's highlight all depend on it.
    /// </summary>
    public bool bSTmember = false;

    /// <summary>
    /// Snapshot of the four weights, filled by StoreToReserveCopy and written back by
    /// RestoreFromReserveCopy; Reset zeroes it, so restoring after Reset sets all four weights to
    /// 0.
    /// </summary>
    private double LengthReserve = 0;
    private double CostReserve   = 0;
    private double PPFreeReserve = 0;
    private double PPReserve     = 0;

    /// <summary>
    /// Cleared by Reset along with bSTmember.
    /// </summary>
    public bool bMultiPathEngaged = false;

    // Game parking
    public List<tPoint> pListOfGameParking = new List<tPoint>();
    
    // Street name
    public string StreetE = "English";
    /// <summary>
    /// StreetE is the text printed beside the arrow in DrawAsArrowNext when a name is requested.
    /// </summary>
    public string StreetH = "Hebrew";
    public bool bLpermit = true;
    public bool bRpermit = true;
    /// <summary>
    /// Selects the fill colour in game mode: STREET_TYPE_MAIN_ROAD uses clMain, any other value
    /// uses clElse.
    /// </summary>
    public int StreetType = CONST.STREET_TYPE_MAIN_ROAD;

  
    // Street Colors
    Color clMain = Color.FromArgb(150, 100, 10);
    Color clElse = Color.FromArgb(220, 200, 150);


    // Constructors
    // ----------------------------------------------------------------------
    public tEdge()
    {
    }

    // ----------------------------------------------------------------------
    public tEdge( tNode _pNodeBeg, tNode _pNodeEnd)
    {
      // Direction is computed right away, so both nodes must be non-null and already hold their
      // Xgeo/Ygeo coordinates.
      this.pNodeBeg = _pNodeBeg;
      this.pNodeEnd = _pNodeEnd;

      SetGeodeticDirection();
    }


    // ----------------------------------------------------------------------
    public void Reset()
    {
      // Only reserves and flags are cleared; the live Length, Cost, PPFree and PP keep their
      // values.
      LengthReserve = 0;
      CostReserve = 0;
      PPFreeReserve = 0;
      PPReserve     = 0;
      
      bMultiPathEngaged = false;
      bSTmember         = false;
    }

    // ----------------------------------------------------------------------
    public void StoreToReserveCopy()
    {
      // Pairs with RestoreFromReserveCopy so weights can be changed temporarily, for example
      // during an alternative-path search, and put back afterwards.
      LengthReserve = Length;
      CostReserve = Cost;
      PPFreeReserve = PPFree;
      PPReserve     = PP;
    }

    // ----------------------------------------------------------------------
    public void RestoreFromReserveCopy()
    {
      Length = LengthReserve;
      Cost = CostReserve;
      PPFree = PPFreeReserve;
      PP     = PPReserve; 
    }


    // ----------------------------------------------------------------------
    public void SetGeodeticDirection()
    {
      // Raw vector from begin to end node; normalised below only when its length is usable.
      vX = pNodeEnd.Xgeo - pNodeBeg.Xgeo;
      vY = pNodeEnd.Ygeo - pNodeBeg.Ygeo;
      
      // Len is assigned inside the condition. For begin (0,0) and end (3,4): Len = 5, v = (0.6,
      // 0.8), p = (0.8, -0.6). For coincident nodes, v keeps the near-zero differences and p keeps
      // its previous value.
      if( (Len = Math.Sqrt( Math.Pow( vX, 2) + Math.Pow( vY, 2) ) ) > 1e-15)
      {
        vX /= Len;
        vY /= Len;


        pX =  vY;
        pY = -vX;
      }
    }

    // ----------------------------------------------------------------------
    public void FromEdgeLocalToGeodetic( double Along, double Across, out double Xgeo, out double Ygeo)
    {
      // Maps edge-local coordinates to node coordinates: Along runs from the begin node along v,
      // Across runs along p. With v = (0.6,0.8), p = (0.8,-0.6), Along 5 and Across 0 gives the
      // end node (3,4).
      Xgeo = pNodeBeg.Xgeo + Along * vX + Across * pX;
      Ygeo = pNodeBeg.Ygeo + Along * vY + Across * pY;
    }

    // ----------------------------------------------------------------------
    public bool bIsNodeInside( tNode pNode)
    {
      if( pNode == pNodeBeg) return true;
      if( pNode == pNodeEnd) return true;
	  
      return false;
    }


    // ----------------------------------------------------------------------
    public void GetPath( List<tEdge> pEdgesOfPath)
    {
      // Walks from this edge backward toward the tree root; the list ends up ordered from this
      // edge to the edge nearest the root.
      tEdge pEdgeIncomingNext = this;
      tNode pNodeIncomingNext = pNodeBeg;

      pEdgesOfPath.Clear();

      // An edge outside the tree yields an empty list, because the list was cleared just above.
      if( bSTmember == false)
      {
        return;
      }

      pEdgesOfPath.Add( this);

      // Each step moves to the begin node of the edge just added and asks for that node's tree
      // edge; the walk stops at a node with no incoming tree edge.
      while( (pEdgeIncomingNext = GetST_EdgeIncomingToNode( pNodeIncomingNext)) != null)
      {
        pEdgesOfPath.Add( pEdgeIncomingNext);
        pNodeIncomingNext = pEdgeIncomingNext.pNodeBeg;
      }
    }

    // ----------------------------------------------------------------------
    public tEdge GetST_EdgeIncomingToNode( tNode pNode)
    {
      // Returns the first incoming edge flagged as a tree member, so the order of pInEdges decides
      // the result if more than one is flagged.
      for( int I = 0; I < pNode.pInEdges.Count; I++)
      {
        if( pNode.pInEdges[I].bSTmember)
          return pNode.pInEdges[I];
      }

      return null;
    }

    // ----------------------------------------------------------------------
    public tGraph GetMyGraph()
    { 
      if( pNodeBeg != null)
        return pNodeBeg.pMyGraph;
      
      return null;
    }


    // ----------------------------------------------------------------------
    public void SetLengthDefault()
    {
      // Uses the nodes' w and h fields, not Xgeo/Ygeo, so the result can differ from Len.
      Length = Math.Sqrt( Math.Pow( pNodeEnd.w - pNodeBeg.w, 2) + Math.Pow( pNodeEnd.h - pNodeBeg.h, 2));
    }

    // ----------------------------------------------------------------------
    public void Set( tNode _pNodeBeg, tNode _pNodeEnd, double _Length, double _Cost)
    {
      // Unlike the two-node constructor, this does not recompute direction or Len; call
      // SetGeodeticDirection afterwards if the nodes changed.
      pNodeBeg = _pNodeBeg;
      pNodeEnd = _pNodeEnd;
      Length = _Length;
      Cost   = _Cost;
    }

    // ----------------------------------------------------------------------
    public bool bGetScreenCoordinates( ref Point pointBeg, ref Point pointEnd)
    {
      int BegX, BegY, EndX, EndY;

      FormMain pFormMain = null;

      // Returns false when the edge has no graph to reach the form's camera; otherwise the camera
      // projection decides visibility of the segment.
      if( pNodeBeg == null || pNodeBeg.pMyGraph == null)
        return false;

      pFormMain = pNodeBeg.pMyGraph.pFormMain;

      // Points are passed as tPoint with zero third coordinate; the out values are copied into the
      // caller's Points only when projection succeeds.
      if( pFormMain.pCameraPosition.bGetVectorScreenCoordinates( new tPoint(pNodeBeg.Xgeo, pNodeBeg.Ygeo, 0), new tPoint( pNodeEnd.Xgeo, pNodeEnd.Ygeo, 0), out BegX, out BegY, out EndX, out EndY) == true)
      {
        pointBeg.X = BegX;
        pointBeg.Y = BegY;
        pointEnd.X = EndX;
        pointEnd.Y = EndY;

        return true;
      }

      return false;
    }
    // ----------------------------------------------------------------------
    public bool bGetScreenCoordinates( tPoint pPointBeg, tPoint pPointEnd, ref Point pointBeg, ref Point pointEnd)
    {
      int BegX, BegY, EndX, EndY;

      FormMain pFormMain = null;

      if( pNodeBeg == null)
        return false;

      // Same projection as the overload above, but for arbitrary points such as offset road
      // borders.
      pFormMain = pNodeBeg.pMyGraph.pFormMain;

      if( pFormMain.pCameraPosition.bGetVectorScreenCoordinates( pPointBeg, pPointEnd, out BegX, out BegY, out EndX, out EndY) == true)
      {
        pointBeg.X = BegX;
        pointBeg.Y = BegY;
        pointEnd.X = EndX;
        pointEnd.Y = EndY;

        return true;
      }

      return false;
    }

    // ----------------------------------------------------------------------
    public double GetDistance( double Xp, double Yp)
    {
      double Xn = pNodeBeg.Xgeo;
      double Yn = pNodeBeg.Ygeo;

      double Xk = pNodeEnd.Xgeo;
      double Yk = pNodeEnd.Ygeo;

      // Signed projection of the point onto the edge line, measured from the begin node.
      double Along = vX * (Xp - Xn) + vY * (Yp - Yn);

      // Before the begin node the nearest edge point is the begin node itself; past Len it is the
      // end node. Edge (0,0)-(10,0): point (-2,0) gives 2, point (13,4) gives 5.
      if( Along <= 0)
        return Math.Sqrt( Math.Pow( Xp - Xn, 2) + Math.Pow( Yp - Yn, 2));

      if( Along >= Len)
        return Math.Sqrt( Math.Pow( Xp - Xk, 2) + Math.Pow( Yp - Yk, 2));

      // Inside the segment, distance to the foot point. Point (4,3) gives Along 4 and foot (4,0),
      // so the distance is 3.
      return Math.Sqrt( Math.Pow( Xp - Xn - Along * vX, 2) + Math.Pow( Yp - Yn - Along * vY, 2));
    }

    // ----------------------------------------------------------------------
    public double GetAlongDistanceToNodeBeg( double Xp, double Yp)
    {
      double Xn = pNodeBeg.Xgeo;
      double Yn = pNodeBeg.Ygeo;

      // Not clamped: negative before the begin node and larger than Len past the end.
      double Along = vX * (Xp - Xn) + vY * (Yp - Yn);

      return Along;
    }


    // ----------------------------------------------------------------------
    public void Draw( Graphics Gr, Color ColorToDraw, bool bIsItCurrentEdge = false)
    {
      FormMain pFormMain = pNodeBeg.pMyGraph.pFormMain;

      double Xc, Yc;
      double Xl, Yl;
      double Xr, Yr;

      int Xc_, Yc_;
      int Xl_, Yl_;
      int Xr_, Yr_;

      Point pointBeg = new Point();
      Point pointEnd = new Point();

      tPoint[] pPoint  = new tPoint[4];
      Point [] pPoint_ = new Point[4];

      // Tree edges get a light blue pen of width 3 once the graph reports the tree as made; the
      // colour checks below then adjust width for LightGreen and force red for Red.
      Pen pen = new Pen( (bSTmember == true && GetMyGraph().bSTmade == true) ? Color.LightBlue : ColorToDraw, (bSTmember == true && GetMyGraph().bSTmade == true) ? 3 : 1);
      tPoint pPointEnd = new tPoint();
      tPoint pPointArrow = new tPoint();

      Point pointBeg_ = new Point();
      Point pointEnd_ = new Point();
      Rectangle rect = new Rectangle();

      int I;

      if( ColorToDraw == Color.LightGreen) pen.Width = 5;
      if( ColorToDraw == Color.Red)        pen.Color = Color.Red;

      // Map mode draws a thin line with a direction chevron; game mode draws a filled road strip.
      if( pNodeBeg.pMyGraph.pFormMain.bGameMode == false)
      {
        if( bGetScreenCoordinates( ref pointBeg, ref pointEnd) == false) return;

        Gr.DrawLine( pen, pointBeg, pointEnd);

        // Chevron tip at mid-edge with two wings one unit back and one unit to either side, so it
        // points from begin to end node.
        FromEdgeLocalToGeodetic( 0.5 * Len    , 0.0, out Xc, out Yc);
        FromEdgeLocalToGeodetic( 0.5 * Len - 1, -1 , out Xl, out Yl);
        FromEdgeLocalToGeodetic( 0.5 * Len - 1, 1  , out Xr, out Yr);

        if( pFormMain.bGetScreenCoordinates( Xc, Yc, out Xc_, out Yc_) == true)
        if( pFormMain.bGetScreenCoordinates( Xl, Yl, out Xl_, out Yl_) == true)
        if( pFormMain.bGetScreenCoordinates( Xr, Yr, out Xr_, out Yr_) == true)
        {
          Gr.DrawLine( pen, new Point( Xc_, Yc_), new Point( Xl_, Yl_));
          Gr.DrawLine( pen, new Point( Xc_, Yc_), new Point( Xr_, Yr_));
        }
      }
      else
      {
        for( I = 0; I < 4; I++)
          pPoint[I] = new tPoint();
        
        // Four corners 2.5 units to either side along p, giving a strip 5 units wide.
        pPoint[0].N = (float) (pNodeBeg.Xgeo + pX * 2.5);
        pPoint[0].E = (float) (pNodeBeg.Ygeo + pY * 2.5);
        pPoint[0].A = 0;
      
        pPoint[1].N = (float) (pNodeEnd.Xgeo + pX * 2.5);
        pPoint[1].E = (float) (pNodeEnd.Ygeo + pY * 2.5);
        pPoint[1].A = 0;
      
        pPoint[2].N = (float) (pNodeBeg.Xgeo - pX * 2.5);
        pPoint[2].E = (float) (pNodeBeg.Ygeo - pY * 2.5);
        pPoint[2].A = 0;

        pPoint[3].N = (float) (pNodeEnd.Xgeo - pX * 2.5);
        pPoint[3].E = (float) (pNodeEnd.Ygeo - pY * 2.5);
        pPoint[3].A = 0;

        // Screen points are stored as begin+, end+, end-, begin- (the second call swaps its
        // targets) so the polygon outlines the strip instead of crossing itself. Nothing is filled
        // unless both projections succeed.
        if( bGetScreenCoordinates( pPoint[0], pPoint[1], ref pPoint_[0], ref pPoint_[1]) == true)
        if( bGetScreenCoordinates( pPoint[2], pPoint[3], ref pPoint_[3], ref pPoint_[2]) == true)
          Gr.FillPolygon( new SolidBrush( StreetType == CONST.STREET_TYPE_MAIN_ROAD ? clMain : clElse), pPoint_);

        // A black centre line marks two-way streets; it is drawn only when Length exceeds 25 and
        // stops 12 units short of each node.
        if( bIsItTwoWayEdge() == true)
        if( Length > 25)
        { 
          pPointArrow.N = (float) (pNodeBeg.Xgeo + vX * 12);
          pPointArrow.E = (float) (pNodeBeg.Ygeo + vY * 12);

          pPointEnd.N = (float) (pNodeEnd.Xgeo - vX * 12);
          pPointEnd.E = (float) (pNodeEnd.Ygeo - vY * 12);

          bGetScreenCoordinates( pPointArrow, pPointEnd, ref pointBeg_, ref pointEnd_);
          Gr.DrawLine( new Pen( Color.Black, 2), pointBeg_, pointEnd_);
	    }


        // Filled circles of radius 2.5 at both nodes, matching the strip's half-width, round the
        // joints where strips meet.
        if( pFormMain.pCameraPosition.bGetHorizontalEllipseScreenCoordinates( new tPoint( pNodeBeg.Xgeo, pNodeBeg.Ygeo), 2.5, ref rect) == true)
          Gr.FillEllipse( new SolidBrush( StreetType == CONST.STREET_TYPE_MAIN_ROAD ? clMain : clElse), rect);

        if( pFormMain.pCameraPosition.bGetHorizontalEllipseScreenCoordinates( new tPoint( pNodeEnd.Xgeo, pNodeEnd.Ygeo), 2.5, ref rect) == true)
          Gr.FillEllipse( new SolidBrush( StreetType == CONST.STREET_TYPE_MAIN_ROAD ? clMain : clElse), rect);
      }
    }



    // ----------------------------------------------------------------------
    public void DrawAsArrowCurrent( Graphics Gr, Color clColor)
    {
      FormMain pFormMain = pNodeBeg.pMyGraph.pFormMain;

      double LeadInDist = 0.3;

      double Xa, Ya, Xb, Yb;
      int Xa_, Ya_, Xb_, Yb_;

      // Pen half-width in pixels: 0.3 map units divided by ScaleView, truncated to int.
      int Size = (int) (LeadInDist / pFormMain.ScaleView);

      Xb = pNodeEnd.Xgeo;
      Yb = pNodeEnd.Ygeo;

      // Segment covers the last 10 units of the edge, ending at the end node.
      Xa = Xb - 10 * vX;
      Ya = Yb - 10 * vY;

      if( pFormMain.bGetScreenCoordinates( Xa, Ya, out Xa_, out Ya_) == true)
      if( pFormMain.bGetScreenCoordinates( Xb, Yb, out Xb_, out Yb_) == true)
        Gr.DrawLine( new Pen( clColor, 2 * Size), new Point( Xa_, Ya_), new Point( Xb_, Yb_));
    }

    // ----------------------------------------------------------------------
    public void DrawAsArrowNext( Graphics Gr, Color clColor, bool bDrawEdgeName = false)
    {
      FormMain pFormMain = pNodeBeg.pMyGraph.pFormMain;

      double xb = pNodeBeg.Xgeo;
      double yb = pNodeBeg.Ygeo;

      // Arrow tip 10 units along the edge from the begin node; head wings sit 3 units back and 3
      // units to either side.
      double xf = xb + 10 * vX;
      double yf = yb + 10 * vY;

      double xa = xf - 3 * vX - 3 * pX;
      double ya = yf - 3 * vY - 3 * pY;

      double xc = xf - 3 * vX + 3 * pX;
      double yc = yf - 3 * vY + 3 * pY;

      int xb_, yb_;
      int xf_, yf_;
      int xa_, ya_;
      int xc_, yc_;

      int Size = 2;
      int FontSize;

      // Nothing is drawn unless all four points project onto the screen.
      if( pFormMain.bGetScreenCoordinates( xb, yb, out xb_, out yb_) == true)
      if( pFormMain.bGetScreenCoordinates( xf, yf, out xf_, out yf_) == true)
      if( pFormMain.bGetScreenCoordinates( xa, ya, out xa_, out ya_) == true)
      if( pFormMain.bGetScreenCoordinates( xc, yc, out xc_, out yc_) == true)
      {
        Gr.DrawLine( new Pen( clColor, 2 * Size), new Point( xb_, yb_), new Point( xf_, yf_));
        Gr.DrawLine( new Pen( clColor, 2 * Size), new Point( xf_, yf_), new Point( xa_, ya_));
        Gr.DrawLine( new Pen( clColor, 2 * Size), new Point( xf_, yf_), new Point( xc_, yc_));
      
        if( bDrawEdgeName == true)
        {
          // Font size is twice iCarSize limited to 5..30; iCarSize 20 gives 40, clamped to 30.
          FontSize = 2 * pFormMain.iCarSize;
             if( FontSize < 5)  FontSize =  5;
          else
          if( FontSize > 30) FontSize = 30;
        
          pFormMain.ContouredText( StreetE, Color.LightGray, Color.Black, xf_ + 10, yf_ + 10, new Font( "Arial", FontSize));
        }
      }
    }


    // ----------------------------------------------------------------------
    public int GetNumberInSTsequence()
    {
      // Position in the graph's tree sequence; List.IndexOf gives -1 when the edge is absent.
      return GetMyGraph().pListOfST_EdgesSequence.IndexOf( this);
    }

    // ----------------------------------------------------------------------
    public bool bWhetherThisCloser( double Xp, double Yp, double Radius)
    {
      // True only when both end nodes lie within Radius of the point, not just the nearest part of
      // the edge.
      if( Math.Sqrt( Math.Pow( pNodeBeg.Xgeo - Xp, 2) + Math.Pow( pNodeBeg.Ygeo - Yp, 2)) <= Radius)
      if( Math.Sqrt( Math.Pow( pNodeEnd.Xgeo - Xp, 2) + Math.Pow( pNodeEnd.Ygeo - Yp, 2)) <= Radius)
        return true;
      
      return false;
    }

    // ----------------------------------------------------------------------
    public double GetAngle( tEdge pEdge)
    {
      double Angle;
     
      // A degenerate edge counts as straight ahead (angle 0).
      if( this.Len < 1e-15 || pEdge.Len < 1e-15)
        return 0;

      // The dot product is clamped to [-1,1] because rounding can push it slightly out of Acos's
      // domain.
      Angle = Math.Acos( Math.Max( -1.0, Math.Min( 1.0, vX * pEdge.vX + vY * pEdge.vY))); 

      // The sign comes from the cross product. With X as north and Y as east, as the drawing code
      // maps them, heading north then east gives cross 1 and angle -π/2, so right turns are
      // negative and left turns positive. An exact reverse edge gives +π.
      if( vX * pEdge.vY - vY * pEdge.vX > 0)
        Angle = -Angle;

      return Angle;
    }
    
    // ----------------------------------------------------------------------
    public tEdge GetAdjacentEdgeByAngle( int I)
    {
      double Angle;
      SortedList< double, tEdge> pListOfEdges = new SortedList< double, tEdge>();

      if( (I < 0) || (I >= pNodeEnd.pOutEdges.Count))
        return null;

      for( int i = 0;  i < pNodeEnd.pOutEdges.Count; i++)
      {
        Angle = GetAngle( pNodeEnd.pOutEdges[i]);
        while( pListOfEdges.ContainsKey( Angle)) Angle += 1e-9;

        pListOfEdges.Add( Angle, pNodeEnd.pOutEdges[i]);
      }

      return pListOfEdges.Values[I];
    }

    // ----------------------------------------------------------------------
    public string GetSimbolicName()
    {
      // Label built from the two node IDs, begin first.
      return pNodeBeg.NodeID + "-" + pNodeEnd.NodeID;
    }

    // ----------------------------------------------------------------------
    public int CalculateAmountOfGameParking()
    {
      int I = 0;

      double Dist;

      // Uses the same spacing as MakeListOfGameParking, so the count matches that list's size for
      // the same Len.
      if( bRpermit == false)
        return 0;

      Dist = 10;

      // Slots every 5 units from 10 up to, but not reaching, Len - 10. Len 30 gives slots at 10
      // and 15, so 2; any Len of 20 or less gives 0.
      while( Dist < Len - 10)
      {
        I++;
        Dist += 5;
      }

      return I;
    }

    // ----------------------------------------------------------------------
    public void MakeListOfGameParking( double OcupiedParkingProbability)
    {
      double Dist = 0;

      double Xpark, Ypark;
      tPoint pPoint;
      // A fresh generator seeded from a new Guid's hash on each call, so two calls in quick
      // succession do not share a sequence.
      Random random = new Random( Guid.NewGuid().GetHashCode());

      pListOfGameParking.Clear();
      
      if( bRpermit == false)
        return;

      Dist = 10;

      while( Dist < Len - 10)
      {
        // Each spot lies 4.5 units from the centre line on the side p points to.
        FromEdgeLocalToGeodetic( Dist, 4.5, out Xpark, out Ypark);

        pPoint = new tPoint( Xpark, Ypark, 0);

        // Next(1000) yields 0..999. With probability 0.3 the threshold is 300, so values 301..999
        // are free, about 70%; a probability of 1 or more makes every spot occupied.
        if( random.Next( 1000) > 1000 * OcupiedParkingProbability)
          pPoint.SetParameter( CONST.PARAM_GREEN);
        else
          pPoint.SetParameter( CONST.PARAM_RED);
        
        pListOfGameParking.Add( pPoint);

        Dist += 5;
      }
    }

    // ----------------------------------------------------------------------
    public void SaveStreetParkings( StreamWriter pTextWriter)
    {
      double Along;

      // One CSV line per spot: ObjectID, N, E, FREE or OCCUPIED, and the distance along the edge,
      // with numbers passed through COMMON.MyRound to 2 places and written in invariant culture so
      // the separator is always a dot.
      foreach( tPoint pPark in pListOfGameParking)
      {
        Along = GetAlongDistanceToNodeBeg( pPark.N, pPark.E);

        pTextWriter.WriteLine( ObjectID 
                             + "," + COMMON.MyRound( pPark.N, 2).ToString( CultureInfo.InvariantCulture) 
                             + "," + COMMON.MyRound( pPark.E, 2).ToString( CultureInfo.InvariantCulture) 
                             + "," + (pPark.GetParameter() == CONST.PARAM_GREEN ? "FREE" : "OCCUPIED")
                             + "," + COMMON.MyRound( Along, 2).ToString( CultureInfo.InvariantCulture)
        );
      }
    }

    // ----------------------------------------------------------------------
    public void DrawGameParking( Graphics Gr, double Radius, out tPoint pPointPark,  out int AvailableOut, out int OccupiedOut, bool bDrawNextEdge = false, bool bDrawReadyToPark = false)
    {
      FormMain pFormMain = pNodeBeg.pMyGraph.pFormMain;
      tCar pCar = pFormMain.pCar;

      double Xc, Yc;
      Rectangle rect = new Rectangle();
      Color color;

      double Nx, Ey, Alf, Dist;

      double MinDist = 0;

      // Counts cover only spots within Radius of the car that are not greyed out; grey spots are
      // drawn but not counted.
      AvailableOut = 0;
      OccupiedOut  = 0;

      pCar.GetXY( out Xc, out Yc);

      pPointPark = null;

      for (int I = 0; I < pListOfGameParking.Count; I++)
      {
        Nx = pListOfGameParking[I].N;
        Ey = pListOfGameParking[I].E;
        Alf = vX * (Nx - pNodeBeg.Xgeo) + vY * (Ey - pNodeBeg.Ygeo);

        if( Math.Sqrt( Math.Pow( Xc - Nx, 2) + Math.Pow( Yc - Ey, 2)) > Radius)
          continue;

        // On the car's current edge, spots whose along position is behind the car are greyed; with
        // bDrawNextEdge set, every nearby spot is judged by its state.
        if( bDrawNextEdge == false && Alf < pCar.GetAlongCurrent())
        {
          color = Color.LightGray;
        }
        else
        if( pListOfGameParking[I].GetParameter() == CONST.PARAM_GREEN)
        {
          color = Color.Green;
          
          AvailableOut++;

          Dist = Math.Sqrt( Math.Pow( Xc - pListOfGameParking[I].N, 2) + Math.Pow( Yc - pListOfGameParking[I].E, 2));

          // Tracks the free spot nearest the car; the first candidate is taken unconditionally
          // because MinDist starts at 0.
          if( bDrawReadyToPark == true && (pPointPark == null || Dist < MinDist))
          { 
            MinDist  = Dist;
            pPointPark = pListOfGameParking[I];
          }
        }
        else
        {
          color = Color.Red;
          OccupiedOut++;
        }
        pFormMain.pCameraPosition.bGetHorizontalEllipseScreenCoordinates( new tPoint( Nx, Ey), 0.9, ref rect);
        Gr.FillEllipse( new SolidBrush( color), rect);
     }
     
      // The nearest free spot is highlighted and returned only if closer than 7 units; otherwise
      // pPointPark is cleared. Without bDrawReadyToPark it stays null.
      if( bDrawReadyToPark == true && pPointPark != null)
      if( MinDist < 7)
      {
        pFormMain.pCameraPosition.bGetHorizontalEllipseScreenCoordinates( pPointPark, 2, ref rect);
        Gr.FillEllipse( new SolidBrush( Color.Green), rect);
      }
      else pPointPark = null;
    }

    // ----------------------------------------------------------------------
    public void DrawGameParkingAsGray( Graphics Gr, double Radius)
    {
      FormMain pFormMain = pNodeBeg.pMyGraph.pFormMain;
      tCar pCar = pFormMain.pCar;

      double Xc, Yc;

      Rectangle rect = new Rectangle();
      Color color;

      pCar.GetXY( out Xc, out Yc);

      double Nx, Ey;

      for (int I = 0; I < pListOfGameParking.Count; I++)
      {
        Nx = pListOfGameParking[I].N;
        Ey = pListOfGameParking[I].E;

        // Same radius filter as DrawGameParking, but every nearby spot is drawn grey and nothing
        // is counted or returned.
        if( Math.Sqrt( Math.Pow( Xc - Nx, 2) + Math.Pow( Yc - Ey, 2)) > Radius)
          continue;

        color = Color.LightGray;

        pFormMain.pCameraPosition.bGetHorizontalEllipseScreenCoordinates( new tPoint( Nx, Ey), 0.9, ref rect);
        Gr.FillEllipse( new SolidBrush( color), rect);
     }
    }

    // ----------------------------------------------------------------------
    public bool bIsItSimilarTo( tEdge pEdgeAnother)
    {
      // Matches when both edges join the same two nodes in either direction, so an edge and its
      // reverse count as similar.
      if( pNodeBeg == null || pNodeEnd == null || pEdgeAnother.pNodeBeg == null || pEdgeAnother.pNodeEnd == null)
	  return false;
	  
	  if( pNodeBeg == pEdgeAnother.pNodeBeg && pNodeEnd == pEdgeAnother.pNodeEnd)
          return true;
      
      if( pNodeEnd == pEdgeAnother.pNodeBeg && pNodeBeg == pEdgeAnother.pNodeEnd)
        return true;

      return false;
	}  

   // ----------------------------------------------------------------------
   public tEdge GetNextPrefferablyStraight()
   {
     tEdge pEdgeNext;

     tEdge pEdgeFront = null;
     tEdge pEdgeLeft  = null;
     tEdge pEdgeRight = null;

     double Angle;

     // CONST.EMPTY marks a best deviation not yet found in each sector.
     double MinFront = CONST.EMPTY, 
            MinLeft  = CONST.EMPTY, 
            MinRight = CONST.EMPTY;

     if( pNodeEnd.pOutEdges.Count == 0)
       return null;

     for( int I = 0; I < pNodeEnd.pOutEdges.Count; I++)
     {
       pEdgeNext = pNodeEnd.pOutEdges[I];

       Angle = GetAngle( pEdgeNext);

       // Sectors: front |angle| ≤ 45°, left (45°, 135°], right [-135°, -45°). Each keeps the edge
       // closest to 0°, +90° or -90°. Angles 10°, 80° and -95° keep all three, and the 10° edge
       // wins.
       if( Math.Abs( Angle) <= 45 * Math.PI / 180)
       {
         if( MinFront == CONST.EMPTY || Math.Abs( Angle) < MinFront)
         {
           MinFront = Math.Abs( Angle);
           pEdgeFront = pEdgeNext;
         }
       }
       else
       if( Angle >  45 * Math.PI / 180 && Angle <= 135 * Math.PI / 180)
       {
         if( MinLeft == CONST.EMPTY || Math.Abs( Angle - 90 * Math.PI / 180) < MinLeft)
         {
           MinLeft = Math.Abs( Angle - 90 * Math.PI / 180);
           pEdgeLeft = pEdgeNext;
         }
       }
       else
       if( Angle < -45 * Math.PI /180 && Angle >= -135 * Math.PI / 180)
       {
         if( MinRight == CONST.EMPTY || Math.Abs( Angle + 90 * Math.PI / 180) < MinRight)
         {
           MinRight = Math.Abs( Angle + 90 * Math.PI / 180);
           pEdgeRight = pEdgeNext;
         }
       }
     }
     
     // Priority is front, then left, then right; if all sectors are empty (only sharp turns or a
     // U-turn beyond 135°) the first outgoing edge is returned, which may be the reverse edge.
     if( pEdgeFront != null) return pEdgeFront;
     if( pEdgeLeft  != null) return pEdgeLeft;
     if( pEdgeRight != null) return pEdgeRight;

     return pNodeEnd.pOutEdges[0];
   }

   // ----------------------------------------------------------------------
   public bool bIsItTwoWayEdge()
   {
     // Two-way means some edge leaving the end node leads straight back to the begin node;
     // GetReverseCounterpart runs the same search and returns that edge.
     for( int I = 0; I < pNodeEnd.pOutEdges.Count; I++)
     {
       if( pNodeEnd.pOutEdges[I].pNodeEnd == pNodeBeg)
         return true;
     }

     return false;
   }

    // ----------------------------------------------------------------------
    public tEdge GetReverseCounterpart()
    {
      for( int I = 0; I < pNodeEnd.pOutEdges.Count; I++)
      {
        if( pNodeEnd.pOutEdges[I].pNodeEnd == pNodeBeg)
          return pNodeEnd.pOutEdges[I];
      }

      return null;
    }    
  }

  // ----------------------------------------------------------------------
}
