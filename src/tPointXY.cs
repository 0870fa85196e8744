/// <summary>
/// A mutable two-dimensional point with public X and Y coordinates.
/// </summary>
class tPointXY
{
    public double X;
    public double Y;

    public tPointXY() {
        
    }
}
