/*
 * Plays the parking game on the example network through FormMain's public members. Statuses
 * flattens every street parking status in edge order, so two graphs can be compared entry by
 * entry. StartOnSouthSt starts a game on link 101 after the caller edits the set-up page.
 * DriveUntil ticks the game and records each new current edge until a stop test, the end of the
 * game or a tick limit. The tests cover saving and loading parkings, set-up values reaching the
 * car, the junction log, cruise control and parking.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dijkstra;
using Xunit;

// ----------------------------------------------------------------------
public class GameTests
{
    static int[] Statuses(FormMain pForm)
    {
        // Statuses are compared as ints, and the CONST.PARAM_ values are cast back to double to be
        // found among them.
        return pForm.pGraph.pEdges.SelectMany(e => e.pListOfGameParking).Select(p => (int)p.GetParameter()).ToArray();
    }

    [Fact]
    public void StreetParkingsSurviveSaveAndLoadInAnyCultureAndChangeAndUnknownStatusIsRefused()
    {
        FormMain pForm = Example.Load();
        string strFile = Path.GetTempFileName();
        // An occupancy of 0.5 on both road types lets generation produce both free and occupied
        // places, which the assertions below require.
        pForm.pSetUpForm.pParamPage.PinitialMainRoad = 0.5;
        pForm.pSetUpForm.pParamPage.PinitialOtherRoad = 0.5;

        pForm.GenerateStreetParkings();
        int[] pSaved = Statuses(pForm);
        pForm.SaveStreetParkings(strFile);
        FormMain pFormLoaded = Example.Load();
        pFormLoaded.LoadStreetParkings(strFile);

        // The example network has 415 places, none of them on link 120.
        Assert.Equal(415, pSaved.Length);
        Assert.Contains(CONST.PARAM_GREEN, pSaved.Select(x => (double)x));
        Assert.Contains(CONST.PARAM_RED, pSaved.Select(x => (double)x));
        Assert.Equal(pSaved, Statuses(pFormLoaded));
        Assert.Empty(pForm.pGraph.GetEdgeByObjectID("120").pListOfGameParking);

        // Saving and loading again under a comma culture must give the same statuses.
        Example.InCommaCulture(() => { pForm.SaveStreetParkings(strFile); pFormLoaded.LoadStreetParkings(strFile); });
        Assert.Equal(pSaved, Statuses(pFormLoaded));

        int Occupied = pSaved.Count(x => x == CONST.PARAM_RED);
        // With both arguments one more than the occupied count, the call must return within 10
        // seconds and leave the number of occupied places unchanged.
        Assert.True(Task.Run(() => pFormLoaded.pGraph.ChangeStreetParking(Occupied + 1, Occupied + 1)).Wait(10000));
        Assert.Equal(Occupied, Statuses(pFormLoaded).Count(x => x == CONST.PARAM_RED));

        // The status PARKED is not one of the accepted values, so loading must throw with the
        // message "Unvalid Status".
        File.WriteAllText(strFile, "LinkID,X,Y,Status,Dist_To_Fnode\n101,220058.5,630857,PARKED,10\n");
        Exception ex = Assert.ThrowsAny<Exception>(() => pFormLoaded.LoadStreetParkings(strFile));
        Assert.Equal("Unvalid Status", ex.Message);
    }

    static FormMain StartOnSouthSt(Action<tParamPage> pSetUp)
    {
        FormMain pForm = Example.Load();
        tParamPage pParamPage = pForm.pSetUpForm.pParamPage;
        // The index is the position of link 101 in pEdges, the same order in which SetUpForm lists
        // the streets.
        pParamPage.InitialIndex = pForm.pGraph.pEdges.IndexOf(pForm.pGraph.GetEdgeByObjectID("101"));
        // The caller's edits land before StartGame, so the game starts with the edited page.
        pSetUp(pParamPage);
        pForm.StartGame();
        return pForm;
    }

    static List<tEdge> DriveUntil(FormMain pForm, Func<tEdge, bool> bStop, int MaxTicks = 5000)
    {
        List<tEdge> pVisited = new List<tEdge> { pForm.pCar.GetEdgeCurrent() };
        // The stop test runs before each tick, so an edge that already satisfies it means no tick
        // runs at all.
        for (int i = 0; i < MaxTicks && pForm.bGameMode && !bStop(pForm.pCar.GetEdgeCurrent()); i++)
        {
            pForm.GameTick();
            // An edge is recorded only when it differs from the last one recorded, and only while
            // the game still runs.
            if (pForm.bGameMode && pForm.pCar.GetEdgeCurrent() != pVisited.Last())
                pVisited.Add(pForm.pCar.GetEdgeCurrent());
        }
        return pVisited;
    }

    [Fact]
    public void GameTakesTheSetUpAndLogsEachJunction()
    {
        // Index 2 picks 4000 from DraftForceValues and 15 from DecelerationValues. These are
        // asserted below as Feng and BreakAcceleration.
        FormMain pForm = StartOnSouthSt(p => { p.DraftForceIndex = 2; p.DecelerationIndex = 2; });

        Assert.True(pForm.bGameMode);
        Assert.Equal(4000, pForm.pCar.Feng);
        Assert.Equal(15, pForm.pCar.BreakAcceleration);
        Assert.Equal(5, pForm.pCar.GetSpeed());
        Assert.True(pForm.pGraph.GetTotalAmountOfStreetParking() > 0);

        DriveUntil(pForm, e => e.ObjectID != "101");
        Assert.Equal("102", pForm.pCar.GetEdgeCurrent().ObjectID);
        // The game time on reaching link 102 must lie between 9 and 12.
        Assert.InRange(pForm.prTimeGame, 9, 12);
        pForm.StopGame("stop");

        // Each row after the heading belongs to node 12: one row per edge leaving it, with 1
        // marking the chosen edge 12-13.
        string[] pLog = File.ReadAllLines("Junctions.csv");
        Assert.Equal("Time,NodeID,Edge,Chosen", pLog[0]);
        Assert.Equal(new[] { "12-13,1", "12-11,0", "12-22,0" }, pLog.Skip(1).Select(l => string.Join(",", l.Split(',').Skip(2))).ToArray());
        Assert.All(pLog.Skip(1), l => Assert.Equal("12", l.Split(',')[1]));
        Assert.False(pForm.bGameMode);
    }

    [Fact]
    public void CruiseControlFollowsTheRouteToTheDestinationStreetAndWithoutARouteKeepsTheNextStreet()
    {
        FormMain pForm = StartOnSouthSt(p => { });
        pForm.pSetUpForm.pDestinationGameEdge = pForm.pGraph.GetEdgeByObjectID("117");
        List<tEdge> pRoute = new List<tEdge>();

        pForm.pCar.ActivateCruiseControl();
        Assert.True(pForm.pCar.bCruiseControlOn);
        // The expected route is found by length from node 12 to node 21. FindPath fills it end
        // first, so it is reversed and the starting link 101 is put in front.
        pForm.pGraph.FindPath(Example.Node(pForm, "12"), Example.Node(pForm, "21"), CONST.LENGTH_CRITERIA, 1e10, pRoute);
        pRoute.Reverse();
        pRoute.Insert(0, pForm.pGraph.GetEdgeByObjectID("101"));

        List<tEdge> pVisited = DriveUntil(pForm, e => e.pNodeEnd.NodeID == "21");
        pForm.StopGame("stop");

        Assert.Equal(pRoute.Select(e => e.ObjectID), pVisited.Select(e => e.ObjectID));
        // Cruise control must leave link 101 by a different way than the straight-ahead link 102.
        Assert.NotEqual("102", pVisited[1].ObjectID);

        pForm = StartOnSouthSt(p => { });
        // When the destination is already the next edge, cruise control must keep that edge.
        pForm.pSetUpForm.pDestinationGameEdge = pForm.pGraph.GetEdgeByObjectID("102");
        tEdge pNext = pForm.pCar.GetEdgeNext();
        pForm.pCar.ActivateCruiseControl();
        Assert.Same(pNext, pForm.pCar.GetEdgeNext());
        DriveUntil(pForm, e => e.ObjectID != "101");
        Assert.True(pForm.bGameMode);
        pForm.StopGame("stop");
    }

    [Fact]
    public void ParkingOnlyOnThePlaceOfferedWithinSevenMetresOccupiesItAndStopsTheGame()
    {
        // All places start free and never vacate, so only the statuses set below count.
        FormMain pForm = StartOnSouthSt(p => { p.PinitialOtherRoad = 0; p.PinitialMainRoad = 0; p.PvacateMainRoadIndex = 0; p.PvacateOtherRoadIndex = 0; });
        tEdge pEdge = pForm.pGraph.GetEdgeByObjectID("101");
        Bitmap pBitmap = new Bitmap(pForm.GetPictureBox1().Width, pForm.GetPictureBox1().Height);
        // The place chosen is the one nearest to 50 m from the link's begin node. Every other
        // place is marked occupied, so only this one can be offered.
        tPoint pPlace = pEdge.pListOfGameParking.OrderBy(p => Math.Abs(pEdge.GetAlongDistanceToNodeBeg(p.N, p.E) - 50)).First();
        double Along = pEdge.GetAlongDistanceToNodeBeg(pPlace.N, pPlace.E);
        foreach (tPoint p in pEdge.pListOfGameParking.Where(p => p != pPlace))
            p.SetParameter(CONST.PARAM_RED);

        // The picture is drawn before each Park, as on screen. The first Park happens while the
        // place is still far ahead, so the game must go on.
        for (int i = 0; i < 6; i++)
            pForm.pCar.Break();
        pForm.GetPictureBox1().DrawToBitmap(pBitmap, new Rectangle(Point.Empty, pBitmap.Size));
        pForm.Park();
        Assert.True(pForm.bGameMode);

        // Ticking stops once the car is within 6.5 m of the place, inside the seven metres named
        // by the test.
        while (pForm.bGameMode && pForm.pCar.GetAlongCurrent() < Along - 6.5)
            pForm.GameTick();
        pForm.GetPictureBox1().DrawToBitmap(pBitmap, new Rectangle(Point.Empty, pBitmap.Size));
        pForm.Park();

        Assert.False(pForm.bGameMode);
        // The result must name the street, the link and the place's distance from node 11 rounded
        // to one decimal.
        Assert.StartsWith("Parked on South_St (link 101, " + COMMON.MyRound(Along, 1) + " m from node 11)", pForm.strLastResult);
        Assert.Equal(CONST.PARAM_RED, pPlace.GetParameter());
    }
}
