// A stand-in for the ClipperLib API of the Clipper 6 polygon library, which no registry serves.
// It holds only the members that MarkUsToDWG calls and hands the work on to Clipper2.
namespace ClipperLib
{
    using System.Collections.Generic;
    using System.Linq;
    using Clipper2Lib;

    public struct IntPoint
    {
        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public IntPoint(double x, double y)
        {
            X = (long) x;
            Y = (long) y;
        }

        public long X { get; }

        public long Y { get; }
    }

    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    public enum ClipType
    {
        ctIntersection
    }

    /// <summary>
    /// Collects subject and clip polygons and intersects them with Clipper2. Every path is taken
    /// as closed, as every caller passes.
    /// </summary>
    public class Clipper
    {
        private readonly Clipper64 clipper = new Clipper64();

        public void AddPaths(List<List<IntPoint>> paths, PolyType type, bool closed)
        {
            var paths64 = new Paths64(paths.Select(path => new Path64(path.Select(p => new Point64(p.X, p.Y)))));
            if (type == PolyType.ptSubject)
                clipper.AddSubject(paths64);
            else
                clipper.AddClip(paths64);
        }

        /// <summary>
        /// Replaces the content of solution with the intersection of the subject and clip
        /// polygons, under the even-odd fill rule.
        /// </summary>
        public bool Execute(ClipType type, List<List<IntPoint>> solution)
        {
            var result = new Paths64();
            clipper.Execute(Clipper2Lib.ClipType.Intersection, FillRule.EvenOdd, result);
            solution.Clear();
            solution.AddRange(result.Select(path => path.Select(p => new IntPoint(p.X, p.Y)).ToList()));
            return true;
        }
    }
}
