/*
 * Converts points between the Bessel and WGS84 ellipsoids and between geographic degrees and two
 * transverse Mercator grids. Conv is the single path: TmToGeo when the source is projected, then a
 * geocentric three-parameter shift through GeoToXyz and XyzToGeo when the ellipsoid kinds differ,
 * then GeoToTm when the destination is projected. Both projection directions share the Meridian
 * series, and the inverse finds its footpoint latitude from that series' leading coefficient. A
 * GeoCoordConv keeps only the four objects it is built with, so one instance serves any number of
 * calls.
 */
using System;

namespace NeverMap
{
    /// <summary>
    /// A point: in a geographic system x is the longitude and y the latitude, in degrees; in a
    /// projected system x is the easting and y the northing, in metres.
    /// </summary>
    public class Coord
    {
        public double x;
        public double y;

        public Coord()
        {
        }

        public Coord(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Ellipsoid by its index: 0 Bessel 1841, 1 WGS84.
    /// </summary>
    public class GeoEllips
    {
        private static readonly double[] majorAxis = {6377397.155, 6378137.0};
        private static readonly double[] inverseFlattening = {299.1528128, 298.257223563};

        public int kind;
        public double a;
        public double e2;

        public GeoEllips(int kind)
        {
            this.kind = kind;
            // A kind other than 0 or 1 throws IndexOutOfRangeException here.
            this.a = majorAxis[kind];
            double f = 1 / inverseFlattening[kind];
            // Squared eccentricity e² = 2f − f². For WGS84, f = 1/298.257223563 gives e² ≈
            // 0.0066944; for Bessel it is ≈ 0.0066744.
            this.e2 = 2 * f - f * f;
        }
    }

    /// <summary>
    /// Coordinate system by its index: 0 geographic, 2 Korean TM middle belt, 4 KATEC. The
    /// projected ones are transverse Mercator.
    /// </summary>
    public class GeoSystem
    {
        public bool projected;
        public double lat0, lon0;   // origin, in degrees
        public double scale;
        public double falseEasting, falseNorthing;

        public GeoSystem(int kind)
        {
            // Kind 0 returns before the range check, with projected false and every parameter 0.
            // Any kind other than 0, 2 or 4 throws.
            if (kind == 0)
                return;
            projected = true;
            lat0 = 38;
            if (kind == 2)
            {
                // This is 10.405 seconds of arc east of 127°, about 127.00289°.
                lon0 = 127 + 10.405 / 3600;
                scale = 1;
                falseEasting = 200000;
                falseNorthing = 500000;
            }
            else if (kind == 4)
            {
                lon0 = 128;
                scale = 0.9999;
                falseEasting = 400000;
                falseNorthing = 600000;
            }
            else
                throw new ArgumentOutOfRangeException("kind");
        }
    }

    /// <summary>
    /// Converts a point from one ellipsoid and system to another: to geographic on the source
    /// ellipsoid, a three-parameter datum shift where the ellipsoids differ, then into the
    /// destination system.
    /// </summary>
    public class GeoCoordConv
    {
        // Shift from the Bessel datum to WGS84, in metres.
        private const double dX = -146.43, dY = 507.89, dZ = 681.46;

        private GeoEllips srcEllips, dstEllips;
        private GeoSystem srcSystem, dstSystem;

        public GeoCoordConv(GeoEllips srcEllips, GeoSystem srcSystem, GeoEllips dstEllips, GeoSystem dstSystem)
        {
            this.srcEllips = srcEllips;
            this.srcSystem = srcSystem;
            this.dstEllips = dstEllips;
            this.dstSystem = dstSystem;
        }

        /// <summary>
        /// inCoord is read in full before outCoord is written, so the same object may be passed as
        /// both.
        /// </summary>
        public Coord Conv(Coord inCoord, Coord outCoord)
        {
            double lon = inCoord.x, lat = inCoord.y;
            if (srcSystem.projected)
                TmToGeo(srcEllips, srcSystem, inCoord.x, inCoord.y, out lon, out lat);

            if (srcEllips.kind != dstEllips.kind)
            {
                // dX, dY and dZ run from Bessel to WGS84. A Bessel source adds them, so X changes
                // by −146.43 m; a WGS84 source subtracts them, so X changes by +146.43 m.
                double sign = srcEllips.kind == 0 ? 1 : -1;
                double x, y, z;
                // Points are taken at zero height on the source ellipsoid, and the height XyzToGeo
                // meets after the shift is dropped.
                GeoToXyz(srcEllips, lon, lat, out x, out y, out z);
                XyzToGeo(dstEllips, x + sign * dX, y + sign * dY, z + sign * dZ, out lon, out lat);
            }

            if (dstSystem.projected)
                GeoToTm(dstEllips, dstSystem, lon, lat, out outCoord.x, out outCoord.y);
            else
            {
                outCoord.x = lon;
                outCoord.y = lat;
            }
            return outCoord;
        }

        private static double Rad(double degree)
        {
            return degree * Math.PI / 180;
        }

        // Meridian arc length from the equator to latitude phi (radians).
        private static double Meridian(GeoEllips el, double phi)
        {
            double e2 = el.e2, e4 = e2 * e2, e6 = e4 * e2;
            // The series stops after the e⁶ terms and gives 0 at phi = 0, so Meridian(el,
            // Rad(lat0)) is the arc up to the grid origin.
            return el.a * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
                - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
                - (35 * e6 / 3072) * Math.Sin(6 * phi));
        }

        private static void GeoToTm(GeoEllips el, GeoSystem sys, double lon, double lat, out double east, out double north)
        {
            double phi = Rad(lat);
            double ep2 = el.e2 / (1 - el.e2);
            double sin = Math.Sin(phi), cos = Math.Cos(phi);
            double n = el.a / Math.Sqrt(1 - el.e2 * sin * sin);
            double t = Math.Tan(phi) * Math.Tan(phi);
            double c = ep2 * cos * cos;
            // a is the longitude offset from the central meridian, scaled by cos φ. Easting and
            // northing are power series in a, so accuracy falls as points move away from lon0.
            double a = (Rad(lon) - Rad(sys.lon0)) * cos;

            east = sys.falseEasting + sys.scale * n * (a + (1 - t + c) * Math.Pow(a, 3) / 6
                + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(a, 5) / 120);
            // The arc is measured from lat0. At lon = lon0 and lat = lat0 every term vanishes,
            // giving exactly (falseEasting, falseNorthing), e.g. (400000, 600000) for KATEC.
            north = sys.falseNorthing + sys.scale * (Meridian(el, phi) - Meridian(el, Rad(sys.lat0))
                + n * Math.Tan(phi) * (a * a / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(a, 6) / 720));
        }

        private static void TmToGeo(GeoEllips el, GeoSystem sys, double east, double north, out double lon, out double lat)
        {
            double e2 = el.e2, e4 = e2 * e2, e6 = e4 * e2;
            double ep2 = e2 / (1 - e2);
            // This is the arc from the equator to the footpoint: the origin's arc plus the
            // northing offset with the scale factor taken out.
            double m = Meridian(el, Rad(sys.lat0)) + (north - sys.falseNorthing) / sys.scale;
            // Dividing by Meridian's own leading coefficient turns the arc into the rectifying
            // latitude mu, which the e1 series below corrects into the footpoint latitude phi1.
            double mu = m / (el.a * (1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256));
            double e1 = (1 - Math.Sqrt(1 - e2)) / (1 + Math.Sqrt(1 - e2));
            double phi1 = mu + (3 * e1 / 2 - 27 * Math.Pow(e1, 3) / 32) * Math.Sin(2 * mu)
                + (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
                + (151 * Math.Pow(e1, 3) / 96) * Math.Sin(6 * mu)
                + (1097 * Math.Pow(e1, 4) / 512) * Math.Sin(8 * mu);

            double sin = Math.Sin(phi1), cos = Math.Cos(phi1);
            double c1 = ep2 * cos * cos;
            double t1 = Math.Tan(phi1) * Math.Tan(phi1);
            double n1 = el.a / Math.Sqrt(1 - e2 * sin * sin);
            double r1 = el.a * (1 - e2) / Math.Pow(1 - e2 * sin * sin, 1.5);
            // The easting offset with the scale removed, in units of the footpoint's
            // prime-vertical radius. At east = falseEasting, d is 0, so lat = phi1 and lon = lon0.
            double d = (east - sys.falseEasting) / (n1 * sys.scale);

            double phi = phi1 - (n1 * Math.Tan(phi1) / r1) * (d * d / 2
                - (5 + 3 * t1 + 10 * c1 - 4 * c1 * c1 - 9 * ep2) * Math.Pow(d, 4) / 24
                + (61 + 90 * t1 + 298 * c1 + 45 * t1 * t1 - 252 * ep2 - 3 * c1 * c1) * Math.Pow(d, 6) / 720);
            double lambda = (d - (1 + 2 * t1 + c1) * Math.Pow(d, 3) / 6
                + (5 - 2 * c1 + 28 * t1 - 3 * c1 * c1 + 8 * ep2 + 24 * t1 * t1) * Math.Pow(d, 5) / 120) / cos;

            lat = phi * 180 / Math.PI;
            lon = sys.lon0 + lambda * 180 / Math.PI;
        }

        private static void GeoToXyz(GeoEllips el, double lon, double lat, out double x, out double y, out double z)
        {
            double phi = Rad(lat), lambda = Rad(lon);
            double n = el.a / Math.Sqrt(1 - el.e2 * Math.Sin(phi) * Math.Sin(phi));
            x = n * Math.Cos(phi) * Math.Cos(lambda);
            y = n * Math.Cos(phi) * Math.Sin(lambda);
            z = n * (1 - el.e2) * Math.Sin(phi);
        }

        private static void XyzToGeo(GeoEllips el, double x, double y, double z, out double lon, out double lat)
        {
            double p = Math.Sqrt(x * x + y * y);
            // Starts from the latitude a surface point (h = 0) would have; each of the ten fixed
            // passes recomputes N and h, then phi.
            double phi = Math.Atan2(z, p * (1 - el.e2));
            for (int i = 0; i < 10; i++)
            {
                double n = el.a / Math.Sqrt(1 - el.e2 * Math.Sin(phi) * Math.Sin(phi));
                double h = p / Math.Cos(phi) - n;
                phi = Math.Atan2(z, p * (1 - el.e2 * n / (n + h)));
            }
            lat = phi * 180 / Math.PI;
            lon = Math.Atan2(y, x) * 180 / Math.PI;
        }
    }
}
