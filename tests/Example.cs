/*
 * Helpers shared by the test classes. Dir walks up from the current directory to the nearest
 * "example" folder, and Load fills a new FormMain from its nodes, edges and lots files. Node looks
 * a node up by ID, and InCommaCulture runs a job with a comma decimal separator. Test
 * parallelization is switched off for the whole assembly, since InCommaCulture changes the static
 * FormMain.DecimalDelimeterType and the thread culture that any concurrently running test would
 * see.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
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
            // If no ancestor contains "example", GetDirectoryName finally returns null and
            // Path.Combine throws.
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

    // Runs a job as the program runs where the decimal separator is a comma.
    public static void InCommaCulture(Action pJob)
    {
        // Both the culture and the delimiter type are saved so the finally block can restore them
        // even when the job throws.
        CultureInfo pCulture = Thread.CurrentThread.CurrentCulture;
        int DelimeterType = FormMain.DecimalDelimeterType;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        FormMain.DecimalDelimeterType = CONST.COMMA_DELIMETER;
        try
        {
            pJob();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = pCulture;
            FormMain.DecimalDelimeterType = DelimeterType;
        }
    }
}
