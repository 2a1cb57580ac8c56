namespace MarkUsODAConvertor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Teigha.Colors;
    using Teigha.DatabaseServices;
    using Teigha.Geometry;

    /// <summary>
    /// Draws revision clouds.
    /// </summary>
    public class CloudMark
    {
        /// <summary>
        /// Appends one polyline on the "MarkUs" layer that walks the points as a chain of half-circle
        /// arcs. Each segment is cut into equal arcs, as many as its length over maxArcLength rounded
        /// up; a segment shorter than minArcLength stays one straight piece. The last vertex is the
        /// last point.
        /// </summary>
        public static void Draw(BlockTableRecord btr, List<Point3d> points, double minArcLength,
            double maxArcLength, System.Drawing.Color color, bool closed)
        {
            using (var polyline = new Polyline())
            {
                btr.AppendEntity(polyline);
                for (var i = 0; i < points.Count - 1; i++)
                {
                    var start = points[i];
                    var end = points[i + 1];
                    var length = Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2));
                    var isArc = length >= minArcLength;
                    var count = isArc ? (int) Math.Ceiling(length / maxArcLength) : 1;
                    for (var j = 0; j < count; j++)
                    {
                        var vertex = new Point2d(start.X + (end.X - start.X) * j / count,
                            start.Y + (end.Y - start.Y) * j / count);
                        polyline.AddVertexAt(polyline.NumberOfVertices, vertex, isArc ? 1 : 0, 0, 0);
                    }
                }

                var last = points.Last();
                polyline.AddVertexAt(polyline.NumberOfVertices, new Point2d(last.X, last.Y), 0, 0, 0);
                polyline.Closed = closed;
                polyline.Color = Color.FromColor(color);
                polyline.Layer = "MarkUs";
            }
        }
    }
}
