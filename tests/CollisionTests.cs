/*
 * Runs CollisionForm through Tick to check its collision prediction and its screen mapping. A
 * driver heading at a crossing pedestrian is warned first and then gets a collision message, and
 * Restart clears it. A driver turned away is never warned. GeodeticToScreen places the origin at
 * the picture centre, with y growing upward.
 */
using System.Linq;
using System.Windows.Forms;
using Dijkstra;
using Xunit;

// ----------------------------------------------------------------------
public class CollisionTests
{
    [Fact]
    public void DriverHeadingIntoACrossingPedestrianIsWarnedThenCollides()
    {
        CollisionForm pForm = new CollisionForm();

        pForm.Tick();
        Assert.True(pForm.pPedestrians[0].bCollisionPredictStatus);
        // One tick already predicts the collision, with TimeOfCollision between 40 and 50. That
        // range agrees with the 45 to 50 ticks the message takes to appear below.
        Assert.InRange(pForm.pPedestrians[0].TimeOfCollision, 40, 50);

        int Ticks = 1;
        // The 200-tick cap ends the loop even if no collision is ever reported.
        while (pForm.strCollisionMessage == "" && Ticks < 200)
        {
            pForm.Tick();
            Ticks++;
        }

        Assert.Equal("Collision with Anna", pForm.strCollisionMessage);
        Assert.InRange(Ticks, 45, 50);

        pForm.Restart();
        Assert.Equal("", pForm.strCollisionMessage);
        // Restart clears the message and puts the driver back at Ygeo -100.
        Assert.Equal(-100, pForm.pDriver.Ygeo);
    }

    [Fact]
    public void DriverHeadingAwayIsNotWarned()
    {
        CollisionForm pForm = new CollisionForm();
        // The driver is turned before the first tick, so no prediction is ever made towards the
        // pedestrians.
        for (int i = 0; i < 157; i++)
            pForm.pDriver.TurnLeft();

        for (int i = 0; i < 200; i++)
        {
            pForm.Tick();
            Assert.DoesNotContain(pForm.pPedestrians, p => p.bCollisionPredictStatus);
        }
        Assert.Equal("", pForm.strCollisionMessage);
    }

    [Fact]
    public void GeodeticToScreenPutsTheOriginAtThePictureCentreAndYUp()
    {
        CollisionForm pForm = new CollisionForm();
        PictureBox pPicture = pForm.Controls.OfType<PictureBox>().Single();
        int X0, Y0, X1, Y1;

        pForm.GeodeticToScreen(0, 0, out X0, out Y0);
        pForm.GeodeticToScreen(10, 20, out X1, out Y1);

        Assert.Equal(pPicture.Width / 2, X0);
        Assert.Equal(pPicture.Height / 2, Y0);
        Assert.True(X1 > X0);
        Assert.True(Y1 < Y0);
        // The point (10, 20) moves twice as far vertically as horizontally, so both axes share one
        // scale and y is flipped.
        Assert.Equal(2 * (X1 - X0), Y0 - Y1);
    }
}
