// A stand-in for the ODA Teigha .NET SDK (Teigha.Geometry), holding only the members that
// MarkUsToDWG calls.
namespace Teigha.Geometry
{
    using System.Collections.Generic;

    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }

    public class Point3dCollection : List<Point3d>
    {
    }

    /// <summary>
    /// An axis-aligned box from MinPoint to MaxPoint.
    /// </summary>
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }

        public Point3d MaxPoint { get; }
    }
}
