/*
 * Square-cell spatial grid over the Xgeo/Ygeo plane that buckets nodes and edges for local
 * lookups. Set must run first: it fixes the origin at the minimum corner and allocates enough
 * cells of side CubicSize to cover the given range. AddNode drops a node into its one cell, and
 * AddEdge registers an edge in every cell of the rectangle between its end cells.
 * GetAmountOfNodesInside then counts nodes over a block of cells.
 */
using Dijkstra;
using System;
using System.Linq;

public class tCubicsConstruction
{
    public double X0 = 0,
                  Y0 = 0,
                  CubicSize = 500;
    public tCubic[,] pCubics = null;
    public int Imax = 0;
    public int Jmax = 0;

    public void Set(double Xmin, double Xmax, double Ymin, double Ymax)
    {
        X0 = Xmin;
        Y0 = Ymin;

        // Adds one cell so the maximum coordinate still has a cell; e.g. X from 0 to 1200 with
        // size 500 gives 2.4, truncated to 2, plus 1 = 3 cells covering 0 to 1500.
        Imax = (int)((Xmax - Xmin) / CubicSize) + 1;
        Jmax = (int)((Ymax - Ymin) / CubicSize) + 1;
        if (Imax < 1) Imax = 1;
        if (Jmax < 1) Jmax = 1;
        pCubics = new tCubic[Imax, Jmax];

        for (int i = 0; i < Imax; i++)
        {
            for (int j = 0; j < Jmax; j++)
            {
                pCubics[i, j] = new tCubic();
            }
        }
    }

    public void AddNode(tNode pNode)
    {
        // The cell index truncates toward zero; the node's coordinates must lie inside the range
        // given to Set.
        int I = (int)((pNode.Xgeo - X0) / CubicSize);
        int J = (int)((pNode.Ygeo - Y0) / CubicSize);

        pCubics[I, J].pNodes.Add(pNode);
    }

    public void AddEdge(tEdge pEdge)
    {
        // The edge goes into every cell of the rectangle spanned by its two end cells; this covers
        // all cells the segment crosses and may include extra corner cells.
        int IsBeg = (int)((pEdge.pNodeBeg.Xgeo - X0) / CubicSize);
        int JsBeg = (int)((pEdge.pNodeBeg.Ygeo - Y0) / CubicSize);
        int IsEnd = (int)((pEdge.pNodeEnd.Xgeo - X0) / CubicSize);
        int JsEnd = (int)((pEdge.pNodeEnd.Ygeo - Y0) / CubicSize);
        // These locals hide the fields Imax and Jmax within this method.
        int Imin, Imax;
        int Jmin, Jmax;

        Imin = Math.Min(IsBeg, IsEnd);
        Imax = Math.Max(IsBeg, IsEnd);
        Jmin = Math.Min(JsBeg, JsEnd);
        Jmax = Math.Max(JsBeg, JsEnd);

        for (int i = Imin; i <= Imax; i++)
        {
            for (int j = Jmin; j <= Jmax; j++)
            {
                pCubics[i, j].pEdges.Add(pEdge);
            }
        }
    }

    public void GetCubicCoordinates(double X, double Y, out int I, out int J)
    {
        I = (int)((X - X0) / CubicSize);
        J = (int)((Y - Y0) / CubicSize);
    }

    // Get amount of nodes inside a square with adjacent cubics 
    public int GetAmountOfNodesInside(int IcubMin, int IcubMax, int JcubMin, int JcubMax)
    {
        // Both bounds are inclusive and must be valid cell indices.
        int Amount = 0;

        for (int i = IcubMin; i <= IcubMax; i++)
        {
            for (int j = JcubMin; j <= JcubMax; j++)
            {
                Amount += pCubics[i, j].AmountOfNodes;
            }
        }

        return Amount;
    }
}
