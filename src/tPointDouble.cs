/// <summary>
/// Double-precision N, E, A point filled by its constructor.
/// </summary>
public class tPointDouble
{
    public double N;
    public double E;
    public double A;

    public tPointDouble(double _N,double _E,double _A)
    {
        N = _N;
        E = _E;
        A = _A;
    }
}
