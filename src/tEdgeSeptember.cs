/*
 * Holds one link (its ID, end-node IDs, type, declared vertex count and a list of vertices in
 * radians) and writes it out as CSV rows. Vertices are appended with AddVertex.
 * CalculateLenghtsAndHeadingsAndDistToEndsOfAllVertices then fills their derived values, and
 * PrintToFile writes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class tEdgeSeptember
{
    public List<tVertexSeptember> pListOfVertices = new List<tVertexSeptember>();
    /// <summary>
    /// Nvertices is the count passed to SetParameters and may differ from AmountOfVertices, the
    /// number actually added.
    /// </summary>
    public int FNodeId = 0, TNodeId = 0, Nvertices = 0;
    public string LinkId = "", LINKTYPE = "";
    public int AmountOfVertices { get { return pListOfVertices.Count; } }
    public void SetParameters(string _LinkId,int _FNodeId,int _TNodeId,string _LINKTYPE,int _Nvertices)
    {
        LinkId = _LinkId;        
        FNodeId = _FNodeId;
        TNodeId = _TNodeId;
        LINKTYPE = _LINKTYPE;
        Nvertices = _Nvertices;
    }
    public void AddVertex(double Lat, double Lon)
    {
        tVertexSeptember pVertex = new tVertexSeptember();
        pVertex.Set(this,Lat,Lon);
        pListOfVertices.Add(pVertex);
    }
    public void CalculateLenghtsAndHeadingsAndDistToEndsOfAllVertices()
    {
        // The work is split into two passes, so every vertex has its length before any heading or
        // distance to end is computed.
        for (int i = 0; i < pListOfVertices.Count; i++)
            pListOfVertices[i].CalculateLength();
        for (int i = 0; i < pListOfVertices.Count; i++)
            pListOfVertices[i].CalculateHeadingAndDistToEnd();
    }
    public void PrintToFile(System.IO.StreamWriter pStreamWriter)
    {
        double LAT, LON, HEADING, DISTTOEND;
        for (int i = 0; i < pListOfVertices.Count; i++)
        {
            LAT = COMMON.MyRound(180.0 / Math.PI * pListOfVertices[i].Lat, 6);
            LON = COMMON.MyRound(180.0 / Math.PI * pListOfVertices[i].Lon, 6);
            // A heading of -1 marks "none" and is printed as -1 without conversion to degrees.
            if (pListOfVertices[i].Heading != -1)
                HEADING = COMMON.MyRound(pListOfVertices[i].Heading * 180.0 / Math.PI, 6);
            else
                HEADING = -1;
            DISTTOEND = COMMON.MyRound(pListOfVertices[i].DistToEnd, 1);
            // Invariant culture keeps the decimal separator a period whatever the system locale,
            // so commas only separate fields.
            pStreamWriter.WriteLine(LinkId.ToString() + "," + FNodeId.ToString() + "," + TNodeId.ToString() + "," + LINKTYPE + "," + Nvertices.ToString() + "," +
                i.ToString() + "," + LAT.ToString(CultureInfo.InvariantCulture) + "," + LON.ToString(CultureInfo.InvariantCulture) + "," + HEADING.ToString(CultureInfo.InvariantCulture) + "," + DISTTOEND.ToString(CultureInfo.InvariantCulture));
        }
    }
}
