/*
 * Exercises routing and exports on the example network: shortest paths by length and by cost, the
 * error without an end node, and multi-path on two-way streets. It also covers spanning-tree,
 * lot-route, lot-path and link-vertex exports, and the nearest lots. LoadWithBegEnd loads a fresh
 * network with the begin node and, optionally, the end node set. Links lists a found path's link
 * IDs from begin to end, and ReadRows splits an export into trimmed comma-separated cells without
 * its heading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dijkstra;
using Xunit;

// ----------------------------------------------------------------------
public class PathExportTests
{
    static FormMain LoadWithBegEnd(string strBeg, string strEnd)
    {
        FormMain pForm = Example.Load();
        pForm.pGraph.pNodeBeg = Example.Node(pForm, strBeg);
        pForm.pGraph.pNodeEnd = strEnd == null ? null : Example.Node(pForm, strEnd);
        return pForm;
    }

    static string[] Links(List<tEdge> pPath)
    {
        // pPathFound holds the edges from end to begin, so the IDs are reversed.
        return pPath.Select(e => e.ObjectID).Reverse().ToArray();
    }

    [Fact]
    public void ShortestPathByLengthAndByCostDiffer()
    {
        FormMain pForm = LoadWithBegEnd("11", "14");

        pForm.FindShortestPath(CONST.LENGTH_CRITERIA);
        // By length the route is 101, 102, 103, totalling 300. By cost a different five-link route
        // totals 260, and that total appears in the result text.
        Assert.Equal(new[] { "101", "102", "103" }, Links(pForm.pPathFound));
        Assert.Equal(300, pForm.pGraph.pNodeEnd.AccumLength, 6);

        pForm.FindShortestPath(CONST.COST_CRITERIA);
        Assert.Equal(new[] { "116", "107", "108", "109", "128" }, Links(pForm.pPathFound));
        Assert.Equal(260, pForm.pGraph.pNodeEnd.AccumCost, 6);
        Assert.Contains("cost 260", pForm.strLastResult);
    }

    [Fact]
    public void PathJobsWantBegAndEnd()
    {
        FormMain pForm = LoadWithBegEnd("11", null);

        Exception ex = Assert.Throws<Exception>(() => pForm.FindShortestPath(CONST.LENGTH_CRITERIA));
        // With pNodeEnd null the search throws a plain Exception whose message starts with "Pick
        // BEG".
        Assert.StartsWith("Pick BEG", ex.Message);
    }

    [Fact]
    public void MultiPathOnTwoWayStreetsGivesConnectedChainsFromEarlierPaths()
    {
        FormMain pForm = LoadWithBegEnd("11", "22");
        // Making the streets two-way raises the edge count to 34.
        pForm.MakeTwoWayStreets();
        Assert.Equal(34, pForm.pGraph.AmountOfEdges);

        pForm.MakeMultiPath();

        List<tPath> pPaths = pForm.pGraph.pListOfPaths;
        Assert.True(pPaths.Count > 1);
        Assert.Equal("11", pPaths[0].GetNodeBeg().NodeID);
        Assert.Equal("22", pPaths[0].GetNodeEnd().NodeID);
        // One path is a single edge ending at the end node.
        Assert.Contains(pPaths, p => p.pListOfEdges.Count == 1 && p.GetNodeEnd() == pForm.pGraph.pNodeEnd);
        for (int i = 1; i < pPaths.Count; i++)
        {
            List<tEdge> pEdges = pPaths[i].pListOfEdges;
            Assert.NotEmpty(pEdges);
            // Each later path is a connected chain in which every edge begins where the previous
            // one ended.
            for (int j = 1; j < pEdges.Count; j++)
                Assert.Same(pEdges[j - 1].pNodeEnd, pEdges[j].pNodeBeg);
            // Each later path has an edge that begins at a node where some earlier path also has
            // an edge beginning.
            Assert.Contains(pEdges, e => pPaths.Take(i).Any(p => p.pListOfEdges.Any(f => f.pNodeBeg == e.pNodeBeg)));
        }
    }

    static List<string[]> ReadRows(string strFile)
    {
        return File.ReadAllLines(strFile).Skip(1).Select(l => l.Split(',').Select(c => c.Trim()).ToArray()).ToList();
    }

    [Fact]
    public void SpanningTreesOfSmallSubGraphFollowCost()
    {
        FormMain pForm = LoadWithBegEnd("11", null);
        string strFile = Path.GetTempFileName();
        // The radius is read from this text box as text.
        pForm.pRadiusTextBox.Text = "150";

        pForm.ExportSpanningTrees(strFile, false);

        List<string[]> pRows = ReadRows(strFile);
        Assert.Equal(12, pRows.Count);
        Assert.All(pRows, r => Assert.Equal("11", r[0]));
        List<string[]> pFrom11 = pRows.Where(r => r[1] == "11").ToList();
        // Rows with 11 in column 1 must have 12, 21 and 22 in column 7. The row for 22 carries 21
        // in column 3 and 140 in column 9.
        Assert.Equal(new[] { "12", "21", "22" }, pFrom11.Select(r => r[7]).OrderBy(x => x).ToArray());
        string[] pTo22 = pFrom11.Single(r => r[7] == "22");
        Assert.Equal("21", pTo22[3]);
        Assert.Equal("140", pTo22[9]);
    }

    [Fact]
    public void AllLotRoutesHaveOneRowPerLotWithItsBoundsInAnyCultureAndRadiusMustBeANumber()
    {
        FormMain pForm = LoadWithBegEnd("11", null);
        string strFile = Path.GetTempFileName();

        pForm.ExportAllLotRoutes(strFile);

        Assert.StartsWith("RouteID,Node0,Node1,", File.ReadAllLines(strFile)[0]);
        List<string[]> pRows = ReadRows(strFile);
        Assert.Equal(2, pRows.Count);
        // There is one row per lot: node 14 reached by 3 links with 300 and 300, and node 31 by 2
        // links with 200 and 200. Columns 12 to 15 hold each route's bounds.
        Assert.Equal(new[] { "11", "14", "Shortest", "3", "300", "300" }, pRows[0].Skip(1).Take(6).ToArray());
        Assert.Equal(new[] { "Central Lot", "Underground", "12" }, pRows[0].Skip(9).Take(3).ToArray());
        Assert.Equal(new[] { "11", "31", "Shortest", "2", "200", "200" }, pRows[1].Skip(1).Take(6).ToArray());
        Assert.Equal(new[] { "31.77", "31.77", "35.21", "35.21317" }, pRows[0].Skip(12).ToArray());
        Assert.Equal(new[] { "31.77", "31.7718", "35.21", "35.21" }, pRows[1].Skip(12).ToArray());
        Example.InCommaCulture(() => pForm.ExportAllLotRoutes(strFile));
        // Under a comma culture the bounds must still be written with a dot.
        Assert.Equal(new[] { "31.77", "31.7718", "35.21", "35.21" }, ReadRows(strFile)[1].Skip(12).ToArray());

        // A radius that is not a number makes the export throw.
        pForm.pRadiusTextBox.Text = "far";
        Assert.Throws<Exception>(() => pForm.ExportAllLotRoutes(strFile));
    }

    [Fact]
    public void LotsAroundAreTheNearest()
    {
        FormMain pForm = LoadWithBegEnd("32", null);

        pForm.pGraph.pNodeBeg.FindLotsAround(1500, 1);

        // With a radius of 1500 from node 32, only lot 31 is listed.
        Assert.Equal(new[] { "31" }, pForm.pGraph.pNodeBeg.pListOfLotsAround.Select(n => n.NodeID));
    }

    [Fact]
    public void LotPathsAfterMultiPathKeepLengthsAndCosts()
    {
        FormMain pForm = LoadWithBegEnd("11", "14");
        string strBefore = Path.GetTempFileName();
        string strAfter = Path.GetTempFileName();
        pForm.ExportLotPaths(strBefore);

        pForm.MakeMultiPath();
        pForm.ExportLotPaths(strAfter);

        // MakeMultiPath must not change the exported lot paths, and the length search afterwards
        // must still total 300.
        Assert.Equal(File.ReadAllLines(strBefore), File.ReadAllLines(strAfter));
        pForm.FindShortestPath(CONST.LENGTH_CRITERIA);
        Assert.Equal(300, pForm.pGraph.pNodeEnd.AccumLength, 6);
    }

    [Fact]
    public void LinkVerticesGetHeadingsAndDistancesToEndAlsoWhereTheDecimalSeparatorIsAComma()
    {
        FormMain pForm = new FormMain();
        string strFile = Path.GetTempFileName();

        pForm.ExportLinkVertices(Example.File("link_vertices.csv"), strFile);

        List<string[]> pRows = ReadRows(strFile);
        // The five rows start with link 501 from node 11 to node 22. Column 8 holds headings in
        // degrees: about 90 (east) for the first vertex, just under 360 for the second, and -1 for
        // the last. Column 9 holds metres to the link end: about 200, 100 and 0.
        Assert.Equal(5, pRows.Count);
        Assert.Equal(new[] { "501", "11", "22", "Secondary Road", "3", "0" }, pRows[0].Take(6).ToArray());
        Assert.InRange(double.Parse(pRows[0][8]), 89.9, 90.1);
        Assert.InRange(360 - double.Parse(pRows[1][8]), 0, 0.1);
        Assert.Equal("-1", pRows[2][8]);
        Assert.Equal("0", pRows[2][9]);
        Assert.InRange(double.Parse(pRows[1][9]), 99.8, 100.2);
        Assert.InRange(double.Parse(pRows[0][9]), 199.8, 200.2);
        Assert.InRange(double.Parse(pRows[0][9]) - double.Parse(pRows[1][9]), 99.9, 100.1);

        string strComma = Path.GetTempFileName();
        Example.InCommaCulture(() => pForm.ExportLinkVertices(Example.File("link_vertices.csv"), strComma));
        // Exporting under a comma culture must give the same file line for line.
        Assert.Equal(File.ReadAllLines(strFile), File.ReadAllLines(strComma));
    }
}
