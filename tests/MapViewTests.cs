/*
 * Loads the example network and checks what is read and how the view places points. It checks
 * twelve nodes in ascending ID order, the fields of edge 107, link 120's permit flag and the lot
 * data, plus the loader's message for a nodes file without NODEID. It also checks that the view
 * origin lands at the picture centre and that a 100-unit offset moves a point by about
 * 100/ScaleView pixels.
 */
using System;
using System.IO;
using Xunit;

// ----------------------------------------------------------------------
public class MapViewTests
{
    [Fact]
    public void LoadingTheExampleNetworkArrangesNodesAndReadsEdgesAndLots()
    {
        Dijkstra.FormMain pForm = Example.Load();

        Assert.Equal(12, pForm.pGraph.AmountOfNodes);
        // pNodes must hold the node IDs in ascending order.
        Assert.Equal(new[] { "11", "12", "13", "14", "21", "22", "23", "24", "31", "32", "33", "34" },
                     pForm.pGraph.pNodes.ConvertAll(n => n.NodeID).ToArray());

        Dijkstra.tEdge pEdge = pForm.pGraph.GetEdgeByObjectID("107");
        Assert.Equal("21", pEdge.pNodeBeg.NodeID);
        Assert.Equal("22", pEdge.pNodeEnd.NodeID);
        Assert.Equal(40, pEdge.Cost);
        Assert.Equal("Main_St", pEdge.StreetE);
        Assert.Equal("Rehov_Rashi", pEdge.StreetH);
        Assert.Equal(CONST.STREET_TYPE_MAIN_ROAD, pEdge.StreetType);
        // Link 120 is read with bRpermit false.
        Assert.False(pForm.pGraph.GetEdgeByObjectID("120").bRpermit);

        Assert.True(Example.Node(pForm, "14").bThisNodeIsLot);
        Assert.Equal(12, Example.Node(pForm, "14").PriceOfLot);
        Assert.Equal(2, pForm.pGraph.AmountOfLots);
    }

    [Fact]
    public void NodesFileWithoutNodeIdGivesTheLoadersMessage()
    {
        string strFile = Path.GetTempFileName();
        // The tab-separated heading has ID where NODEID is required.
        File.WriteAllText(strFile, "ID\tLat\tLon\n1\t31.77\t35.21\n");

        Exception ex = Assert.ThrowsAny<Exception>(() => new Dijkstra.FormMain().LoadNodes(strFile));

        Assert.Equal("Heading should contain the fields: NODEID, Lat, Lon.", ex.Message);
    }

    [Fact]
    public void ViewCentreIsPictureCentreAndNorthIsUp()
    {
        Dijkstra.FormMain pForm = Example.Load();
        System.Windows.Forms.PictureBox pPicture = pForm.GetPictureBox1();
        tPoint pCentre = pForm.pScreenOrigin.GetOriginPoint();
        int w, h, wNorth, hNorth, wEast, hEast;

        // The origin must map to within one pixel of the centre, allowing for integer halving of
        // odd sizes.
        Assert.True(pForm.bGetScreenCoordinates(pCentre.N, pCentre.E, out w, out h));
        Assert.True(pForm.bGetScreenCoordinates(pCentre.N, pCentre.E + 100, out wNorth, out hNorth));
        Assert.True(pForm.bGetScreenCoordinates(pCentre.N + 100, pCentre.E, out wEast, out hEast));

        Assert.InRange(w, pPicture.Width / 2 - 1, pPicture.Width / 2 + 1);
        Assert.InRange(h, pPicture.Height / 2 - 1, pPicture.Height / 2 + 1);
        // Adding 100 to the E argument moves the point up and adding 100 to N moves it right, each
        // by 100/ScaleView pixels within a 2-pixel rounding margin.
        Assert.InRange(h - hNorth, 100 / pForm.ScaleView - 2, 100 / pForm.ScaleView + 2);
        Assert.InRange(wEast - w, 100 / pForm.ScaleView - 2, 100 / pForm.ScaleView + 2);
    }
}
