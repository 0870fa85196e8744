/*
 * Models a 2D segment that caches its length and unit direction, and uses them to find the signed
 * angle to another segment and to project points onto it. Normalize must be called after both
 * endpoints are set, because the other methods read nX, nY and Length.
 */
using System;

class tSegmentXY
{
    public tPointXY pPointBeg;
    public tPointXY pPointEnd;
    public double Length = 0;

    /// <summary>
    /// The default direction (1,0) stays in place when Normalize finds a near-zero length.
    /// </summary>
    public double nX = 1;
    public double nY = 0;

    public tSegmentXY() {
        pPointBeg = null;
        pPointEnd = null;
    }

    public void Normalize()
    {
        Length = Math.Sqrt(Math.Pow(pPointBeg.X - pPointEnd.X, 2) + Math.Pow(pPointBeg.Y - pPointEnd.Y, 2));
        if (Length > 1e-30)
        {
            nX = (pPointEnd.X - pPointBeg.X) / Length;
            nY = (pPointEnd.Y - pPointBeg.Y) / Length;
        }
    }

    public double GetAngleInDegrees(tSegmentXY pSegmentAnother)
    {
        // Clamping the dot product to [-1,1] keeps rounding from making Acos return NaN.
        double dAngle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, this.nX * pSegmentAnother.nX + this.nY * pSegmentAnother.nY))) * 180 / Math.PI;
        // A positive cross product negates the angle, so this (1,0) against another (0,1) gives
        // -90.
        if (this.nX * pSegmentAnother.nY > this.nY * pSegmentAnother.nX)
            dAngle = -dAngle;

        return dAngle;
    }

    public tPointXY MakeProjectionFull(tPointXY pPoint, out double Distance)
    {
        // Signed distance along the direction from pPointBeg; it is negative before the start.
        double dPointLocal = nX * (pPoint.X - pPointBeg.X) + nY * (pPoint.Y - pPointBeg.Y);

        tPointXY pResult = new tPointXY();
        pResult.X = pPointBeg.X + dPointLocal * nX;
        pResult.Y = pPointBeg.Y + dPointLocal * nY;

        Distance = Math.Sqrt(Math.Pow(pPoint.X - pResult.X, 2) + Math.Pow(pPoint.Y - pResult.Y, 2));

        return pResult;
    }

    public tPointXY MakeProjectionLimited(tPointXY pPoint, out double Distance)
    {
        double dPointLocal = nX * (pPoint.X - pPointBeg.X) + nY * (pPoint.Y - pPointBeg.Y);

        tPointXY pResult = new tPointXY();
        pResult.X = pPointBeg.X + dPointLocal * nX;
        pResult.Y = pPointBeg.Y + dPointLocal * nY;

        // Outside the segment, the endpoint object itself is returned, not a new point.
        if (dPointLocal < 0)
            pResult = pPointBeg;
        else if (dPointLocal > Length)
            pResult = pPointEnd;

        Distance = Math.Sqrt(Math.Pow(pPoint.X - pResult.X, 2) + Math.Pow(pPoint.Y - pResult.Y, 2));
        return pResult;
    }
}
