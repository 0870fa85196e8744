/*
 * Checks the Jacobi eigen-solver in COMMON and the geometry types tTripleAnglePoint,
 * tSectorAngle2PI and tSegmentXY. Axes reads a frame's three axis vectors as rows, and Frame
 * builds a frame directly from given axes. AssertRightHandedOrthonormal requires the axes to have
 * unit length, to be mutually perpendicular, and to satisfy x × y = z.
 */
using System;
using System.Linq;
using Xunit;

// ----------------------------------------------------------------------
public class GeometryTests
{
    static double Dot(double[] a, double[] b)
    {
        return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
    }

    static double[][] Axes(tTripleAnglePoint pFrame)
    {
        return new[]
        {
            new[] { pFrame.Get_xX(), pFrame.Get_xY(), pFrame.Get_xZ() },
            new[] { pFrame.Get_yX(), pFrame.Get_yY(), pFrame.Get_yZ() },
            new[] { pFrame.Get_zX(), pFrame.Get_zY(), pFrame.Get_zZ() }
        };
    }

    static void AssertRightHandedOrthonormal(tTripleAnglePoint pFrame)
    {
        double[][] pAxes = Axes(pFrame);
        double X, Y, Z;

        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                Assert.Equal(i == j ? 1 : 0, Dot(pAxes[i], pAxes[j]), 9);
        COMMON.VectorMultiplication(pAxes[0][0], pAxes[0][1], pAxes[0][2], pAxes[1][0], pAxes[1][1], pAxes[1][2], out X, out Y, out Z);
        // A dot product of 1 means x × y equals z, which makes the frame right-handed; a
        // left-handed frame would give -1.
        Assert.Equal(1, Dot(new[] { X, Y, Z }, pAxes[2]), 9);
    }

    static tTripleAnglePoint Frame(double[] x, double[] y, double[] z)
    {
        tTripleAnglePoint pFrame = new tTripleAnglePoint();
        pFrame.SetParameters(CONST.RIGHT, CONST.RIGHT, 0, 0, 0, x[0], x[1], x[2], y[0], y[1], y[2], z[0], z[1], z[2]);
        return pFrame;
    }

    [Fact]
    public void JacobiGivesEigenvectorsOfASymmetricMatrix()
    {
        // The upper 2×2 block has eigenvalues 2 - 1 = 1 and 2 + 1 = 3, with vectors along (1, -1,
        // 0) and (1, 1, 0). The last axis gives eigenvalue 5.
        double[,] pMatrix = { { 2, 1, 0 }, { 1, 2, 0 }, { 0, 0, 5 } };
        double[,] pVectors = new double[3, 3];
        double[] pFactors = new double[3];

        Assert.True(COMMON.bOwnVectorsByJacobi(pMatrix, pVectors, pFactors, 3));

        Assert.Equal(new[] { 1.0, 3.0, 5.0 }, new[] { pFactors[0], pFactors[1], pFactors[2] }.OrderBy(f => f).Select(f => Math.Round(f, 9)));
        // Each row k of pVectors must satisfy A·v = λ·v with λ = pFactors[k], checked one
        // component at a time.
        for (int k = 0; k < 3; k++)
            for (int i = 0; i < 3; i++)
            {
                double Av = 0;
                for (int j = 0; j < 3; j++)
                    Av += pMatrix[i, j] * pVectors[k, j];
                Assert.Equal(pFactors[k] * pVectors[k, i], Av, 9);
            }
        Assert.Equal(1, pVectors[0, 0] * pVectors[0, 0] + pVectors[0, 1] * pVectors[0, 1] + pVectors[0, 2] * pVectors[0, 2], 9);
    }

    [Fact]
    public void SectorMergeCoversTheGapWhenTheOtherRunsRoundIt()
    {
        // The wide sector covers 0..4 radians. Sector (3, 3.5) covers 3..6.5, passing 2π to reach
        // about 0.22, so it overlaps both ends and closes the gap.
        tSectorAngle2PI pWide = new tSectorAngle2PI(0, 4);

        Assert.True(pWide.Merge(new tSectorAngle2PI(3, 3.5)).bIsItFullCircle);
        Assert.True(new tSectorAngle2PI(3, 3.5).Merge(pWide).bIsItFullCircle);

        // Sector (1, 1) covers 1..2, inside 0..4, so the merge keeps start 0 and width 4. Merging
        // with an equal sector does not close the circle either.
        tSectorAngle2PI pMerged = pWide.Merge(new tSectorAngle2PI(1, 1));
        Assert.False(pMerged.bIsItFullCircle);
        Assert.Equal(0, pMerged.AngleOfSectorStart);
        Assert.Equal(4, pMerged.AngleOfSectorWidth);
        Assert.False(pWide.Merge(new tSectorAngle2PI(0, 4)).bIsItFullCircle);
    }

    [Fact]
    public void AngleBetweenParallelSegmentsIsZero()
    {
        // (1, 5) and (2, 10) point the same way with different lengths, so once normalized the
        // angle must be exactly 0.
        tSegmentXY pShort = new tSegmentXY { pPointBeg = new tPointXY(), pPointEnd = new tPointXY { X = 1, Y = 5 } };
        tSegmentXY pLong = new tSegmentXY { pPointBeg = new tPointXY(), pPointEnd = new tPointXY { X = 2, Y = 10 } };
        pShort.Normalize();
        pLong.Normalize();

        Assert.Equal(0, pShort.GetAngleInDegrees(pLong));
    }

    [Fact]
    public void FrameRealignmentsKeepARightHandedFrame()
    {
        double[] e1 = { 1, 0, 0 }, e2 = { 0, 1, 0 }, e3 = { 0, 0, 1 };

        tTripleAnglePoint pFrame = Frame(e1, e2, e3);
        // Assigning the current x axis again must leave all three axes unchanged.
        pFrame.AssignNew_x(1, 0, 0);
        Assert.Equal(new[] { e1, e2, e3 }, Axes(pFrame));

        pFrame = Frame(e1, e2, e3);
        // A beam whose two ends are the same point must still give a right-handed orthonormal
        // frame.
        pFrame.SetAsBeam(new tPoint(5, 5, 0), new tPoint(5, 5, 0));
        AssertRightHandedOrthonormal(pFrame);

        double s = Math.Sqrt(0.5);
        // The starting z = (√0.5, 0, √0.5) is not perpendicular to x = (0, 0, -1), since their dot
        // product is -√0.5. Set_xDown_zFixed must still leave x pointing down and the frame
        // right-handed and orthonormal.
        pFrame = Frame(new[] { 0.0, 0, -1 }, e2, new[] { s, 0, s });
        pFrame.Set_xDown_zFixed();
        Assert.True(pFrame.Get_xZ() < 0);
        AssertRightHandedOrthonormal(pFrame);
    }
}
