/*
 * Projects latitude and longitude, given in radians, onto a flat plane that touches the surface at
 * a fixed origin. The constructor converts the origin to geocentric coordinates and builds the
 * local axis vectors there; GetItm then projects each point's offset from the origin onto two of
 * those axes.
 */
using System;
namespace ParkGame
{
    public class tItm
    {
        private double LatOrigin = 0.00;
        private double LonOrigin = 0.00;
        private double Xor = 0;
        private double Yor = 0;
        private double Zor = 0;

        private double xX, xY, xZ;
        private double yX, yY, yZ;
        private double hX, hY, hZ;
        private double R1 = 6378137;
        private double R2 = 6356752.3;

        public tItm()
        {
            LatOrigin = 0.5538696546377418;
            LonOrigin = 0.6144347322546893;
            GetGeocentric(LatOrigin, LonOrigin, out Xor, out Yor, out Zor);
            // These are unit vectors pointing east (x), north (y) and up (h). Only x and y are
            // used later, so height is dropped.
            xX = -Math.Sin(LonOrigin);
            xY = Math.Cos(LonOrigin);
            xZ = 0;
            yX = -Math.Sin(LatOrigin) * Math.Cos(LonOrigin);
            yY = -Math.Sin(LatOrigin) * Math.Sin(LonOrigin);
            yZ = Math.Cos(LatOrigin);
            hX = Math.Cos(LatOrigin) * Math.Cos(LonOrigin);
            hY = Math.Cos(LatOrigin) * Math.Sin(LonOrigin);
            hZ = Math.Sin(LatOrigin);
        }
        private void GetGeocentric(double Lat, double Lon, out double Xgc, out double Ygc, out double Zgc)
        {
            double a;
            // This scales by R1 in the equatorial plane and by R2 along the polar axis, so every
            // point lands on the surface with zero height.
            a = R1 * Math.Cos(Lat);
            Xgc = a * Math.Cos(Lon);
            Ygc = a * Math.Sin(Lon);
            Zgc = R2 * Math.Sin(Lat);
        }
        public void GetItm(double Lat, double Lon, out double Xitm, out double Yitm)
        {
            double a, b, c;

            GetGeocentric(Lat, Lon, out a, out b, out c);
            // Each coordinate is the dot product of the offset with the matching axis, plus a
            // constant shift, so the origin itself maps to (219529.584, 626907.39).
            Xitm = xX * (a - Xor) + xY * (b - Yor) + xZ * (c - Zor) + 219529.584;
            Yitm = yX * (a - Xor) + yY * (b - Yor) + yZ * (c - Zor) + 626907.39;
        }
        
    }
}
