/*
 * One vertex of a link (tEdgeSeptember): its position in radians, the metres to the link's next
 * vertex, the heading to it and the metres along the link to the link's last vertex.
 */
using System;
using ParkGame;

/// <summary>
/// CalculateLength must run on every vertex of a link before CalculateHeadingAndDistToEnd, because
/// DistToEnd sums the Length values from this vertex onward.
/// </summary>
public class tVertexSeptember
{
    public tEdgeSeptember pEdge = null;
    public double Lat = 0, Lon = 0;
    public double Length = 0;
    /// <summary>
    /// -1 marks a vertex with no next vertex. Any other value is in radians in [0, 2π).
    /// </summary>
    public double Heading = -1;
    public double DistToEnd = 0;

    // ----------------------------------------------------------------------
    public void Set(tEdgeSeptember _pEdge, double _Lat, double _Lon)
    {
        pEdge = _pEdge;
        Lat = _Lat;
        Lon = _Lon;
    }

    // ----------------------------------------------------------------------
    tVertexSeptember GetNext()
    {
        // The position is found by searching the link's list, so each call is linear in the number
        // of vertices. A vertex missing from its link's list gets null.
        int I = pEdge.pListOfVertices.IndexOf(this);

        if (I < 0 || I == pEdge.pListOfVertices.Count - 1)
            return null;

        return pEdge.pListOfVertices[I + 1];
    }

    // ----------------------------------------------------------------------
    void GetEastNorthToNext(tVertexSeptember pNext, out double dEast, out double dNorth)
    {
        tItm pItm = new tItm();
        double X0, Y0, X1, Y1;

        // Both ends are projected with tItm, and the east and north offsets are differences of the
        // projected coordinates.
        pItm.GetItm(Lat, Lon, out X0, out Y0);
        pItm.GetItm(pNext.Lat, pNext.Lon, out X1, out Y1);

        dEast = X1 - X0;
        dNorth = Y1 - Y0;
    }

    // ----------------------------------------------------------------------
    public void CalculateLength()
    {
        double dEast, dNorth;
        tVertexSeptember pNext = GetNext();

        // The last vertex keeps Length 0, so it adds nothing to any DistToEnd.
        Length = 0;
        if (pNext == null)
            return;

        GetEastNorthToNext(pNext, out dEast, out dNorth);
        Length = Math.Sqrt(dEast * dEast + dNorth * dNorth);
    }

    // ----------------------------------------------------------------------
    public void CalculateHeadingAndDistToEnd()
    {
        double dEast, dNorth;
        tVertexSeptember pNext = GetNext();

        DistToEnd = 0;
        // For segment lengths 100, 100 and 0, the three vertices get DistToEnd 200, 100 and 0.
        for (int I = pEdge.pListOfVertices.IndexOf(this); I < pEdge.pListOfVertices.Count; I++)
            DistToEnd += pEdge.pListOfVertices[I].Length;

        if (pNext == null)
        {
            Heading = -1;
            return;
        }

        GetEastNorthToNext(pNext, out dEast, out dNorth);
        // Atan2(east, north) measures clockwise from north: due north gives 0, due east gives π/2,
        // and negative results are shifted into [0, 2π).
        Heading = Math.Atan2(dEast, dNorth);
        if (Heading < 0)
            Heading += 2 * Math.PI;
    }
}
