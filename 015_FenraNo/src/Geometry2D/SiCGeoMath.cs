using System;
using System.Windows;

namespace FenraNo.Geometry2D
{
    internal static class SiCGeoMath
    {
        /// <summary>
        /// Schnittpunkte zweier Kreise berechnen
        /// </summary>
        /// <param name="cp1">Mittelpunkt Kreis 1</param>
        /// <param name="cr1">Radius Kreis 1</param>
        /// <param name="cp2">Mittelpunkt Kreis 2</param>
        /// <param name="cr2">Radius Kreis 2</param>
        /// <returns>Maximal zwei Schnittpunkte</returns>
        public static Point[] CircleCircleCutPoints(Point cp1, double cr1, Point cp2, double cr2)
        {
            double r = Distance(cp1, cp2);
            double mr = cr1 + cr2;
            if (r > mr || r < Math.Abs(cr1 - cr2) || r == 0) { return new Point[] {}; }
            Point[] p;
            if (r == mr) { p = new[] {new Point(cr1, 0)}; }
            else
            {
                double hp = TriangleHeightA(r, cr1, cr2);
                double p1 = Math.Sqrt(cr1*cr1 - hp*hp);
                p = new[] {new Point(p1, hp), new Point(p1, -hp)};
            }
            double m = Math.Atan2(cp2.Y - cp1.Y, cp2.X - cp1.X);
            return TranslateRotateRadTranslate(new Point(), m, cp1, p);
        }

        /// <summary>
        /// Punkte verschieben, um den Winkel drehen und erneut verschieben
        /// </summary>
        /// <param name="translate1">Erste Verschiebung</param>
        /// <param name="rad">Drehwinkel im Bogenmaß</param>
        /// <param name="translate2">Zweite Verschiebung</param>
        /// <param name="points">Zu transformierende Punkte</param>
        /// <returns>Die transformierten Punkte</returns>
        private static Point[] TranslateRotateRadTranslate(Point translate1, double rad, Point translate2, params Point[] points)
        {
            double cos = Math.Cos(rad);
            double sin = Math.Sin(rad);
            for (int i = 0; i < points.Length; i++)
            {
                Point pt = points[i];
                double x = pt.X + translate1.X;
                double y = pt.Y + translate1.Y;
                points[i].X = cos*x - sin*y + translate2.X;
                points[i].Y = cos*y + sin*x + translate2.Y;
            }
            return points;
        }

        /// <summary>
        /// Schnittpunkte zwischen einem Kreis und einer Geraden berechnen
        /// </summary>
        /// <param name="cp">Mittelpunkt des Kreises</param>
        /// <param name="cr">Radius des Kreises</param>
        /// <param name="lp1">Startpunkt der Geraden</param>
        /// <param name="lp2">Endpunkt der Geraden</param>
        /// <returns>Maximal zwei Schnittpunkte</returns>
        public static Point[] CircleLineCutPoints(Point cp, double cr, Point lp1, Point lp2)
        {
            double ll = Distance(lp1, lp2);
            double m = Math.Atan2(lp2.Y - lp1.Y, lp2.X - lp1.X);
            Point[] p = TranslateRotateRadTranslate(new Point(-lp1.X, -lp1.Y), -m, new Point(), cp, lp2);
            double hp = Math.Abs(p[0].Y);
            if (hp > cr) { return new Point[] {}; }
            double p1 = p[0].X;
            if (hp == cr) { if (p1 >= 0 && p1 <= ll) { return TranslateRotateRadTranslate(new Point(), m, lp1, new Point(p1, 0)); } }
            else
            {
                double a = Math.Sqrt(cr*cr - hp*hp);
                Point s1 = new Point(p1 - a, 0);
                Point s2 = new Point(p1 + a, 0);
                double x1 = Math.Max(0, p[1].X);
                double x2 = Math.Min(0, p[1].X);
                double x3 = Math.Max(s1.X, s2.X);
                double x4 = Math.Min(s1.X, s2.X);
                if (x4 >= x2 && x3 <= x1) { return TranslateRotateRadTranslate(new Point(), m, lp1, s1, s2); }
                if (x4 >= x2 && x4 <= x1) { return TranslateRotateRadTranslate(new Point(), m, lp1, s1); }
                if (x3 <= x1 && x3 >= x2) { return TranslateRotateRadTranslate(new Point(), m, lp1, s2); }
            }
            return new Point[] {};
        }

        public static double TriangleHeightA(double a, double b, double c)
        {
            double s = (a + b + c)/2;
            return Math.Sqrt(s*(s - a)*(s - b)*(s - c))*2/a;
        }

        public static double Distance(Point cp1, Point cp2)
        {
            double x = cp2.X - cp1.X;
            double y = cp2.Y - cp1.Y;
            return Math.Sqrt(x*x + y*y);
        }
    }
}
