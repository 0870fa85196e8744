/*
 * One grid cell's buckets: the nodes and edges assigned to it, with count properties that read the
 * list sizes.
 */
using Dijkstra;
using System.Collections.Generic;

public class tCubic
{
    public int AmountOfNodes
    {
        get
        {
            return pNodes.Count;
        }
    }
    public int AmountOfEdges
    {
        get
        {
            return pEdges.Count;
        }
    }
    public List<tNode> pNodes = new List<tNode>();
    public List<tEdge> pEdges = new List<tEdge>();

    public tCubic()
    {
    }
}
