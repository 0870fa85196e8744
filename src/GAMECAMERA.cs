/*
 * Projects scene points into a pinhole image. tCamera holds the focal length in pixels, the image
 * centre and the image size; tCameraPosition holds a pose frame plus four frames bounding the
 * field of view. A point moved into the pose frame has its depth in the third coordinate, and its
 * first two coordinates times focal length over depth give the pixel offset from the centre. The
 * pose comes from bReadFromRiSPAN or SetByPlanimetricScreenOrigin, the latter needing SetCamera
 * first. The class also tests visibility, clips segments passing behind the camera, finds the
 * horizon row and boxes a ground circle.
 */
using System;
using System.Drawing;
using System.IO;

public class tCameraPosition
{
    private tCamera         pCamera;                                // камера, информация о которой есть в этом файле ориентации.
    private tTripleAnglePoint tapOrigin = new tTripleAnglePoint();          // положение точки фотографирования
    private int             PhotoOrigin;                            // номер в массиве точек фотографирования в структуре данных.
    /// <summary>
    /// Added only by bPointPositionInImage, and through it by GetHorizonLevel and the other public
    /// projections.
    /// </summary>
    private int             ShiftVertical;                          // вертикальный сдвиг изображения на картинке (используется в тех случаях, когда линия горизонта находится за пределами изаображения).

    /// <summary>
    /// bIsPointInsideFieldOfView needs a point on the non-negative side of all four.
    /// </summary>
    private tTripleAnglePoint[] pRestrictionPlanes = new tTripleAnglePoint[4];      // Плоскости, ограничивающие пространство обзора камеры

    //----------------------------------------------------------------------
    public tCameraPosition() { pCamera = null; for (int i = 0; i < 4; i++) pRestrictionPlanes[i] = new tTripleAnglePoint(); }
    //----------------------------------------------------------------------
    public void SetCamera(tCamera _pCamera, int _ShiftVertical) { pCamera = _pCamera; ShiftVertical = _ShiftVertical; SetFieldOfViewRestrictionPlanes(); }
    /// <summary>
    /// Each bound is a copy of the pose turned by 90° less a half-angle, about x for the PhiY pair
    /// and about y for the PhiX pair. A 1920-pixel-wide SetSimple camera has a half-angle of 0.464
    /// and a turn of 1.107. pCamera must be set, and the copies are taken from tapOrigin as it is
    /// at the time of the call.
    /// </summary>
    private void SetFieldOfViewRestrictionPlanes()
    {
        double PhiX = 0.5 * pCamera.GetPhiX();
        double PhiY = 0.5 * pCamera.GetPhiY();
        for (int i = 0; i < 4; i++) tapOrigin.CloneTo(pRestrictionPlanes[i]);
        pRestrictionPlanes[0].RotateAround_ox(Math.PI / 2.0 - PhiY);
        pRestrictionPlanes[1].RotateAround_ox(-(Math.PI / 2.0 - PhiY));
        pRestrictionPlanes[2].RotateAround_oy(Math.PI / 2.0 - PhiX);
        pRestrictionPlanes[3].RotateAround_oy(-(Math.PI / 2.0 - PhiX));
    }
    //----------------------------------------------------------------------
    public bool bIsPointInsideFieldOfView(tPoint pPointGeodetic)
    {
        tPoint pTmpPoint = new tPoint();
        for (int i = 0; i < 4; i++)
        {
            // One negative third coordinate in any bounding frame rejects the point; zero counts
            // as inside.
            pRestrictionPlanes[i].From_XYZToxyz(pPointGeodetic, pTmpPoint);
            if (pTmpPoint.A < 0) return false;
        }
        return true;
    }
    //----------------------------------------------------------------------
    public bool bIsPointInPositiveHemisphere(tPoint pPointGeodetic)
    {
        tPoint pTmpPoint = new tPoint();
        tapOrigin.From_XYZToxyz(pPointGeodetic, pTmpPoint);
        // Depth below 0.01, the same bound bPointPositionInImage uses, counts as behind.
        if (pTmpPoint.A < 0.01) return false; else return true;
    }
    //----------------------------------------------------------------------
    public void SetPhotoOrigin(int _PhotoOrigin) { PhotoOrigin = _PhotoOrigin; }
    public int GetPhotoOrigin() { return PhotoOrigin; }
    public tCamera GetCamera() { return pCamera; }
    public tPoint GetOrigin() { return tapOrigin.GetOriginPoint(); }
    public double GetXor() { return tapOrigin.GetXor(); }
    public double GetYor() { return tapOrigin.GetYor(); }
    public double GetZor() { return tapOrigin.GetZor(); }
    public double GetRoll() { return tapOrigin.GetRoll(); }
    public double GetPitch() { return tapOrigin.GetPitch(); }
    public double GetHeading() { return tapOrigin.GetHeading(); }
    public double Get_zX() { return tapOrigin.Get_zX(); }
    public double Get_zY() { return tapOrigin.Get_zY(); }
    public double Get_xX() { return tapOrigin.Get_xX(); }
    public double Get_xY() { return tapOrigin.Get_xY(); }
    //----------------------------------------------------------------------
    public void SetByPlanimetricScreenOrigin(tTripleAnglePoint pScreenOrigin, double Alpha, double FrameSemiSizeGround, int FrameSemiSizePicture, double Phi)
    {
        double /* биссектриса под углом Alpha к нормали рельефа */
               /* реальный размер голографического поля зрения под углом Alpha+0.5*Phi_x */
               /* pScreenOrigin - прямоугольный со сторонами 2*FrameSemiSizeGround и наклоном Alpha (направление обзора по углом (PI/2-Alpha) к горизонту) */
            BisectorAngle, FrameSemiSize_x, FrameSemiSize_y;
        tPoint pScreenCenter = new tPoint();

        /* устанавливаем центр поля зрения */
        FrameSemiSize_y = FrameSemiSizeGround * Math.Tan(Alpha + 0.5 * Phi) / (Math.Tan(Alpha + 0.5 * Phi) - Math.Tan(Alpha));
        // FrameSemiSize_y is FrameSemiSizeGround·tan(Alpha + Phi/2)/(tan(Alpha + Phi/2) − tan
        // Alpha), and FrameSemiSize_x is that times tan Alpha. Alpha = 0 gives FrameSemiSizeGround
        // and 0, while Phi = 0 makes the divisor zero. The camera centre is then the point (0,
        // −FrameSemiSize_y, FrameSemiSize_x) in pScreenOrigin's frame.
        FrameSemiSize_x = FrameSemiSize_y * Math.Tan(Alpha);

        pScreenOrigin.From_xyzToXYZ(new tPoint(0, -FrameSemiSize_y, FrameSemiSize_x), pScreenCenter);
        
        /* устанавливаем параметры плоскости кадра */
        pScreenOrigin.CloneTo(tapOrigin);
        tapOrigin.SetOrigin(pScreenCenter);
        tapOrigin.RotateAround_ox(Math.PI / 2.0 + Alpha);

        /* устанавливаем параметры камеры */
        pCamera.SetF(FrameSemiSizePicture / (Math.Tan(0.5 * Phi)));
        // F has been set so that a ray at Phi/2 off the axis lands FrameSemiSizePicture pixels
        // from the centre; for example, 1000 pixels at Phi = π/2 gives F = 1000. The bounds are
        // rebuilt because both the pose and F have changed.
        SetFieldOfViewRestrictionPlanes();
    }
    //----------------------------------------------------------------------
    public void GetCameraDirection(out double dirX, out double dirY)
    {
        double dirZ = 0;
        dirX = tapOrigin.Get_zX();
        dirY = tapOrigin.Get_zY();
        // dirZ stays 0, so only the horizontal part of the camera z axis is normalised; if
        // COMMON.bNormilize returns false, the direction is (1, 0).
        if (!COMMON.bNormilize(ref dirX, ref dirY, ref dirZ)) { dirX = 1.0; dirY = 0.0; }
    }
    //----------------------------------------------------------------------
    public bool bReadFromRiSPAN(StreamReader myTextStream)
    {
        string Str;
        string[] asStr;
        double xArrow = 0, yArrow = 0, zArrow = 0;
        double xOxy = 0, yOxy = 0, zOxy = 0;
        double xOzx = 0, yOzx = 0, zOzx = 0;
        double xCoord = 0, yCoord = 0, zCoord = 0;

        double zX, zY, zZ,
                xX, xY, xZ,
                yX, yY, yZ;

        int i;
        for (i = 0; i < 4; i++)
        {
            // Too few lines return false and leave the pose unchanged.
            if ((Str = myTextStream.ReadLine()) == null) return false;
            asStr = Str.Split();
            switch (i)
            {
                case 1:
                    xArrow = Convert.ToDouble(asStr[0]);
                    yArrow = Convert.ToDouble(asStr[1]);
                    zArrow = Convert.ToDouble(asStr[2]);
                    break;
                case 2:
                    xOxy = Convert.ToDouble(asStr[0]);
                    yOxy = Convert.ToDouble(asStr[1]);
                    zOxy = Convert.ToDouble(asStr[2]);
                    break;
                case 3:
                    xOzx = Convert.ToDouble(asStr[0]);
                    yOzx = Convert.ToDouble(asStr[1]);
                    zOzx = Convert.ToDouble(asStr[2]);
                    break;
                default:
                    xCoord = Convert.ToDouble(asStr[0]);
                    yCoord = Convert.ToDouble(asStr[1]);
                    zCoord = Convert.ToDouble(asStr[2]);
                    break;
            }
        }

        // Each axis runs from the camera position to its point: z to Arrow, x to Oxy, y to Ozx.
        // The field-of-view bounds are not rebuilt here, so SetCamera must follow for
        // bIsPointInsideFieldOfView to match.
        zX = xArrow - xCoord;
        zY = yArrow - yCoord;
        zZ = zArrow - zCoord;
        xX = xOxy - xCoord;
        xY = yOxy - yCoord;
        xZ = zOxy - zCoord;
        yX = xOzx - xCoord;
        yY = yOzx - yCoord;
        yZ = zOzx - zCoord;
        tapOrigin.SetParameters(CONST.RIGHT, CONST.RIGHT, xCoord, yCoord, zCoord, zX, zY, zZ, xX, xY, xZ, yX, yY, yZ);
        return true;
    }
    //----------------------------------------------------------------------
    public int GetHorizonLevel()
    {
        double xIm = 0.0, yIm = 0.0, Range = 0.0;
        double dirX = tapOrigin.Get_zX();
        double dirY = tapOrigin.Get_zY();
        tPoint pCameraOrigin = tapOrigin.GetOriginPoint();
        // The horizon row is the image row of a point 100000 units along the horizontal part of
        // the camera z axis, at camera height. That direction is not normalised, so the distance
        // scales with it. With no horizontal part, the point is the camera origin itself at depth
        // 0, and the result is −10000, as for any point behind.
        if (bPointPositionInImage(new tPoint(pCameraOrigin.N + 100000.0 * dirX, pCameraOrigin.E + 100000.0 * dirY, pCameraOrigin.A), ref xIm, ref yIm, ref Range)) return (int)yIm; else return -10000;
    }
    //----------------------------------------------------------------------
    public bool bPointPositionInImage(tPoint Point, ref double xIm, ref double yIm, ref double Range)
    {
        tPoint pPointLocal = new tPoint();
        double F = pCamera.GetF();
        double Xc = pCamera.GetXc();
        double Yc = pCamera.GetYc();
        tapOrigin.From_XYZToxyz(Point, pPointLocal);
        Range = pPointLocal.A;
        // Range gets the depth even on rejection, while xIm and yIm keep their previous values.
        if (pPointLocal.A < 0.01) return false;
        xIm = F * (pPointLocal.N) / pPointLocal.A;
        // With tCamera's defaults of F 2685, Xc 1504, Yc 1000 and no shift, local N 1, E 0.5, A 10
        // maps to 268.5 + 1504 = 1772.5 and 134.25 + 1000 = 1134.25.
        yIm = F * (pPointLocal.E) / pPointLocal.A + ShiftVertical;
        xIm = xIm + Xc;
        yIm = yIm + Yc;
        return true;
    }
    //----------------------------------------------------------------------
    public bool bGetHorizontalEllipseScreenCoordinates(tPoint pPointCenter, double Radius, ref Rectangle Rect)
    {
        double xIm = 0, yIm = 0;
        double xIm0 = 0, yIm0 = 0;
        double xIm1 = 0, yIm1 = 0;
        double Range = 0;
        double Hyp;

        tPoint pPointUpper = new tPoint();
        tPoint pPointLefter = new tPoint();

        pPointLefter.N = (float)(pPointCenter.N - tapOrigin.Get_xX() * Radius);
        pPointLefter.E = (float)(pPointCenter.E - tapOrigin.Get_xY() * Radius);
        pPointLefter.A = (float)(pPointCenter.A - tapOrigin.Get_xZ() * Radius);

        Hyp = Math.Sqrt(Math.Pow(tapOrigin.Get_zX(), 2.0) + Math.Pow(tapOrigin.Get_zY(), 2.0));
        // The forward step is the horizontal part of the camera z axis scaled to length Radius,
        // while the left step runs Radius back along the camera x axis. A z axis with almost no
        // horizontal part gives no forward direction and returns false.
        if (Hyp < 0.0000000001) return false;

        pPointUpper.N = (float)(pPointCenter.N + tapOrigin.Get_zX() * Radius / Hyp);
        pPointUpper.E = (float)(pPointCenter.E + tapOrigin.Get_zY() * Radius / Hyp);
        pPointUpper.A = (float)(pPointCenter.A);
        // Only the centre must be in front; a left or upper point that fails to project leaves 0
        // in its coordinates.
        if(!bPointPositionInImage(pPointCenter, ref xIm, ref yIm, ref Range)) return false;
        bPointPositionInImage(pPointLefter, ref xIm0, ref yIm0, ref Range);
        bPointPositionInImage(pPointUpper, ref xIm1, ref yIm1, ref Range);
        // The left edge and top come from the left and upper points, and their distances to the
        // centre are doubled so the centre sits mid-box. Rect is changed only on this path.
        Rect.X = (int)xIm0;
        Rect.Y = (int)yIm1;
        Rect.Width = Math.Abs((int)(2.0 * (xIm - xIm0)));
        Rect.Height = Math.Abs((int)(2.0 * (yIm1 - yIm)));

        return true;
    }
    //----------------------------------------------------------------------
    private bool bPointPositionInImageWithBorderRestriction(tPoint Point, ref int xIm, ref int yIm)
    {
        double dxIm = 0.0f, dyIm = 0.0f;
        if (bPointPositionInImageDouble(Point, ref dxIm, ref dyIm, false))
        {
            xIm = (int)dxIm; yIm = (int)dyIm;
            // The truncated pixel must lie in columns 0 to iXmax − 1 and rows 0 to iYmax − 1.
            if (xIm >= 0 && xIm < pCamera.Get_iXmax() && yIm >= 0 && yIm < pCamera.Get_iYmax()) return true; else return false;
        }
        else return false;
    }
    //----------------------------------------------------------------------
    private bool bPointPositionInImageDouble(tPoint Point, ref double x, ref double y, bool bConsiderDistortion)
    {
        tPoint TmpPoint = new tPoint();
        double F, Xc, Yc;
        // Unlike bPointPositionInImage, this returns false when no camera is set, accepts depth
        // from 0.001 and adds no ShiftVertical.
        if (pCamera == null) return false;
        F = pCamera.GetF();
        Xc = pCamera.GetXc();
        Yc = pCamera.GetYc();
        tapOrigin.From_XYZToxyz(Point, TmpPoint);

        if (TmpPoint.A < 0.001) return false;

        x = F * (TmpPoint.N) / (TmpPoint.A);
        y = F * (TmpPoint.E) / (TmpPoint.A);
        x = x + Xc;
        y = y + Yc;
        return true;
    }
    //----------------------------------------------------------------------
    public bool bGetVectorScreenCoordinates(tPoint pPointGeodetic0, tPoint pPointGeodetic1, out int w0, out int h0, out int w1, out int h1)
    {
        double x = 0.0f, y = 0.0f, fRange = 0.0;
        tTripleAnglePoint pTmpBeam = new tTripleAnglePoint();
        tPoint pPoint = new tPoint();

        w0 = 0; h0 = 0; w1 = 0; h1 = 0;

        // When both ends are in front, both projections succeed, since bPointPositionInImage
        // applies the same transform and the same 0.01 bound.
        if (bIsPointInPositiveHemisphere(pPointGeodetic0) && bIsPointInPositiveHemisphere(pPointGeodetic1))
        {
            bPointPositionInImage(pPointGeodetic0, ref x, ref y, ref fRange);
            w0 = (int)x; h0 = (int)y;
            bPointPositionInImage(pPointGeodetic1, ref x, ref y, ref fRange);
            w1 = (int)x; h1 = (int)y;
            return true;
        }

        // When one end is in front, it is projected directly, and the other end is replaced by the
        // point where a beam from point 0 toward point 1 meets the pose frame's plane. No
        // intersection returns false. The mirrored case follows with the ends swapped.
        if (bIsPointInPositiveHemisphere(pPointGeodetic0) && (!bIsPointInPositiveHemisphere(pPointGeodetic1)))
        {
            bPointPositionInImage(pPointGeodetic0, ref x, ref y, ref fRange);
            w0 = (int)x; h0 = (int)y;
            pTmpBeam.SetAsBeam(pPointGeodetic0, pPointGeodetic1);
            if ((pPoint = COMMON.GetBeamToPlaneIntersection(tapOrigin, pTmpBeam)) != null)
            {
                // The intersection is moved by the camera z-axis vector, putting it ahead of that
                // plane; on the plane itself, the 0.01 depth check would reject it.
                pPoint.N += (float)tapOrigin.Get_zX();
                pPoint.E += (float)tapOrigin.Get_zY();
                pPoint.A += (float)tapOrigin.Get_zZ();

                bPointPositionInImage(pPoint, ref x, ref y, ref fRange);
                w1 = (int)x; h1 = (int)y;
                return true;
            }
            else return false;
        }

        if ((!bIsPointInPositiveHemisphere(pPointGeodetic0)) && bIsPointInPositiveHemisphere(pPointGeodetic1))
        {
            bPointPositionInImage(pPointGeodetic1, ref x, ref y, ref fRange);
            w1 = (int)x; h1 = (int)y;
            pTmpBeam.SetAsBeam(pPointGeodetic0, pPointGeodetic1);
            if ((pPoint = COMMON.GetBeamToPlaneIntersection(tapOrigin, pTmpBeam)) != null)
            {
                pPoint.N += (float)tapOrigin.Get_zX();
                pPoint.E += (float)tapOrigin.Get_zY();
                pPoint.A += (float)tapOrigin.Get_zZ();

                bPointPositionInImage(pPoint, ref x, ref y, ref fRange);
                w0 = (int)x; h0 = (int)y;
                return true;
            }
            else return false;
        }

        if ((!bIsPointInPositiveHemisphere(pPointGeodetic0)) && (!bIsPointInPositiveHemisphere(pPointGeodetic1)))
        {
            w0 = 0; h0 = 0; w1 = 0; h1 = 0;
            return false;
        }

        return false;
    }

}
public class tCamera
{
    double F;                                       // фокусное расстояние
    double Xc, Yc;                                  // центр в пикселах
    int iXmax, iYmax;                               // размер изображения в пикселах

    /// <summary>
    /// Set by SetSimple, Set and SetCameraReady only; the single-value setters leave it alone.
    /// </summary>
    bool bCameraIsReady;

    public tCamera() { F = 2685.0; Xc = 1504.0; Yc = 1000.0; iXmax = 3008; iYmax = 2000; bCameraIsReady = false; }
    /// <summary>
    /// F equals the width and the centre is the middle: 1920×1080 gives F 1920, Xc 960, Yc 540,
    /// PhiX = 2·atan(0.5) ≈ 0.927 and PhiY = 2·atan(0.28125) ≈ 0.548.
    /// </summary>
    public void SetSimple(int _iXmax, int _iYmax) { iXmax = _iXmax; iYmax = _iYmax; F = iXmax; Xc = 0.5 * iXmax; Yc = 0.5 * iYmax; bCameraIsReady = true; }
    public void Set(double _F, double _Xc, double _Yc, int _iXmax, int _iYmax) {F = _F; Xc = _Xc; Yc = _Yc; iXmax = _iXmax; iYmax = _iYmax; bCameraIsReady = true; }
    /// <summary>
    /// A new F changes GetPhiX and GetPhiY, and tCameraPosition rebuilds its bounds from them only
    /// in SetCamera and SetByPlanimetricScreenOrigin.
    /// </summary>
    public void SetF(double _F) { F = _F; }
    public void SetXc(double _Xc) { Xc = _Xc; }
    public void SetYc(double _Yc) { Yc = _Yc; }

    //---------------------------------------------------------------
    public double GetF() { return F; }
    public int Get_iXmax() { return iXmax; }
    public int Get_iYmax() { return iYmax; }
    public double GetXc() { return Xc; }
    public double GetYc() { return Yc; }
    public bool IsCameraReady() { return bCameraIsReady; }
    public void SetCameraReady() { bCameraIsReady = true; }
    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public double GetPhiX() { return 2.0 * Math.Atan(0.5 * iXmax / F); }
    public double GetPhiY() { return 2.0 * Math.Atan(0.5 * iYmax / F); }

}
