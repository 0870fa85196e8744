/*
 * Stores a rigid frame as a world-space origin (Xor, Yor, Zor) plus three axis vectors, where xX,
 * xY, xZ are the world components of the local x axis, and likewise for y and z. Angle setters
 * fill the axes through AnglesToMatrix, and angle getters recover Roll, Pitch and Heading through
 * MatrixToAngles. Both apply the same sign flips chosen by the TypeOfXYZ and TypeOfxyz handedness
 * flags. Point conversions use these fields directly: local to world is origin plus a weighted sum
 * of axes, and world to local projects the offset onto each axis. Rotation, composition, inversion
 * and axis-realignment methods all rewrite the same nine axis fields in place, so they affect
 * every later conversion.
 */
using System;
using System.Windows.Forms;

public class tTripleAnglePoint
{
	/// <summary>
	/// Handedness flags for the world and local systems, compared against CONST.LEFT and
	/// CONST.RIGHT; only AnglesToMatrix and MatrixToAngles read them, to pick sign flips.
	/// </summary>
	private int TypeOfXYZ;
	private int TypeOfxyz;

	/// <summary>
	/// Origin of the local system in world coordinates; tPoint's N, E, A map to X, Y, Z here.
	/// </summary>
	private double Xor; 
	private double Yor; 
	private double Zor;

	/// <summary>
	/// The nine axis fields form a matrix whose columns are the local axes in world coordinates;
	/// the conversions treat it as orthonormal, so its transpose serves as its inverse.
	/// </summary>
	private double xX;
	private double xY;
	private double xZ;

	private double yX;
	private double yY;
	private double yZ;

	private double zX;
	private double zY;
	private double zZ;

	/// <summary>
	/// Copies every field, handedness flags included, into an existing instance; the
	/// RotatePointAround methods use it to get a scratch frame they can rotate without touching
	/// this one.
	/// </summary>
	public void CloneTo(tTripleAnglePoint pNew)
	{
		pNew.TypeOfXYZ = TypeOfXYZ;
		pNew.TypeOfxyz = TypeOfxyz;

		pNew.Xor = Xor;
		pNew.Yor = Yor;
		pNew.Zor = Zor;

		pNew.xX = xX;
		pNew.xY = xY;
		pNew.xZ = xZ;

		pNew.yX = yX;
		pNew.yY = yY;
		pNew.yZ = yZ;

		pNew.zX = zX;
		pNew.zY = zY;
		pNew.zZ = zZ;
	}

	public void SetCoordinates(double _Xor, double _Yor, double _Zor)
	{
		Xor = _Xor;
		Yor = _Yor;
		Zor = _Zor;
	}

	public double Get_xX() { return xX; }
	public double Get_xY() { return xY; }
	public double Get_xZ() { return xZ; }

	public double Get_yX() { return yX; }
	public double Get_yY() { return yY; }
	public double Get_yZ() { return yZ; }

	public double Get_zX() { return zX; }
	public double Get_zY() { return zY; }
	public double Get_zZ() { return zZ; }

	public void Set_xX(double _xX) { xX = _xX; }
	public void Set_xY(double _xY) { xY = _xY; }
	public void Set_xZ(double _xZ) { xZ = _xZ; }

	public void Set_yX(double _yX) { yX = _yX; }
	public void Set_yY(double _yY) { yY = _yY; }
	public void Set_yZ(double _yZ) { yZ = _yZ; }

	public void Set_zX(double _zX) { zX = _zX; }
	public void Set_zY(double _zY) { zY = _zY; }
	public void Set_zZ(double _zZ) { zZ = _zZ; }

	public double GetXor() 	{		return Xor; 	}
	public double GetYor() 	{		return Yor; 	}
	public double GetZor() 	{		return Zor; 	}

	public void SetXor(double _Xor) { Xor = _Xor; }
	public void SetYor(double _Yor) { Yor = _Yor; }
	public void SetZor(double _Zor) { Zor = _Zor; }

	/// <summary>
	/// tPoint components map as N to X, E to Y and A to Z, the same mapping the conversion methods
	/// use.
	/// </summary>
	public void SetOrigin(tPoint Origin) { Xor = Origin.N; Yor = Origin.E; Zor = Origin.A; }
	public void SetOrigin(double _Xor, double _Yor, double _Zor) { Xor = _Xor; Yor = _Yor; Zor = _Zor; }

	public tPoint GetOriginPoint(){ return new tPoint(Xor,Yor,Zor); }

	/// <summary>
	/// Compares zZ with 1 exactly, so it holds for a frame built with zero pitch and roll or after
	/// a reset, and any rounding left in zZ by rotations makes it false.
	/// </summary>
	public bool bWhetherNotTilted(){ return zZ == 1; }
	
	/// <summary>
	/// With zero angles, AnglesToMatrix yields the identity axes even under the RIGHT/RIGHT sign
	/// flips, because only zero entries are negated.
	/// </summary>
	public tTripleAnglePoint()
	{ 
		Xor = 0.0; Yor = 0.0; Zor = 0.0;
		TypeOfXYZ = CONST.RIGHT; 
		TypeOfxyz = CONST.RIGHT;

		AnglesToMatrix(0.0,0.0,0.0);

	}
	/// <summary>
	/// Keeps the current handedness flags; only the origin and axes return to their defaults.
	/// </summary>
	public void Reset()
	{
	    Xor = 0.0; Yor = 0.0; Zor = 0.0;
		AnglesToMatrix(0.0, 0.0, 0.0);
	}
	public tTripleAnglePoint(ref tTripleAnglePoint TripleAnglePointNew)
	{
		TypeOfXYZ = TripleAnglePointNew.TypeOfXYZ; 
		TypeOfxyz = TripleAnglePointNew.TypeOfxyz;
		Xor = TripleAnglePointNew.Xor; Yor = TripleAnglePointNew.Yor; Zor = TripleAnglePointNew.Zor; 
		xX = TripleAnglePointNew.xX; xY = TripleAnglePointNew.xY; xZ = TripleAnglePointNew.xZ; 
		yX = TripleAnglePointNew.yX; yY = TripleAnglePointNew.yY; yZ = TripleAnglePointNew.yZ; 
		zX = TripleAnglePointNew.zX; zY = TripleAnglePointNew.zY; zZ = TripleAnglePointNew.zZ; 
	}

	/// <summary>
	/// Flags must be stored before AnglesToMatrix runs, since it reads them to decide which axis
	/// components to negate.
	/// </summary>
	public tTripleAnglePoint(int _TypeOfXYZ, int _TypeOfxyz,
                    double _Xor, double _Yor, double _Zor,
                    double Roll, double Pitch, double Heading)
	{
		Xor = _Xor; Yor = _Yor; Zor = _Zor;

		TypeOfXYZ = _TypeOfXYZ;
		TypeOfxyz = _TypeOfxyz;

		AnglesToMatrix(Roll,Pitch,Heading);

	}
    public tTripleAnglePoint(int _TypeOfXYZ, int _TypeOfxyz,
                    double _Xor, double _Yor, double _Zor,
                    double _xX, double _xY, double _xZ,
                    double _yX, double _yY, double _yZ,
                    double _zX, double _zY, double _zZ)
    {

        Xor = _Xor; Yor = _Yor; Zor = _Zor;

        TypeOfXYZ = _TypeOfXYZ;
        TypeOfxyz = _TypeOfxyz;

        xX = _xX;
        xY = _xY;
        xZ = _xZ;

        yX = _yX;
        yY = _yY;
        yZ = _yZ;

        zX = _zX;
        zY = _zY;
        zZ = _zZ;
    }
	/// <summary>
	/// Same order as the constructor: handedness first, then AnglesToMatrix, which depends on it.
	/// </summary>
	public void SetParameters(int _TypeOfXYZ, int _TypeOfxyz,
                    double _Xor, double _Yor, double _Zor,
                    double Roll, double Pitch, double Heading)
    {
        Xor = _Xor; Yor = _Yor; Zor = _Zor;

        TypeOfXYZ = _TypeOfXYZ;
        TypeOfxyz = _TypeOfxyz;

        AnglesToMatrix(Roll, Pitch, Heading);

    }
    public void SetParameters(int _TypeOfXYZ, int _TypeOfxyz,
                    double _Xor, double _Yor, double _Zor,
                    double _xX, double _xY, double _xZ,
                    double _yX, double _yY, double _yZ,
                    double _zX, double _zY, double _zZ)
    {

        Xor = _Xor; Yor = _Yor; Zor = _Zor;

        TypeOfXYZ = _TypeOfXYZ;
        TypeOfxyz = _TypeOfxyz;

        xX = _xX;
        xY = _xY;
        xZ = _xZ;

        yX = _yX;
        yY = _yY;
        yZ = _yZ;

        zX = _zX;
        zY = _zY;
        zZ = _zZ;
    }
	/// <summary>
	/// Stores the given z axis as is, then builds y and x around it. The loop scores each world
	/// unit axis with the six-argument COMMON.VectorMultiplication and keeps the one with the
	/// largest score. The first candidate is always taken because xXnewMax starts equal to
	/// CONST.EMPTY; it then holds the X component of the kept axis.
	/// </summary>
	public void SetBy_ozOnly(int _TypeOfXYZ, int _TypeOfxyz,
                    double _Xor, double _Yor, double _Zor,
                    double _zX, double _zY, double _zZ)
    {
		double xXnew,xYnew,xZnew;
		double xXnewMax = CONST.EMPTY;
		double xYnewMax = 0,xZnewMax = 0; double MaxValue = 0; double d;
        Xor = _Xor; Yor = _Yor; Zor = _Zor;

        TypeOfXYZ = _TypeOfXYZ;  TypeOfxyz = _TypeOfxyz;
		
		zX = _zX; zY = _zY; zZ = _zZ;


		//íóæíî, ÷òîáû îðò õ áûë ïðîòèâ Z
		for(int i = 0; i < 3; i++)
			{
				if(i == 0) {xXnew = 1.0; xYnew = 0.0; xZnew = 0.0;}
				else
				if(i == 1) {xXnew = 0.0; xYnew = 1.0; xZnew = 0.0;}
				else 
							 {xXnew = 0.0; xYnew = 0.0; xZnew = 1.0;}

				d = COMMON.VectorMultiplication(_zX, _zY, _zZ, xXnew, xYnew, xZnew);
				if(xXnewMax == CONST.EMPTY || d > MaxValue)
				{
					xXnewMax = xXnew;
					xYnewMax = xYnew;
					xZnewMax = xZnew;
					MaxValue = d; 
						
				}
			}
		// y is z crossed with the chosen world axis, normalised; x then follows as y crossed with
		// z, so all three come out mutually perpendicular.
		COMMON.VectorMultiplication(_zX, _zY, _zZ, xXnewMax, xYnewMax, xZnewMax, out yX, out yY, out yZ);

        COMMON.bNormilize(ref yX, ref yY, ref yZ);
        COMMON.VectorMultiplication(yX, yY, yZ, zX, zY, zZ, out xX, out xY, out xZ);
    }

    //ïîâîðà÷èâàåì âîêðóã òåêóùèé îðò, ÷òîáû îðò è áûë ïàðàëëåëüíûé ñ XY
    public bool bRotateAround_ozToPut_oxDown()
    {
        // Crossing z with world down (0, 0, -1) gives a horizontal y perpendicular to z. x,
        // rebuilt as y × z, then lies in the vertical plane through z.
        double xXnew = 0, xYnew = 0, xZnew = -1;
        double xXresult, xYresult, xZresult;
        COMMON.VectorMultiplication(zX, zY, zZ, xXnew, xYnew, xZnew, out xXresult, out xYresult, out xZresult);

        // The cross product is zero when z is vertical; the method then returns false and leaves
        // all axes unchanged.
        if (!COMMON.bNormilize(ref xXresult, ref xYresult, ref xZresult))
            return false;

        yX = xXresult;
        yY = xYresult;
        yZ = xZresult;

        COMMON.VectorMultiplication(yX, yY, yZ, zX, zY, zZ, out xX, out xY, out xZ);

        return true;
    }
    public bool bRotateAround_ozToPut_oxAlongX()
    {
        // Same construction as bRotateAround_ozToPut_oxDown but crossing with world X, so it fails
        // and returns false when z lies along world X.
        double xXnew = 1, xYnew = 0, xZnew = 0;
        double xXresult, xYresult, xZresult;
        COMMON.VectorMultiplication(zX, zY, zZ, xXnew, xYnew, xZnew, out xXresult, out xYresult, out xZresult);

        if (!COMMON.bNormilize(ref xXresult, ref xYresult, ref xZresult))
            return false;

        yX = xXresult;
        yY = xYresult;
        yZ = xZresult;

        COMMON.VectorMultiplication(yX, yY, yZ, zX, zY, zZ, out xX, out xY, out xZ);

        return true;
    }

	/// <summary>
	/// Each of these single-angle getters runs the full MatrixToAngles decomposition and discards
	/// the other two angles.
	/// </summary>
	public double GetRoll()	
	{	
		double Roll,Pitch,Heading;
		MatrixToAngles(out Roll, out Pitch, out Heading); 
		return Roll; 
	}
	public double GetPitch()                         { double Roll, Pitch, Heading;
	                                                 MatrixToAngles(out Roll, out Pitch, out Heading);
	                                                 return Pitch;
	                                                 }
	public double GetHeading()                       { double Roll, Pitch, Heading;
                                                     MatrixToAngles(out Roll, out Pitch, out Heading);
                                                     return Heading;
                                                     }


    /// <summary>
    /// Returns angles from the current axes, so a frame set through SetParameters with explicit
    /// axes also reports angles here.
    /// </summary>
    public void GetAllParameters(ref double _Xor, ref double _Yor, ref double _Zor,
	                         ref double _Roll, ref double _Pitch, ref double _Heading)
	{
		double Roll,Pitch,Heading;

		MatrixToAngles(out Roll,out Pitch,out Heading);
		
		_Xor = Xor; _Yor = Yor; _Zor = Zor;
		_Roll = Roll; _Pitch = Pitch; _Heading = Heading;
	}

	public void GetAllParameters(ref double _Xor, ref double _Yor, ref double _Zor,
                                 ref double _xX, ref double _xY, ref double _xZ,
                                 ref double _yX, ref double _yY, ref double _yZ,
                                 ref double _zX, ref double _zY, ref double _zZ)
	{
		_Xor = Xor; _Yor = Yor; _Zor = Zor;
		_xX = xX; _xY = xY; _xZ = xZ;
		_yX = yX; _yY = yY; _yZ = yZ;
		_zX = zX; _zY = zY; _zZ = zZ;
	}
	public void SetAngles(double Roll, double Pitch, double Heading)
	{
		AnglesToMatrix(Roll,Pitch,Heading);
	}
	/// <summary>
	/// Ignores the handedness flags entirely.
	/// </summary>
	public void SetAnglesForTwoRIGHTS(double Roll, double Pitch, double Heading)
	{
		AnglesToMatrixForTwoRIGHTS(Roll,Pitch,Heading);
	}
	/// <summary>
	/// Builds the axes from heading about Z, pitch and roll, in radians. Example: Heading = π/2
	/// with zero pitch and roll gives x = (0, 1, 0) and y = (-1, 0, 0) before flips. Under
	/// RIGHT/RIGHT it becomes x = (0, -1, 0) and y = (1, 0, 0). Each flip pair is its own inverse,
	/// which lets MatrixToAngles undo it by repeating it.
	/// </summary>
	public void AnglesToMatrix(double Roll, double Pitch, double Heading)
	{
		xX = Math.Cos(Pitch)*Math.Cos(Heading);			xY = Math.Cos(Pitch)*Math.Sin(Heading);				     xZ = Math.Sin(Pitch);
		yX = -Math.Sin(Heading)*Math.Cos(Roll)+Math.Cos(Heading)*Math.Sin(Pitch)*Math.Sin(Roll);	yY = Math.Cos(Heading)*Math.Cos(Roll)+Math.Sin(Heading)*Math.Sin(Pitch)*Math.Sin(Roll);	yZ = -Math.Cos(Pitch)*Math.Sin(Roll);
		zX = -Math.Sin(Heading)*Math.Sin(Roll)-Math.Cos(Heading)*Math.Sin(Pitch)*Math.Cos(Roll);	zY = -Math.Sin(Heading)*Math.Sin(Pitch)*Math.Cos(Roll)+Math.Cos(Heading)*Math.Sin(Roll);	zZ = Math.Cos(Pitch)*Math.Cos(Roll);

		if((TypeOfXYZ == CONST.LEFT) && (TypeOfxyz == CONST.RIGHT))
		{
			yX *= -1;	    yY *= -1;	    yZ *= -1;
		} else
		if((TypeOfXYZ == CONST.RIGHT) && (TypeOfxyz == CONST.LEFT))
		{
			xY *= -1;	    yY *= -1;	    zY *= -1;
		} else
		if((TypeOfXYZ == CONST.RIGHT) && (TypeOfxyz == CONST.RIGHT))
		{
			yX *= -1;	    yZ *= -1;	    xY *= -1;	    zY *= -1;
		}
	}
	/// <summary>
	/// Same formulas as AnglesToMatrix without any sign flip, so it matches AnglesToMatrix only
	/// when the flags select no flip, for example both LEFT.
	/// </summary>
	public void AnglesToMatrixForTwoRIGHTS(double Roll, double Pitch, double Heading)
	{
		xX = Math.Cos(Pitch)*Math.Cos(Heading);			    xY = Math.Cos(Pitch)*Math.Sin(Heading);				     xZ = Math.Sin(Pitch);
		yX = -Math.Sin(Heading)*Math.Cos(Roll)+Math.Cos(Heading)*Math.Sin(Pitch)*Math.Sin(Roll);	yY = Math.Cos(Heading)*Math.Cos(Roll)+Math.Sin(Heading)*Math.Sin(Pitch)*Math.Sin(Roll);	yZ = -Math.Cos(Pitch)*Math.Sin(Roll);
		zX = -Math.Sin(Heading)*Math.Sin(Roll)-Math.Cos(Heading)*Math.Sin(Pitch)*Math.Cos(Roll);	zY = -Math.Sin(Heading)*Math.Sin(Pitch)*Math.Cos(Roll)+Math.Cos(Heading)*Math.Sin(Roll);	zZ = Math.Cos(Pitch)*Math.Cos(Roll);
	}
	/// <summary>
	/// Sets identity axes directly, without the flag-dependent flips.
	/// </summary>
	public void ResetAngles()
	{
		xX = 1; xY = 0; xZ = 0;
		yX = 0; yY = 1; yZ = 0;
		zX = 0; zY = 0; zZ = 1;
	}
	/// <summary>
	/// Works on flipped copies so the stored axes stay unchanged. Pitch comes from the horizontal
	/// length of x and lies in [-π/2, π/2], signed by xZ. Heading lies in [0, 2π), and roll in [-π,
	/// π]. The clamps at ±1 keep Math.Acos from returning NaN when rounding pushes a cosine
	/// slightly past the range.
	/// </summary>
	public void MatrixToAngles(out double Roll, out double Pitch, out double Heading)
	{
		double xX1 = xX; double xY1 = xY; double xZ1 = xZ;
		double yX1 = yX; double yY1 = yY; double yZ1 = yZ;
		double zY1 = zY;

		double CosThetaX; double CosThetaY;

		// Repeats the flips of AnglesToMatrix so the formulas below see the unflipped matrix.
		if((TypeOfXYZ == CONST.LEFT) && (TypeOfxyz == CONST.RIGHT))
		{
			yX1 *= -1;	    yY1 *= -1;	    yZ1 *= -1;
		} else
		if((TypeOfXYZ == CONST.RIGHT) && (TypeOfxyz == CONST.LEFT))
		{
			xY1 *= -1;	    yY1 *= -1;	    zY1 *= -1;
		} else
		if((TypeOfXYZ == CONST.RIGHT) && (TypeOfxyz == CONST.RIGHT))
		{
			yX1 *= -1;	    yZ1 *= -1;	    xY1 *= -1;	    zY1 *= -1;
		}

		CosThetaY = Math.Sqrt(xX1*xX1+xY1*xY1);

		CosThetaX = Math.Sqrt(xX1*xX1+xY1*xY1);
		if(CosThetaX >=  1.0) {Pitch =    0.0;}
		else
		{
			Pitch =  Math.Acos(CosThetaX);
		}
		if(xZ1 < 0) 					  Pitch = -Pitch;

		// When x is almost vertical (horizontal length below 1e-5), heading cannot be found from
		// x, so it is set to 0 and roll is read from y alone.
		if(Math.Abs(CosThetaY) < 0.00001) {Heading = 0.0; }
		else
		{
			// Example: x = (0, 1, 0) gives a horizontal length of 1 and a cosine of 0, so Heading
			// = π/2; a negative xY instead gives 2π - π/2.
			CosThetaX =  xX1/CosThetaY;
			if(CosThetaX >=  1.0) {Heading =  0.0; }
			else if(CosThetaX <= -1.0) {Heading =  Math.PI; }
			else
			{
				Heading = Math.Acos(CosThetaX);
				if(xY1 < 0) Heading =  2*Math.PI - Heading;
			}
		}

		if(Math.Abs(CosThetaY) < 0.00001)
		{
			CosThetaY = yY1;
			if(CosThetaY >=  1) Roll =    0.0; 
			else if(CosThetaY <= -1.0) Roll =  Math.PI; 
			else Roll =  Math.Acos(CosThetaY);
			if(yX1 < 0) Roll =  -Roll;
		} else
		{
			// Here the horizontal length is nonzero. The cross term is divided by it to get the
			// roll cosine, and the sign of yZ picks the sign of Roll.
			CosThetaY = (xX1*yY1-xY1*yX1)/CosThetaY;
			if(CosThetaY >=  1.0) Roll =    0.0; 
			else if(CosThetaY <= -1.0) Roll =  Math.PI; 
			else Roll =  Math.Acos(CosThetaY);
			if(yZ1 > 0) Roll =  -Roll;
		}
	}

	//âåêòîð, çà¢äàííûé êîîðäèíàòàìè â ñâîåé ñèñòåìå (xyz) ïåðåâîäèòñÿ â êîîðäèíàòû, çàïèñàííûå
	//â îñíîâíîé ñèñòåìå êîîðäèíàò
	public void From_xyzToXYZ(tPoint Point_xyz, tPoint PointXYZ)
	{
		// Local to world: origin + x·xAxis + y·yAxis + z·zAxis. Example: origin (10, 0, 0) with
		// identity axes maps local (2, 3, 0) to world (12, 3, 0).
		double x,y,z;
		x = Point_xyz.GetN(); 
		y = Point_xyz.GetE(); 
		z = Point_xyz.GetA();

		double X = Xor + xX*x + yX*y + zX*z;
		double Y = Yor + xY*x + yY*y + zY*z;
		double Z = Zor + xZ*x + yZ*y + zZ*z;
		PointXYZ.Set(X,Y,Z);
	}
	//êîîðäèíàòû, çàïèñàííûå â îñíîâíîé ñèñòåìå êîîðäèíàò, ïåðåâîäÿòñÿ â êîîðäèíàòû â ñèñòåìå (xyz)
	public void From_XYZToxyz(tPoint PointXYZ, tPoint Point_xyz)
	{
		// Inverse of From_xyzToXYZ: each local coordinate is the dot product of (point - origin)
		// with one axis, valid while the axes are orthonormal. Results are narrowed to float.
		Point_xyz.N = (float)(xX*(PointXYZ.N-Xor) + xY*(PointXYZ.E-Yor) + xZ*(PointXYZ.A-Zor));
		Point_xyz.E = (float)(yX*(PointXYZ.N-Xor) + yY*(PointXYZ.E-Yor) + yZ*(PointXYZ.A-Zor));
		Point_xyz.A = (float)(zX*(PointXYZ.N-Xor) + zY*(PointXYZ.E-Yor) + zZ*(PointXYZ.A-Zor));
	}
	/// <summary>
	/// Same projection as From_XYZToxyz, but it keeps full double precision and writes into
	/// separate variables.
	/// </summary>
	public void From_XYZToxyz_Special(ref tPoint PointXYZ, ref double x, ref double y, ref double z)
	{
		x = +(xX*(PointXYZ.N-Xor) + xY*(PointXYZ.E-Yor) + xZ*(PointXYZ.A-Zor));
		y = +(yX*(PointXYZ.N-Xor) + yY*(PointXYZ.E-Yor) + yZ*(PointXYZ.A-Zor));
		z = +(zX*(PointXYZ.N-Xor) + zY*(PointXYZ.E-Yor) + zZ*(PointXYZ.A-Zor));
	}

	//ïîâîðà÷èâàåì âîêðóã îrõ
	public void RotateAround_ox(double Angle)				
	{
		// Rotates y and z within their own plane and leaves x fixed. Temporaries are required
		// because the new z uses the old y. Example: Angle = π/2 gives y_new = -z_old and z_new =
		// y_old.
		double yXnew = yX*Math.Cos(Angle) - zX*Math.Sin(Angle);
		double yYnew = yY*Math.Cos(Angle) - zY*Math.Sin(Angle);
		double yZnew = yZ*Math.Cos(Angle) - zZ*Math.Sin(Angle);

		double zXnew = zX*Math.Cos(Angle) + yX*Math.Sin(Angle);
		double zYnew = zY*Math.Cos(Angle) + yY*Math.Sin(Angle);
		double zZnew = zZ*Math.Cos(Angle) + yZ*Math.Sin(Angle);

		yX = yXnew; yY = yYnew; yZ = yZnew;
		zX = zXnew; zY = zYnew; zZ = zZnew;
	}
	//ïîâîðà÷èâàåì âîêðóã oy
	public void RotateAround_oy(double Angle)				
	{
		// Rotates x and z about the local y axis, with x moving toward z for positive angles.
		double xXnew = xX*Math.Cos(Angle) + zX*Math.Sin(Angle);
		double xYnew = xY*Math.Cos(Angle) + zY*Math.Sin(Angle);
		double xZnew = xZ*Math.Cos(Angle) + zZ*Math.Sin(Angle);

		double zXnew = zX*Math.Cos(Angle) - xX*Math.Sin(Angle);
		double zYnew = zY*Math.Cos(Angle) - xY*Math.Sin(Angle);
		double zZnew = zZ*Math.Cos(Angle) - xZ*Math.Sin(Angle);
	
		xX = xXnew; xY = xYnew; xZ = xZnew;
		zX = zXnew; zY = zYnew; zZ = zZnew;
	}
	//ïîâîðà÷èâàåì âîêðóã oz
	public void RotateAround_oz(double Angle)				
	{
		// Rotates x and y about the local z axis, with x moving toward y for positive angles.
		double xXnew = xX*Math.Cos(Angle) - yX*Math.Sin(Angle);
		double xYnew = xY*Math.Cos(Angle) - yY*Math.Sin(Angle);
		double xZnew = xZ*Math.Cos(Angle) - yZ*Math.Sin(Angle);

		double yXnew = yX*Math.Cos(Angle) + xX*Math.Sin(Angle);
		double yYnew = yY*Math.Cos(Angle) + xY*Math.Sin(Angle);
		double yZnew = yZ*Math.Cos(Angle) + xZ*Math.Sin(Angle);
	
		xX = xXnew; xY = xYnew; xZ = xZnew;
		yX = yXnew; yY = yYnew; yZ = yZnew;
	}

	//ïîâîðà÷èâàåì âîêðóã ñâîåé ðîäíîé îðòà õ
	public void RotateAround_oX(double Angle)				
	{
		// Rotates each axis about world X by passing its (Z, Y) component pair to
		// COMMON.VectorRotate with -Angle. An axis whose pair is within 1e-10 of zero lies along
		// world X and is skipped.
		if(Math.Abs(xZ) > 0.0000000001 || Math.Abs(xY) > 0.0000000001)
          COMMON.VectorRotate(xZ,xY,-Angle,out xZ, out xY);

		if(Math.Abs(yZ) > 0.0000000001 || Math.Abs(yY) > 0.0000000001)
          COMMON.VectorRotate(yZ,yY,-Angle,out yZ, out yY);

		if(Math.Abs(zZ) > 0.0000000001 || Math.Abs(zY) > 0.0000000001)
          COMMON.VectorRotate(zZ,zY,-Angle,out zZ, out zY);
	}
	//ïîâîðà÷èâàåì âîêðóã ñâîåé ðîäíîé îðòà y
	public void RotateAround_oY(double Angle)				
	{
		// Same as RotateAround_oX but about world Y, using the (X, Z) component pair of each axis.
		if(Math.Abs(xX) > 0.0000000001 || Math.Abs(xZ) > 0.0000000001)
          COMMON.VectorRotate(xX, xZ, -Angle, out xX, out xZ);
		if(Math.Abs(yX) > 0.0000000001 || Math.Abs(yZ) > 0.0000000001)
          COMMON.VectorRotate(yX, yZ, -Angle, out yX, out yZ);
		if(Math.Abs(zX) > 0.0000000001 || Math.Abs(zZ) > 0.0000000001)
          COMMON.VectorRotate(zX, zZ, -Angle, out zX, out zZ);
	}
	//ïîâîðà÷èâàåì âîêðóã ñâîåé ðîäíîé îðòà z
	public void RotateAround_oZ(double Angle)				
	{
		// About world Z using the (X, Y) pairs, and here with +Angle rather than -Angle.
		if(Math.Abs(xX) > 0.0000000001 || Math.Abs(xY) > 0.0000000001)
          COMMON.VectorRotate(xX, xY, Angle, out xX, out xY);
		if(Math.Abs(yX) > 0.0000000001 || Math.Abs(yY) > 0.0000000001)
          COMMON.VectorRotate(yX, yY, Angle, out yX, out yY);
		if(Math.Abs(zX) > 0.0000000001 || Math.Abs(zY) > 0.0000000001)
          COMMON.VectorRotate(zX, zY, Angle, out zX, out zY);
	}

	//âðàùåíèå òî÷êè âîêðóã îrõ.
	public void RotatePointAround_ox(double Angle, tPoint PointOriginXYZ, ref tPoint PointResultXYZ)
	{
		// Expresses the point in this frame, then maps those local coordinates back through a
		// rotated copy, so the point turns about the local x axis through the origin. This frame
		// itself is not modified. Each call allocates a new point and frame.
		tPoint PointLocal = new tPoint();
		tTripleAnglePoint TripleAnglePointCopy = new tTripleAnglePoint();
		CloneTo(TripleAnglePointCopy);
		TripleAnglePointCopy.RotateAround_ox(Angle);
		From_XYZToxyz(PointOriginXYZ,PointLocal);
		TripleAnglePointCopy.From_xyzToXYZ(PointLocal, PointResultXYZ);
	}
	//âðàùåíèå òî÷êè âîêðóã îy.
	public void RotatePointAround_oy(double Angle, tPoint PointOriginXYZ, ref tPoint PointResultXYZ)
	{
		// Same scheme as RotatePointAround_ox, turning the point about the local y axis.
		tPoint PointLocal = new tPoint();
		tTripleAnglePoint TripleAnglePointCopy = new tTripleAnglePoint();
		CloneTo(TripleAnglePointCopy);
		TripleAnglePointCopy.RotateAround_oy(Angle);
		From_XYZToxyz(PointOriginXYZ,PointLocal);
		TripleAnglePointCopy.From_xyzToXYZ(PointLocal, PointResultXYZ);
	}
	//âðàùåíèå òî÷êè âîêðóã îz.
	public void RotatePointAround_oz(double Angle, tPoint PointOriginXYZ, ref tPoint PointResultXYZ)
	{
		// Same scheme, turning the point about the local z axis.
		tPoint PointLocal = new tPoint();
		tTripleAnglePoint TripleAnglePointCopy = new tTripleAnglePoint();
		CloneTo(TripleAnglePointCopy);
		TripleAnglePointCopy.RotateAround_oz(Angle);
		From_XYZToxyz(PointOriginXYZ,PointLocal);
		TripleAnglePointCopy.From_xyzToXYZ(PointLocal, PointResultXYZ);
	}
	//ïîâîðà÷èâàåì òî÷êó íà ïëîñêîñòè ísåâåðî-âîñòîê, ñêîëüêî ïîíàäîáèòñÿ
	public void RotatePointByHeading(double DeltaHeading, tPoint PointOriginXYZ, ref tPoint PointResultXYZ)
	{
		// Rotates only the horizontal offset from the origin, about the vertical line through the
		// origin; the altitude A is copied unchanged.
		double Nold = PointOriginXYZ.N - Xor;
		double Eold = PointOriginXYZ.E - Yor;

		// Example: DeltaHeading = π/2 with offset (N 1, E 0) gives (N 0, E -1).
		double Nnew = Math.Cos(DeltaHeading)*Nold + Math.Sin(DeltaHeading)*Eold;
		double Enew = -Math.Sin(DeltaHeading)*Nold + Math.Cos(DeltaHeading)*Eold;

		PointResultXYZ.Set(Xor+Nnew, Yor+Enew, PointOriginXYZ.A);
	}
	//óñòàíàâëèâàåì ñâîé íîâûé Roll äëÿ ñèñòåìû êîîðäèíàò
	public void SetRoll(double Roll)				
	{
		// Decomposes, replaces one angle and rebuilds. The round trip goes through MatrixToAngles,
		// so a near-vertical x axis also has its heading reset to 0.
		double Roll2,Pitch,Heading;
		MatrixToAngles(out Roll2,out Pitch,out Heading); 
		AnglesToMatrix(Roll, Pitch,Heading);
	}
	//óñòàíàâëèâàåì ñâîé íîâûé Pitch äëÿ ñèñòåìû êîîðäèíàò
	public void SetPitch(double Pitch)				
	{
		double Roll,Pitch2,Heading;
		MatrixToAngles(out Roll,out Pitch2,out Heading); 
		AnglesToMatrix(Roll, Pitch,Heading);
	}
	//óñòàíàâëèâàåì ñâîé íîâûé Heading äëÿ ñèñòåìû êîîðäèíàò
	public void SetHeading(double Heading)				
	{
		double Roll,Pitch,Heading2;
		MatrixToAngles(out Roll,out Pitch,out Heading2); 
		AnglesToMatrix(Roll, Pitch,Heading);
	}
	//÷èââàåì ïîëíîñòüþ ìàòðèöó
	public void GetAllMatrix(ref double _xX, ref double _xY, ref double _xZ,
                             ref double _yX, ref double _yY, ref double _yZ,
                             ref double _zX, ref double _zY, ref double _zZ)
	{
		_xX = xX; _xY = xY; _xZ = xZ;
		_yX = yX; _yY = yY; _yZ = yZ;
		_zX = zX; _zY = zY; _zZ = zZ;
	}

	//17.01.2010, óñòàíàâëèâàåòñÿ ñîâîêóïíîñòü äâóõ íåïîäâèæíûõ ñèñòåì êîîðäèíàò
	public void SetByMultiplication(ref tTripleAnglePoint TPA1, ref tTripleAnglePoint TPA2)
	{	
		// a and b hold each frame's axes as columns; COMMON.MultMatrix fills c, which becomes the
		// combined axes.
		double[,] a = new double[3,3];
		double[,] b = new double[3,3];
		double[,] c = new double[3,3];
		a[0,0] = TPA1.xX; a[0,1] = TPA1.yX; a[0,2] = TPA1.zX;
		a[1,0] = TPA1.xY; a[1,1] = TPA1.yY; a[1,2] = TPA1.zY;
		a[2,0] = TPA1.xZ; a[2,1] = TPA1.yZ; a[2,2] = TPA1.zZ;

		b[0,0] = TPA2.xX; b[0,1] = TPA2.yX; b[0,2] = TPA2.zX;
		b[1,0] = TPA2.xY; b[1,1] = TPA2.yY; b[1,2] = TPA2.zY;
		b[2,0] = TPA2.xZ; b[2,1] = TPA2.yZ; b[2,2] = TPA2.zZ;

		COMMON.MultMatrix(a,b,c,3);

		// Forces both flags to RIGHT, which changes the flips applied by any later angle get or
		// set on this object.
		TypeOfXYZ = CONST.RIGHT; TypeOfxyz = CONST.RIGHT;

		// The new origin is TPA2's origin mapped through TPA1, exactly as TPA1.From_xyzToXYZ would
		// compute it.
		Xor = TPA1.Xor + TPA1.xX*TPA2.Xor + TPA1.yX*TPA2.Yor + TPA1.zX*TPA2.Zor;
		Yor = TPA1.Yor + TPA1.xY*TPA2.Xor + TPA1.yY*TPA2.Yor + TPA1.zY*TPA2.Zor;
		Zor = TPA1.Zor + TPA1.xZ*TPA2.Xor + TPA1.yZ*TPA2.Yor + TPA1.zZ*TPA2.Zor;
		xX = c[0,0]; yX = c[0,1]; zX = c[0,2];
		xY = c[1,0]; yY = c[1,1]; zY = c[1,2];
		xZ = c[2,0]; yZ = c[2,1]; zZ = c[2,2];
	}

	//ñîñòàâëÿåì ïî ìàòðèöå ïåðâîáûòíóþ ìàòðèöó. Çäåñü âñåãäà TypeOfXYZ = TypeOfxyz = CONST.RIGHT
	public void SetByReverse(ref tTripleAnglePoint TPA)
	{
		// Inverts TPA: the axes are transposed and the origin becomes -Rᵀ·o, so for orthonormal
		// axes the result maps TPA's world coordinates back to its local ones. Example: identity
		// axes with origin (5, 0, 0) give origin (-5, 0, 0). All of TPA's values are read before
		// the fields they overwrite, so passing this object itself inverts it in place.
		double x,y,z; double xX1, yX1, zX1, xY1, yY1, zY1, xZ1, yZ1, zZ1;
		
		x = -(TPA.xX*TPA.Xor + TPA.xY*TPA.Yor + TPA.xZ*TPA.Zor);
		y = -(TPA.yX*TPA.Xor + TPA.yY*TPA.Yor + TPA.yZ*TPA.Zor);
		z = -(TPA.zX*TPA.Xor + TPA.zY*TPA.Yor + TPA.zZ*TPA.Zor);

		TypeOfXYZ = CONST.RIGHT; TypeOfxyz = CONST.RIGHT;

		Xor = x; Yor = y; Zor = z;

		xX1 = TPA.xX; yX1 = TPA.yX; zX1 = TPA.zX;
		xY1 = TPA.xY; yY1 = TPA.yY; zY1 = TPA.zY;
		xZ1 = TPA.xZ; yZ1 = TPA.yZ; zZ1 = TPA.zZ;
		xX = xX1; xY = yX1; xZ = zX1;
		yX = xY1; yY = yY1; yZ = zY1;
		zX = xZ1; zY = yZ1; zZ = zZ1;

	}

	//ñìåùåíèå íà÷àëà êîîðäèíàò íà Xmove, Ymove, Zmove â ñèñòåìå êîîðäèíàò, à íå â èñõîäíîé ñèñòåìå
	public void MoveOrigin(double Xmove, double Ymove, double Zmove){	Xor += Xmove; Yor += Ymove; Zor += Zmove;	}

	/// <summary>
	/// The new origin is the local point (xMove, yMove, zMove) expressed in world coordinates, so
	/// the shift follows the frame's own axes.
	/// </summary>
	public void MovingOriginAlongMoving(double xMove, double yMove, double zMove) 
	{ 
		tPoint PointXYZ = new tPoint();
		From_xyzToXYZ(new tPoint(xMove, yMove, zMove), PointXYZ);
		Xor = PointXYZ.N; Yor = PointXYZ.E; Zor = PointXYZ.A;
	}

	/// <summary>
	/// Distance from the point to the local z axis: the length of its local (x, y) part. It is
	/// computed in float precision through From_XYZToxyz.
	/// </summary>
	public double DistanceTo_z(ref tPoint PointXYZ) 
	{ 
		tPoint Point_xyz =  new tPoint(); 
		From_XYZToxyz(PointXYZ,Point_xyz);
		return Math.Sqrt(Point_xyz.N*Point_xyz.N+Point_xyz.E*Point_xyz.E);
	}

	/// <summary>
	/// Returns with the axes unchanged when the new x cannot be normalised. Otherwise it keeps
	/// whichever old axis, y or z, is less parallel to the new x as the reference, with ties going
	/// to z. The other two axes are rebuilt from it by cross products.
	/// </summary>
	public void AssignNew_x(double xXnew, double xYnew, double xZnew)
	{
		double yXnew, yYnew, yZnew;
		double zXnew, zYnew, zZnew;

		if(!COMMON.bNormilize(ref xXnew, ref xYnew, ref xZnew)) return;

		if(
        Math.Abs(
        COMMON.ScalarMultiplication(xXnew,xYnew,xZnew,yX,yY,yZ)) < 
        Math.Abs(
		COMMON.ScalarMultiplication(xXnew,xYnew,xZnew,zX,zY,zZ))) 
        {
            // After normalising the first cross product, the second crosses two perpendicular unit
            // vectors, so it needs no normalising.
            COMMON.VectorMultiplication(xXnew, xYnew, xZnew, yX, yY, yZ, out zXnew, out zYnew, out zZnew);
            COMMON.bNormilize(ref zXnew, ref zYnew, ref zZnew);
            COMMON.VectorMultiplication(zXnew, zYnew, zZnew, xXnew, xYnew, xZnew, out yXnew, out yYnew, out yZnew);
        }
		else
        {
			COMMON.VectorMultiplication(zX,zY,zZ,xXnew,xYnew,xZnew, out yXnew,out yYnew,out yZnew);
			COMMON.bNormilize(ref yXnew,ref yYnew,ref yZnew);
			COMMON.VectorMultiplication(xXnew,xYnew,xZnew,yXnew,yYnew,yZnew,out zXnew,out zYnew,out zZnew);
		}

        xX = xXnew; xY = xYnew; xZ = xZnew;
        yX = yXnew; yY = yYnew; yZ = yZnew;
        zX = zXnew; zY = zYnew; zZ = zZnew;
	}

    /// <summary>
    /// Mirrors AssignNew_x for a new z: it keeps the old y or x axis, whichever is less parallel,
    /// as the reference.
    /// </summary>
    public void AssignNew_z(double zXnew, double zYnew, double zZnew)
    {
        double yXnew, yYnew, yZnew;
        double xXnew, xYnew, xZnew;

        if (!COMMON.bNormilize(ref zXnew, ref zYnew, ref zZnew))
            return;

        if (Math.Abs(
        COMMON.ScalarMultiplication(zXnew, zYnew, zZnew, yX, yY, yZ)) <
        Math.Abs(
        COMMON.ScalarMultiplication(zXnew, zYnew, zZnew, xX, xY, xZ)))
        {
            COMMON.VectorMultiplication(yX, yY, yZ, zXnew, zYnew, zZnew, out xXnew, out xYnew, out xZnew);
            COMMON.bNormilize(ref xXnew, ref xYnew, ref xZnew);
            COMMON.VectorMultiplication(zXnew, zYnew, zZnew, xXnew, xYnew, xZnew, out yXnew, out yYnew, out yZnew);
        }
        else
        {
            COMMON.VectorMultiplication(zXnew, zYnew, zZnew, xX, xY, xZ, out yXnew, out yYnew, out yZnew);
            COMMON.bNormilize(ref yXnew, ref yYnew, ref yZnew);
            COMMON.VectorMultiplication(yXnew, yYnew, yZnew, zXnew, zYnew, zZnew, out xXnew, out xYnew, out xZnew);
        }

        xX = xXnew; xY = xYnew; xZ = xZnew;
        yX = yXnew; yY = yYnew; yZ = yZnew;
        zX = zXnew; zY = zYnew; zZ = zZnew;
    }

	/// <summary>
	/// y becomes the horizontal direction perpendicular to z, (-zY, zX, 0) normalised, and x = y ×
	/// z. A vertical z has no horizontal part, so the method returns with the axes unchanged.
	/// </summary>
	public void Set_xDown_zFixed()
	{
		double Nnew = -zY, Enew = zX, Anew = 0.0;

		if(!COMMON.bNormilize(ref Nnew, ref Enew, ref Anew)) return;

		yX = Nnew; yY = Enew; yZ = Anew;
		COMMON.VectorMultiplication(yX,yY,yZ,zX,zY,zZ,out xX, out xY, out xZ);
	}

	public void Set_xAlongX_zFixed()
	{
		// y = (0, zZ, -zY) is perpendicular to both world X and z. The method returns unchanged
		// when z lies along world X, because y is then zero.
		double Nnew = 0.0, Enew = zZ, Anew = -zY;

		if(!COMMON.bNormilize(ref Nnew, ref Enew, ref Anew)) return;

		yX = Nnew; yY = Enew; yZ = Anew;
		COMMON.VectorMultiplication(yX,yY,yZ,zX,zY,zZ,out xX, out xY, out xZ);
	}

	public void Set_xyCloseToAnotherTap(ref tTripleAnglePoint tapAnother)
	{
		double aX = tapAnother.xX, aY = tapAnother.xY, aZ =tapAnother.xZ;
		double aNX = tapAnother.yX, aNY = tapAnother.yY, aNZ = tapAnother.yZ;  
		double aZX = tapAnother.zX, aZY = tapAnother.zY, aZZ = tapAnother.zZ;  
	}

	public void SetZofOrigin(double _Zor){Zor = _Zor;}

	/// <summary>
	/// Returns the foot of the perpendicular from the point to the local z axis: its local z
	/// coordinate alone, mapped back to world coordinates.
	/// </summary>
	public tPoint ProjectTo_oz(tPoint PointGeodetic)
	{
		tPoint PointLocal = new tPoint();
		tPoint PointOnAxis = new tPoint();
		From_XYZToxyz(PointGeodetic, PointLocal);
		tPoint PointOnAxisLocal = new tPoint(0.0, 0.0, PointLocal.A);
		From_xyzToXYZ(PointOnAxisLocal, PointOnAxis);

		return PointOnAxis;
	}

	/// <summary>
	/// Uses the given x as is and makes y its horizontal perpendicular. When x is vertical, (1, 0,
	/// 0) is used for y instead. z = x × y.
	/// </summary>
	public void SetForSplineTask(double _xX, double _xY, double _xZ)
	{
		xX = _xX; xY = _xY; xZ = _xZ;
		yX = -xY; yY = xX; yZ = 0;
		
		if(!COMMON.bNormilize(ref yX, ref yY, ref yZ)) 
		{
			yX = 1; yY = 0; yZ = 0;
		}
		COMMON.VectorMultiplication(xX, xY, xZ, yX, yY, yZ, out zX, out zY, out zZ);
	}

	/// <summary>
	/// Origin at pPoint0, with z pointing toward pPoint1; AssignNew_z then rebuilds x and y around
	/// that direction.
	/// </summary>
	public void SetAsBeam(tPoint pPoint0, tPoint pPoint1)
	{
		Xor = pPoint0.N; Yor = pPoint0.E; Zor = pPoint0.A;
		double NewzX = pPoint1.N - pPoint0.N;
		double NewzY = pPoint1.E - pPoint0.E;
		double NewzZ = pPoint1.A - pPoint0.A;
		if(!COMMON.bNormilize(ref NewzX, ref NewzY, ref NewzZ))
		{
			NewzX = 1; NewzY = 0; NewzZ = 0;
		}
		AssignNew_z(NewzX, NewzY, NewzZ);
	}
};
