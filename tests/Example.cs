using System.IO;
using Dijkstra;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// ----------------------------------------------------------------------
// Finds example/ and opens the main window on its network as File -> Load does.
static class Example
{
    public static string Dir
    {
        get
        {
            string strDir = Directory.GetCurrentDirectory();
            while (!Directory.Exists(Path.Combine(strDir, "example")))
                strDir = Path.GetDirectoryName(strDir);
            return Path.Combine(strDir, "example");
        }
    }

    public static string File(string strName)
    {
        return Path.Combine(Dir, strName);
    }

    public static FormMain Load()
    {
        FormMain pForm = new FormMain();
        pForm.LoadNodes(File("nodes.txt"));
        pForm.LoadEdges(File("edges.txt"));
        pForm.LoadLots(File("lots.txt"));
        return pForm;
    }

    public static tNode Node(FormMain pForm, string NodeID)
    {
        return pForm.pGraph.GetNodeWithThisNodeID(NodeID);
    }
}
