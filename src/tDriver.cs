/*
 * Models a vehicle as a local frame (pOrigin) whose x axis is the unit heading, advances it by
 * Velocity along that axis on each MakeMove, draws it on the CollisionForm, and computes the
 * sector of headings that would bring it within Radius of a pedestrian's path.
 * SetInitialPositionAndOrientation must run first to build an orthonormal frame. TurnLeft,
 * TurnRight, Accelerate and Brake change the frame or speed between moves. bGetCollisionSector
 * stores pedestrian-line geometry in LX, LY, NX, NY, Xc, Yc, N0 and l0, which GetAngleInGeodetic
 * reads afterwards.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

class tDriver
{
    /// <summary>
    /// Filled by bGetCollisionSector. LX, LY is the pedestrian direction, NX, NY that direction
    /// turned by +90°, and Xc, Yc the driver position projected onto the pedestrian line.
    /// </summary>
    private double Xc, Yc, LX, LY, NX, NY;
    /// <summary>
    /// N0 is the driver's signed offset from the pedestrian line along NX, NY, and l0 is its
    /// position along the line measured back toward the pedestrian.
    /// </summary>
    public double N0, l0;
    public double AlphaSolution1, AlphaSolution2;

    public double Xgeo { get { return pOrigin.GetXor(); } }
    public double Ygeo { get { return pOrigin.GetYor(); } }
    /// <summary>
    /// The heading axis of the frame, so its length is independent of Velocity.
    /// </summary>
    public double vX { get { return pOrigin.Get_xX(); } }
    public double vY { get { return pOrigin.Get_xY(); } }

    Dijkstra.CollisionForm pMyCollisionForm = null;
    tTripleAnglePoint pOrigin = new tTripleAnglePoint();
    tTripleAnglePoint pOriginPrev = new tTripleAnglePoint();
    /// <summary>
    /// Serves both as the car's drawn size and as the ± margin along the pedestrian path in the
    /// collision sector.
    /// </summary>
    double Radius = 10;
    /// <summary>
    /// Distance travelled per MakeMove, so times derived from it are counted in moves.
    /// </summary>
    double Velocity = 2;

    /////////////////////////////////////////////////////////////////////////////
    public tDriver(Dijkstra.CollisionForm _pMyCollisionForm)
    {
        pMyCollisionForm = _pMyCollisionForm;
    }
    /////////////////////////////////////////////////////////////////////////////
    public void SetInitialPositionAndOrientation(double _X, double _Y, double _XV, double _YV)
    {
        pOrigin.SetOrigin(_X, _Y, 0);

        double xX = _XV, xY = _YV, xZ = 0;
        // If bNormilize reports failure, the heading falls back to +X.
        if (!COMMON.bNormilize(ref xX, ref xY))
        {
            xX = 1;
            xY = 0;
        }

        // The y axis is the heading turned +90°, so heading (1,0) gives y = (0,1) and z points up.
        double yX = -xY, yY = xX, yZ = 0;
        double zX = 0, zY = 0, zZ = 1;

        pOrigin.Set_xX(xX);
        pOrigin.Set_xY(xY);
        pOrigin.Set_xZ(xZ);
        pOrigin.Set_yX(yX);
        pOrigin.Set_yY(yY);
        pOrigin.Set_yZ(yZ);
        pOrigin.Set_zX(zX);
        pOrigin.Set_zY(zY);
        pOrigin.Set_zZ(zZ);

        // Makes the previous pose equal to the current one before the first move.
        pOrigin.CloneTo(pOriginPrev);
    }
    /////////////////////////////////////////////////////////////////////////////
    public void SetVelocity(double _Velocity)
    {
        Velocity = _Velocity;
    }
    /////////////////////////////////////////////////////////////////////////////
    public void MakeMove()
    {
        double xX = pOrigin.Get_xX();
        double xY = pOrigin.Get_xY();
        // The pose is saved before moving. With Velocity 2 and heading (0.6, 0.8), the origin
        // shifts by (1.2, 1.6).
        pOrigin.CloneTo(pOriginPrev);

        pOrigin.MoveOrigin(Velocity * xX, Velocity * xY, 0);
    }
    /////////////////////////////////////////////////////////////////////////////
    public void DrawCarBody()
    {
        // The four corners form a rectangle in local coordinates. The front edge is at x = 0
        // spanning y ±0.5·Radius, and the back is at x = −2·Radius. With Radius 10 the car is 10
        // wide and 20 long.
        Point[] TriangelPoints = new Point[4];
        int X1, Y1;
        Graphics gr = pMyCollisionForm.pGraph1;

        tPoint tmpXYZ = new tPoint(), tmpNED = new tPoint();

        tmpXYZ.Set(0, 0.5 * Radius, 0);
        // Each local corner is transformed to world coordinates, and its N, E pair is mapped to
        // the screen.
        pOrigin.From_xyzToXYZ(tmpXYZ, tmpNED);
        pMyCollisionForm.GeodeticToScreen(tmpNED.N, tmpNED.E, out X1, out Y1);
        TriangelPoints[0].X = X1;
        TriangelPoints[0].Y = Y1;

        tmpXYZ.Set(0, -0.5 * Radius, 0);
        pOrigin.From_xyzToXYZ(tmpXYZ, tmpNED);
        pMyCollisionForm.GeodeticToScreen(tmpNED.N, tmpNED.E, out X1, out Y1);
        TriangelPoints[1].X = X1;
        TriangelPoints[1].Y = Y1;

        tmpXYZ.Set(-2 * Radius, -0.5 * Radius, 0);
        pOrigin.From_xyzToXYZ(tmpXYZ, tmpNED);
        pMyCollisionForm.GeodeticToScreen(tmpNED.N, tmpNED.E, out X1, out Y1);
        TriangelPoints[2].X = X1;
        TriangelPoints[2].Y = Y1;

        tmpXYZ.Set(-2 * Radius, 0.5 * Radius, 0);
        pOrigin.From_xyzToXYZ(tmpXYZ, tmpNED);
        pMyCollisionForm.GeodeticToScreen(tmpNED.N, tmpNED.E, out X1, out Y1);
        TriangelPoints[3].X = X1;
        TriangelPoints[3].Y = Y1;

        using (SolidBrush redBrush = new SolidBrush(Color.Red))
            gr.FillPolygon(redBrush, TriangelPoints);
        using (Pen bluePen = new Pen(Color.Blue))
            gr.DrawPolygon(bluePen, TriangelPoints);
    }
    /////////////////////////////////////////////////////////////////////////////
    public void DrawVectorOfVelocity()
    {
        Point[] TriangelPoints = new Point[4];
        Graphics gr = pMyCollisionForm.pGraph1;
        int X1, Y1;

        // The arrow is in fixed pixels: a 150 px shaft, with a head starting 130 px out and offset
        // 20 px to each side. Y is subtracted because screen y grows downward.
        pMyCollisionForm.GeodeticToScreen(Xgeo, Ygeo, out X1, out Y1);

        TriangelPoints[0].X = X1;
        TriangelPoints[0].Y = Y1;
        TriangelPoints[1].X = (int)(X1 + 150 * vX);
        TriangelPoints[1].Y = (int)(Y1 - 150 * vY);
        TriangelPoints[2].X = (int)(X1 + 130 * vX + 20 * vY);
        TriangelPoints[2].Y = (int)(Y1 - 130 * vY + 20 * vX);
        TriangelPoints[3].X = (int)(X1 + 130 * vX - 20 * vY);
        TriangelPoints[3].Y = (int)(Y1 - 130 * vY - 20 * vX);

        using (Pen bluePen = new Pen(Color.Blue, 2))
        {
            gr.DrawLine(bluePen, TriangelPoints[0].X, TriangelPoints[0].Y, TriangelPoints[1].X, TriangelPoints[1].Y);
            gr.DrawLine(bluePen, TriangelPoints[1].X, TriangelPoints[1].Y, TriangelPoints[2].X, TriangelPoints[2].Y);
            gr.DrawLine(bluePen, TriangelPoints[1].X, TriangelPoints[1].Y, TriangelPoints[3].X, TriangelPoints[3].Y);
        }
    }
    /////////////////////////////////////////////////////////////////////////////
    public bool bGetCollisionSector(tPedestrian pPedestrian, out bool bCollisionPrediction, tSectorAngle pSectorCollisionInGeodetic, out double TimeOfCollision, out bool bCollisionEventHappened)
    {
        double PedestrianX = pPedestrian.x;
        double PedestrianY = pPedestrian.y;
        double Along;
        double Pedestrianv = pPedestrian.Velocity;
        TimeOfCollision = 0;
        bCollisionEventHappened = false;
        bCollisionPrediction = false;
        LX = pPedestrian.xv;
        LY = pPedestrian.yv;

        NY = LX;
        NX = -LY;

        // Example: pedestrian at (0,0) moving (1,0), driver at (5,3). Along = 5, so Xc, Yc =
        // (5,0), l0 = −5, NX, NY = (0,1) and N0 = 3.
        Along = (Xgeo - PedestrianX) * LX + (Ygeo - PedestrianY) * LY;

        Xc = PedestrianX + LX * Along;
        Yc = PedestrianY + LY * Along;

        l0 = -Along;

        N0 = (Xgeo - Xc) * NX + (Ygeo - Yc) * NY;

        // This boundary uses l0 + Radius and the second uses l0 − Radius, bracketing the
        // pedestrian path by ±Radius. C0 scales N0 by the pedestrian-to-driver speed ratio.
        double A0 = l0 + Radius, B0 = N0, C0 = -(Pedestrianv * N0) / Velocity;
        double Alpha1, Alpha2, t1, t2;

        if (!COMMON.bSinCosEquation(A0, B0, C0, out Alpha1, out Alpha2))
        {
            return false;
        }
        else
        {
            // t is the time to cover the normal offset N0 at local heading α. Only a root with
            // positive t counts, and the first root is preferred.
            t1 = -N0 / (Velocity * Math.Sin(Alpha1)); t2 = -N0 / (Velocity * Math.Sin(Alpha2));
        }

        if (t1 > 0)
        {
            AlphaSolution1 = Alpha1;
        }
        else if (t2 > 0)
        {
            AlphaSolution1 = Alpha2;
        }
        else
        {
            return false;
        }

        A0 = l0 - Radius; B0 = N0; C0 = -(Pedestrianv * N0) / Velocity;
        if (!COMMON.bSinCosEquation(A0, B0, C0, out Alpha1, out Alpha2))
        {
            return false;
        }
        else
        {
            t1 = -N0 / (Velocity * Math.Sin(Alpha1)); t2 = -N0 / (Velocity * Math.Sin(Alpha2));
        }

        if (t1 > 0)
        {
            AlphaSolution2 = Alpha1;
        }
        else if (t2 > 0)
        {
            AlphaSolution2 = Alpha2;
        }
        else
        {
            return false;
        }

        double Al;
        double Am;
        // Local angles are measured from the pedestrian direction. Adding its angle gives world
        // angles.
        Al = GetAngleInGeodetic(AlphaSolution1);
        Am = GetAngleInGeodetic(AlphaSolution2);

        pSectorCollisionInGeodetic.SetByAngularInterval(Al, Am);

        // AlphaV - велична кута між вектором швидкості водія з напрямком на північ
        double AlphaV = Math.Atan2(vY, vX);

        // The prediction holds when the current heading lies inside the sector.
        bCollisionPrediction = pSectorCollisionInGeodetic.bWhetherAngleWithin(AlphaV);

        // SinBetween is the sine of the angle between the pedestrian direction and the heading.
        // With N0 = 3, Velocity 2 and perpendicular paths it gives 1.5 moves. Parallel paths give
        // a zero denominator, and double division yields infinity.
        double SinBetween = Math.Sqrt(1 - Math.Pow(LX * vX + LY * vY, 2));
        TimeOfCollision = Math.Abs(N0 / (Velocity * SinBetween));

        // An event means a predicted crossing within one move.
        if ((bCollisionPrediction && (TimeOfCollision <= 1)))
            bCollisionEventHappened = true;

        // True means the sector was computed, whether or not a collision is predicted.
        return true;
    }
    /////////////////////////////////////////////////////////////////////////////
    public double GetAngleOfThisDriver() { return Math.Atan2(vY, vX); }
    /////////////////////////////////////////////////////////////////////////////
    private double GetAngleInGeodetic(double AngleInLocal)
    {
        double AngleOfPedestrianPath = Math.Atan2(LY, LX);

        double Al = AngleInLocal + AngleOfPedestrianPath;

        // Wraps the sum once into (−π, π]. For example, 3 + 1 = 4 becomes about −2.28.
        if (Al > Math.PI) Al -= 2 * Math.PI;
        if (Al < -Math.PI) Al += 2 * Math.PI;

        return Al;
    }
    /////////////////////////////////////////////////////////////////////////////
    public void TurnLeft()
    {
        // Each call rotates the frame by 0.02 rad. TurnRight uses the opposite sign.
        pOrigin.RotateAround_oz(-0.02);
    }
    /////////////////////////////////////////////////////////////////////////////
    public void TurnRight()
    {
        pOrigin.RotateAround_oz(0.02);
    }
    /////////////////////////////////////////////////////////////////////////////
    public void Accelerate()
    {
        // Speed rises by one per call with no upper bound. Brake lowers it and clamps it at zero.
        Velocity++;
    }
    /////////////////////////////////////////////////////////////////////////////
    public void Brake()
    {
        Velocity--;
        if (Velocity < 0) Velocity = 0;
    }
}
