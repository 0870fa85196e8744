/// <summary>
/// Single-precision point holding N, E and A coordinates plus intensity, time, a code byte, a pass
/// number, an RGB color and a brightness. Setters take double and narrow it to float. Some accessor
/// pairs share one field: distance and parameter are stored in Intensity, and the group number in
/// Brightness, so writing one overwrites the others.
/// </summary>
public class tPoint
{
    public float N;
    public float E;
    public float A;
    public float Intensity;
    public float Time;
    public byte Code;
    public byte PassNumber;
    //Цвет из трёх составляющих
    public byte R, G, B;
    public byte Brightness;
    

    /// <summary>
    /// The default point is black with zero brightness.
    /// </summary>
    public tPoint()
    {
        N = 0.0f;
        E = 0.0f;
        A = 0.0f;
        Intensity = 0.0f;
        R = 0;
        G = 0;
        B = 0;
        Brightness = 0;
        PassNumber = 0;
        Code = 0;
        Time = 0.0f;
    }
    /// <summary>
    /// Points built from coordinates start white at full brightness.
    /// </summary>
    public tPoint(double _N, double _E, double _A, double _Intensity)
    {
        // Narrowing to float keeps about seven significant digits; for example, 1234567.89 is
        // stored as 1234567.875.
        N = (float)_N;
        E = (float)_E;
        A = (float)_A;
        Intensity = (float)_Intensity;
        R = 255;
        G = 255;
        B = 255;
        Brightness = 255;
        PassNumber = 0;
        Code = 0;
        Time = 0.0f;
    }
    /// <summary>
    /// PassNumber is not assigned here and keeps its field default of 0.
    /// </summary>
    public tPoint(double _N, double _E, double _A=0.0)
    {
        N = (float)_N;
        E = (float)_E;
        A = (float)_A;
        Intensity=0.0f;
        R = 255;
        G = 255;
        B = 255;
        Brightness = 255;
        Code = 0;
        Time = 0.0f;
    }
    ~tPoint()
    { }

    public void Set(double _N, double _E, double _A = 0.0)
    {
        N = (float)_N;
        E = (float)_E;
        A = (float)_A;
    }
    /// <summary>
    /// Brightness falls back to 0 when omitted, unlike the coordinate constructors, which use 255.
    /// </summary>
    public void SetColor(byte _R, byte _G, byte _B, byte _Brightness = 0)
    {
        R = _R;
        G = _G;
        B = _B;
        Brightness = _Brightness;
    }
    public byte GetR()
    { return R; }
    public byte GetG()
    { return G; }
    public byte GetB()
    { return B; }
    public void SetPassNumber(byte _PassNumber)
    { PassNumber = _PassNumber; }
    public byte GetPassNumber()
    { return PassNumber; }

    public void SetA(double _A)
    { A = (float)_A; }
    public void SetN(double _N)
    { N = (float)_N; }
    public void SetE(double _E)
    { E = (float)_E; }
    public void SetIntensity(double _Intensity)
    { Intensity = (float)_Intensity; }
    public double GetIntensity()
    { return Intensity; }
    public double GetN()
    { return N; }
    public double GetE()
    { return E; }
    public double GetA()
    { return A; }
    public void SetBrightness(byte _Brightness)
    { Brightness = _Brightness; }
    public byte GetBrightness()
    { return Brightness; }

    //Для Рельз,т.е. цвета по отдельности
    public void SetR(byte _R)
    { R = _R; }
    public void SetG(byte _G)
    { G = _G; }
    public void SetB(byte _B)
    { B = _B; }
    public void SetRGB(byte _R, byte _G, byte _B)
    {
        R = _R;
        G = _G;
        B = _B;
    }
    /// <summary>
    /// Widens the byte channels to ushort; the values stay within 0 to 255.
    /// </summary>
    public void GetRGB(out ushort _R, out ushort _G, out ushort _B)
    {
        _R = R;
        _G = G;
        _B = B;
    }


    /// <summary>
    /// Shares Intensity with SetIntensity and SetParameter.
    /// </summary>
    public void SetDistance(double Distance)
    { Intensity = (float)Distance; }
    public double GetDistance()
    { return Intensity; }

    public void SetTime(double _Time)
    { Time = (float)_Time; }
    public double GetTime()
    { return Time; }


    public void SetParameter(double _Parameter)
    { Intensity = (float)_Parameter; }
    public double GetParameter()
    { return Intensity; }

    /// <summary>
    /// Stores the group in Brightness, replacing any brightness set earlier.
    /// </summary>
    public void SetNumberOfGroup(byte NumberOfGroup)
    {
        Brightness = NumberOfGroup;
    }
    public int GetNumberOfGroup()
    {
        return Brightness;
    }
}
