/*
 * Models a rotated rectangle as a corner point, two perpendicular side directions and two side
 * lengths, and keeps its axis-aligned bounds in public fields. SetByCenterPointAndSideLength sets
 * the geometry, the bounds and the sampled points. Before it runs, the sampled list is empty and
 * bDoesItIntersect returns false. bDoesItIntersect reports an overlap when any sampled point of
 * either rectangle passes the other's bDoesPointBelong projection test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class tRectangle
{
    double Xcor = 0.0, Ycor = 0.0,
        xS1 = 1.0, yS1 = 0.0, xS2 = 0.0, yS2 = 1.0;
    double Len1 = 1.0, Len2 = 1.0;
    public double Xmin = 0.0, Xmax = 0.0, Ymin = 0.0, Ymax = 0.0;
    List<tPoint> pCharacterPoints = new List<tPoint>();
    

    public void SetByCenterPointAndSideLength(double Xcen, double Ycen,double _Len1, double _Len2, double _xS1, double _yS1)
    {//Задание прямоугольника через его центр, направление одной из сторон и длину стороны
        xS1 = _xS1;
        yS1 = _yS1;
        // The second side is the first one turned by -90 degrees; for example, (1, 0) gives (0,
        // -1).
        xS2 = yS1;
        yS2 = -xS1;
        Len1 = _Len1;
        Len2 = _Len2;
        // The corner is found from the center: center (10, 10), Len1 4, Len2 2 and side (1, 0)
        // give corner (8, 11) and the other corners (12, 11), (8, 9) and (12, 9), so X spans 8..12
        // and Y spans 9..11.
        Xcor = Xcen - 0.5 * Len1 * xS1 - 0.5 * Len2 * xS2;
        Ycor = Ycen - 0.5 * Len1 * yS1 - 0.5 * Len2 * yS2;

        double x1, x2, x3, x4, y1, y2, y3, y4;

        x1 = Xcor;
        y1 = Ycor;
        x2 = Xcor + xS1 * Len1;
        y2 = Ycor + yS1 * Len1;
        x3 = Xcor + xS2 * Len2;
        y3 = Ycor + yS2 * Len2;
        x4 = Xcor + xS1 * Len1 + xS2 * Len2;
        y4 = Ycor + yS1 * Len1 + yS2 * Len2;
        Xmin = Math.Min(Math.Min(x1, x2), Math.Min(x3, x4));
        Xmax = Math.Max(Math.Max(x1, x2), Math.Max(x3, x4));
        Ymin = Math.Min(Math.Min(y1, y2), Math.Min(y3, y4));
        Ymax = Math.Max(Math.Max(y1, y2), Math.Max(y3, y4));
        GenerateCharacterPoints();
    }
    public bool bDoesPointBelong(tPoint pPoint)
    {//Проверка, принадлежит ли точка прямоугольнику
        // Projections onto the sides equal distances only when (xS1, yS1) has unit length; points
        // on the boundary count as inside.
        double a = (pPoint.GetN() - Xcor) * xS1 + (pPoint.GetE() - Ycor) * yS1;
        double b = (pPoint.GetN() - Xcor) * xS2 + (pPoint.GetE() - Ycor) * yS2;
        if (a >= 0 && a <= Len1 && b >= 0 && b <= Len2)
            return true;
        return false;
    }
    public List<tPoint> GetListOfNodes()
    {//Четыре вершины прямоугольника
        List<tPoint> pList = new List<tPoint>();
        // Corners are listed in order around the perimeter.
        pList.Add(new tPoint(Xcor, Ycor, 0.0));
        pList.Add(new tPoint(Xcor + Len1 * xS1, Ycor + Len1 * yS1, 0.0));
        pList.Add(new tPoint(Xcor + Len1 * xS1 + Len2 * xS2, Ycor + Len1 * yS1 + Len2 * yS2, 0.0));
        pList.Add(new tPoint(Xcor + Len2 * xS2, Ycor + Len2 * yS2, 0.0));
        return pList;
    }
    void GenerateCharacterPoints()
    {
        pCharacterPoints.Clear();
        int i;
        // A side shorter than 1e-15 leaves no points, so such a rectangle never reports an
        // intersection.
        if (Len1 < 1e-15 || Len2 < 1e-15)
            return;
        pCharacterPoints.AddRange(GetListOfNodes());
        if (Len1 < Len2)
        {
            // Both long sides are sampled at steps of the short length, plus one pair at (long
            // minus short) from the corner; for example, Len1 1 and Len2 3.5 sample at 1, 2, 3 and
            // 2.5. Equal lengths keep only the corners.
            for (i = 1; i <= (int)(Len2 / Len1); i++)
            {
                pCharacterPoints.Add(new tPoint(Xcor + i * xS2 * Len1, Ycor + i * yS2 * Len1, 0.0));
                pCharacterPoints.Add(new tPoint(Xcor + i * xS2 * Len1 + xS1 * Len1, Ycor + i * yS2 * Len1 + yS1 * Len1, 0.0));
            }
            pCharacterPoints.Add(new tPoint(Xcor + xS2 * (Len2 - Len1), Ycor + yS2 * (Len2 - Len1), 0.0));
            pCharacterPoints.Add(new tPoint(Xcor + xS2 * (Len2 - Len1) + xS1 * Len1, Ycor + yS2 * (Len2 - Len1) + yS1 * Len1, 0.0));
        }
        else if (Len2 < Len1)
        {
            for (i = 1; i <= (int)(Len1 / Len2); i++)
            {
                pCharacterPoints.Add(new tPoint(Xcor + i * xS1 * Len2, Ycor + i * yS1 * Len2, 0.0));
                pCharacterPoints.Add(new tPoint(Xcor + i * xS1 * Len2 + xS2 * Len2, Ycor + i * yS1 * Len2 + yS2 * Len2, 0.0));
            }
            pCharacterPoints.Add(new tPoint(Xcor + xS1 * (Len1 - Len2), Ycor + yS1 * (Len1 - Len2), 0.0));
            pCharacterPoints.Add(new tPoint(Xcor + xS1 * (Len1 - Len2) + xS2 * Len2, Ycor + yS1 * (Len1 - Len2) + yS2 * Len2, 0.0));
        }
    }
    public bool bDoesItIntersect(tRectangle pRectangleAnother)
    {
        int i;
        for (i = 0; i < pCharacterPoints.Count; i++)
            if (pRectangleAnother.bDoesPointBelong(pCharacterPoints[i]))
                return true;
        for (i = 0; i < pRectangleAnother.pCharacterPoints.Count; i++)
            if (bDoesPointBelong(pRectangleAnother.pCharacterPoints[i]))
                return true;
        return false;
    }
}
