/*
 * Describes angular sectors on a circle as a start angle plus a width, with an end that wraps by
 * 2π once it passes π. It tests angles against these sectors and joins them. tSectorAngle2PI adds
 * a full-circle state and a merge that yields the full circle, a copy, a joined sector or null.
 * tSectorAngle builds the shorter arc between two angles, and a tSectorAngle2PI can be built from
 * one.
 */
using System;
public class tSectorAngle2PI
{
    private bool _bIsItFullCircle = false;
    /// <summary>
    /// Setting true writes start 0 and width 2π + 0.1, so the end is 0.1 and bWhetherAngleWithin
    /// tests Angle &gt;= 0 or Angle &lt;= 0.1, which every angle meets. Setting false leaves the
    /// angles as they are.
    /// </summary>
    public bool bIsItFullCircle
    {
        get
        {
            return _bIsItFullCircle;
        }
        set
        {
            _bIsItFullCircle = value;
            if (_bIsItFullCircle) { AngleOfSectorStart = 0.0; AngleOfSectorWidth = 2.0 * Math.PI + 0.1; }
        }
    }
    public double AngleOfSectorStart = 0.0;
    public double AngleOfSectorWidth = 0.0;
    /// <summary>
    /// Start 2.356 with width 1.571 sums to 3.927, which is above π, so the end is 3.927 − 6.283 =
    /// −2.356.
    /// </summary>
    public double AngleOfSectorEnd
    {
        get
        {
            if (AngleOfSectorStart + AngleOfSectorWidth <= Math.PI) return AngleOfSectorStart + AngleOfSectorWidth; else return AngleOfSectorStart + AngleOfSectorWidth - 2.0 * Math.PI;
        }
    }
    //----------------------------------------------------
    public tSectorAngle2PI() { }
    //----------------------------------------------------
    public tSectorAngle2PI(double _AngleOfSectorStart, double _AngleOfSectorWidth)
    {
        AngleOfSectorStart = _AngleOfSectorStart;
        AngleOfSectorWidth = _AngleOfSectorWidth;
    }
    //----------------------------------------------------
    public void SetByStartAndEnd(double _AngleOfSectorStart, double _AngleOfSectorEnd)
    {
        AngleOfSectorStart = _AngleOfSectorStart;
        // An end below the start means the sector crosses the wrap point: start 2.5 and end −2.5
        // give width 2π − 5 ≈ 1.283.
        if (_AngleOfSectorEnd >= _AngleOfSectorStart) AngleOfSectorWidth = _AngleOfSectorEnd - _AngleOfSectorStart; else AngleOfSectorWidth = 2.0 * Math.PI + (_AngleOfSectorEnd - _AngleOfSectorStart);
    }
    //----------------------------------------------------
    public tSectorAngle2PI(tSectorAngle pSectorAngle)
    {
        AngleOfSectorStart = pSectorAngle.AngleOfSectorStart;
        AngleOfSectorWidth = pSectorAngle.AngleOfSectorWidth;
    }
    //----------------------------------------------------
    public tSectorAngle2PI MakeCopy()
    {
        tSectorAngle2PI pNew = new tSectorAngle2PI();
        // The flag is copied first because setting it true rewrites both angles; the two copies
        // after it then restore this sector's values.
        pNew.bIsItFullCircle = bIsItFullCircle;
        pNew.AngleOfSectorStart = AngleOfSectorStart;
        pNew.AngleOfSectorWidth = AngleOfSectorWidth;
        return pNew;
    }
    //----------------------------------------------------
    public bool bWhetherAngleWithin(double Angle)
    {
        // A wrapped sector is everything from the start upward plus everything up to the end,
        // hence the OR instead of the AND.
        if (AngleOfSectorStart + AngleOfSectorWidth <= Math.PI) return (Angle >= AngleOfSectorStart && Angle <= AngleOfSectorEnd); else return (Angle >= AngleOfSectorStart || Angle <= AngleOfSectorEnd);
    }
    //-----------------------------------------------------
    public tSectorAngle2PI Merge(tSectorAngle2PI pSectorAngleAnother)
    {
        tSectorAngle2PI pSectorAngleMerged = null;
        double Angle0;
        double Angle1;
        if (this.bIsItFullCircle || pSectorAngleAnother.bIsItFullCircle) { pSectorAngleMerged = new tSectorAngle2PI(); pSectorAngleMerged.bIsItFullCircle = true; return pSectorAngleMerged; }
        // When both ends of the other sector lie inside this one, the other is contained when it
        // ends before this one does, counting from this start, so this one is copied. Otherwise
        // it runs round the rest of the circle, so the result is the full circle. The next test
        // swaps the roles.
        if (bWhetherAngleWithin(pSectorAngleAnother.AngleOfSectorStart) && bWhetherAngleWithin(pSectorAngleAnother.AngleOfSectorEnd))
        {
            if ((pSectorAngleAnother.AngleOfSectorStart - AngleOfSectorStart + 2.0 * Math.PI) % (2.0 * Math.PI) + pSectorAngleAnother.AngleOfSectorWidth <= AngleOfSectorWidth) pSectorAngleMerged = MakeCopy(); else { pSectorAngleMerged = new tSectorAngle2PI(); pSectorAngleMerged.bIsItFullCircle = true; };
            return pSectorAngleMerged;
        }
        if (pSectorAngleAnother.bWhetherAngleWithin(AngleOfSectorStart) && pSectorAngleAnother.bWhetherAngleWithin(AngleOfSectorEnd))
        {
            if ((AngleOfSectorStart - pSectorAngleAnother.AngleOfSectorStart + 2.0 * Math.PI) % (2.0 * Math.PI) + AngleOfSectorWidth <= pSectorAngleAnother.AngleOfSectorWidth) pSectorAngleMerged = pSectorAngleAnother.MakeCopy(); else { pSectorAngleMerged = new tSectorAngle2PI(); pSectorAngleMerged.bIsItFullCircle = true; };
            return pSectorAngleMerged;
        }

        // On partial overlap, the union runs from whichever start lies inside the other sector to
        // that other sector's end, and SetByStartAndEnd handles a crossing of the wrap point.
        if (bWhetherAngleWithin(pSectorAngleAnother.AngleOfSectorStart))
        {
            Angle0 = AngleOfSectorStart;
            Angle1 = pSectorAngleAnother.AngleOfSectorEnd;
            pSectorAngleMerged = new tSectorAngle2PI();
            pSectorAngleMerged.SetByStartAndEnd(Angle0, Angle1);
        }
        else
        {
            if (pSectorAngleAnother.bWhetherAngleWithin(AngleOfSectorStart))
            {
                Angle0 = pSectorAngleAnother.AngleOfSectorStart;
                Angle1 = AngleOfSectorEnd;
                pSectorAngleMerged = new tSectorAngle2PI();
                pSectorAngleMerged.SetByStartAndEnd(Angle0, Angle1);
            }
            else
            {
                // Sectors that neither contain nor overlap each other give null, which callers
                // must check.
                pSectorAngleMerged = null;
            }
        }
        return pSectorAngleMerged;
    }
}
public class tSectorAngle
{
    public double AngleOfSectorStart = 0.0;
    public double AngleOfSectorWidth = 0.0;
    public double AngleOfSectorEnd
    {
        get
        {
            if (AngleOfSectorStart + AngleOfSectorWidth <= Math.PI) return AngleOfSectorStart + AngleOfSectorWidth; else return AngleOfSectorStart + AngleOfSectorWidth - 2.0 * Math.PI;
        }
    }

    //----------------------------------------------------

    public tSectorAngle() { }
    //----------------------------------------------------
    public tSectorAngle(double _AngleOfSectorStart, double _AngleOfSectorWidth)
    {
        AngleOfSectorStart = _AngleOfSectorStart;
        AngleOfSectorWidth = _AngleOfSectorWidth;
    }
    //----------------------------------------------------
    public void SetByAngularInterval(double Angle0, double Angle1)
    {
        double _Angle0;
        double _Angle1;
        // The two angles are put in ascending order, and the sector then covers the shorter arc
        // between them, so its width is at most π.
        if (Angle0 < Angle1)
        {
            _Angle0 = Angle0;
            _Angle1 = Angle1;
        }
        else
        {
            _Angle0 = Angle1;
            _Angle1 = Angle0;
        }
        // A gap of π or more means the shorter arc crosses the wrap point and starts at the larger
        // angle: 2.8 and −2.8 give start 2.8, width 2π − 5.6 ≈ 0.683, and an end back at −2.8.
        if (_Angle1 - _Angle0 < Math.PI)
        {
            AngleOfSectorStart = _Angle0;
            AngleOfSectorWidth = _Angle1 - _Angle0;
        }
        else
        {
            AngleOfSectorStart = _Angle1;
            AngleOfSectorWidth = 2.0 * Math.PI - (_Angle1 - _Angle0);
        }
    }
    //----------------------------------------------------
    public bool bWhetherAngleWithin(double Angle)
    {
        if (AngleOfSectorStart + AngleOfSectorWidth <= Math.PI) return (Angle >= AngleOfSectorStart && Angle <= AngleOfSectorEnd); else return (Angle >= AngleOfSectorStart || Angle <= AngleOfSectorEnd);
    }

}
