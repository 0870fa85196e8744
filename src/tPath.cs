/*
 * Holds a route as an ordered chain of edges in which each edge begins where the previous one
 * ends. A route is traced backwards from a final edge through tree-member edges. It can be cut
 * into a prefix or suffix at a node and joined end-to-start with another route. Finally it is
 * registered on its edges and begin nodes.
 */
using Dijkstra;
using System.Collections.Generic;

public class tPath
{
	public tPath()
	{
	}
	public List<tEdge> pListOfEdges = new List<tEdge>();
	/// <summary>
	/// Walks back from pEdgeFinal, asking each edge for the tree edge entering its begin node,
	/// until an edge begins at pNodeStart. Each new edge ends where the chain begins, so AddEdge
	/// prepends it and the list reads start to finish. A final edge outside the tree leaves the
	/// path empty, and a chain that runs out leaves it partial.
	/// </summary>
	public void SetByFinalEdgeAndStartNode(tEdge pEdgeFinal, tNode pNodeStart)
	{
		tEdge pEdgeTemp = pEdgeFinal;

		if (!pEdgeFinal.bSTmember)
			return;

		AddEdge(pEdgeTemp);

	
		if (pEdgeTemp.pNodeBeg == pNodeStart)
			return;


		while ((pEdgeTemp = pEdgeTemp.GetST_EdgeIncomingToNode(pEdgeTemp.pNodeBeg)) != null)
		{
			AddEdge(pEdgeTemp);
			if (pEdgeTemp.pNodeBeg == pNodeStart)
				return;
		}
	}

	public void AddEdge(tEdge pEdge)
	{
		if(pListOfEdges.Count == 0)
		{
			pListOfEdges.Add(pEdge);
		}
		else
		{
			// An edge that touches neither end is dropped silently, so the list always stays one
			// connected chain.
			if (pEdge.pNodeBeg == GetNodeEnd())
				pListOfEdges.Add(pEdge);
			else if(pEdge.pNodeEnd == GetNodeBeg())
				pListOfEdges.Insert(0, pEdge);
		}
	}

	/// <summary>
	/// Keeps edges up to and including the first one ending at pNodeSpec, e.g. A→B, B→C with C
	/// gives both and with D gives null.
	/// </summary>
	public tPath GetSegmentFromBeginningToNodeSpec(tNode pNodeSpec)
	{
		tPath pPathSegment = new tPath();
		for (int i = 0; i < pListOfEdges.Count; i++)
		{
			pPathSegment.AddEdge(pListOfEdges[i]);
			if (pListOfEdges[i].pNodeEnd == pNodeSpec)
				return pPathSegment;
		}
		return null;
	}

	/// <summary>
	/// Starts at the first edge beginning at pNodeSpec and returns null when no edge begins there.
	/// </summary>
	public tPath GetSegmentFromNodeSpecToEnd(tNode pNodeSpec)
	{
		tPath pPathSegment = new tPath();
		int n = -1;
		for (int i = 0; i < pListOfEdges.Count; i++)
		{
			if (pListOfEdges[i].pNodeBeg == pNodeSpec)
			{
				n = i;
				break;
			}
		}
		if (n < 0)
			return null;

		for (int i = n; i < pListOfEdges.Count; i++)
			pPathSegment.AddEdge(pListOfEdges[i]);
		return pPathSegment;
	}

	public void AddPath(tPath pPathToAdd)
	{
		if (pPathToAdd == null || pPathToAdd.pListOfEdges.Count == 0)
			return;
		if (pListOfEdges.Count == 0)
		{
			for (int i = 0; i < pPathToAdd.pListOfEdges.Count; i++)
				AddEdge(pPathToAdd.pListOfEdges[i]);
		}
		else
		{
			if (pPathToAdd.GetNodeBeg() == GetNodeEnd())
			{
				for (int i = 0; i < pPathToAdd.pListOfEdges.Count; i++)
					AddEdge(pPathToAdd.pListOfEdges[i]);
			}
			else if (pPathToAdd.GetNodeEnd() == GetNodeBeg())
			{
				// Inserting from the last edge backwards at index 0 keeps the added path in its
				// own order ahead of this one.
				for (int i = pPathToAdd.pListOfEdges.Count - 1; i >= 0; i--)
					pListOfEdges.Insert(0, pPathToAdd.pListOfEdges[i]);
			}
		}
	}

	/// <summary>
	/// Each call adds this path to every begin node's list again, so calling it twice gives
	/// duplicates.
	/// </summary>
	public void Process()
	{
		for (int i = 0; i < pListOfEdges.Count; i++)
		{
			pListOfEdges[i].bMultiPathEngaged = true;
			pListOfEdges[i].pNodeBeg.pListOfMultipaths.Add(this);
		}
	}

	public tNode GetNodeBeg()
	{
		return pListOfEdges.Count != 0 ? pListOfEdges[0].pNodeBeg : null;
	}
	public tNode GetNodeEnd()
	{
		return pListOfEdges.Count != 0 ? pListOfEdges[pListOfEdges.Count - 1].pNodeEnd : null;
	}

}
