/*
 * Tests the geometry helpers: clipping a segment against a ClipWhiteControl rectangle, and laying
 * a revision cloud as a polyline.
 */
namespace MarkUsToDWG.Tests
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using MarkUsODAConvertor;
    using Teigha.DatabaseServices;
    using Teigha.Geometry;
    using Xunit;

    public class OwnClassesTests
    {
        [Fact]
        public void FindLineRectangleIntersectionGivesTheCrossingsWithTheClipArea()
        {
            // The clip area from its top-left corner (0,10): x from 0 to 10, y from 0 to 10.
            List<PointF> Cross(float x1, float y1, float x2, float y2) =>
                Intersect.FindLineRectangleIntersection(x1, y1, x2, y2, 0, 10, 10, 10);

            // This segment misses the box entirely; the next one, on y = x + 10, touches only the
            // corner (0,10), which also counts as a miss.
            Assert.Null(Cross(20, 0, 30, 5));
            Assert.Null(Cross(-5, 5, 5, 15));
            Assert.Empty(Cross(2, 2, 8, 8));
            // A segment along the bottom edge counts as inside.
            Assert.Empty(Cross(0, 0, 10, 0));
            // A start inside gives only the exit point, and a segment that crosses the box gives
            // its entry, then its exit.
            Assert.Equal(new[] { new PointF(10, 5) }, Cross(5, 5, 15, 5));
            Assert.Equal(new[] { new PointF(0, 5), new PointF(10, 5) }, Cross(-5, 5, 15, 5));
            Assert.Equal(new[] { new PointF(0, 0), new PointF(10, 10) }, Cross(-5, -5, 15, 15));
        }

        [Fact]
        public void CloudMarkDrawsTwoArcsOnEachSideOfASquare()
        {
            var db = new Database(false, false);
            var btr = (BlockTableRecord) db.CurrentSpaceId.GetObject(OpenMode.ForWrite);
            var square = new List<Point3d>
            {
                new Point3d(0, 0, 0), new Point3d(6, 0, 0), new Point3d(6, 6, 0), new Point3d(0, 6, 0), new Point3d(0, 0, 0)
            };

            // Each side is 6 long, at least the minimum of 3, so it becomes ceil(6 / 3) = 2 arcs;
            // two vertices per side plus the last point make nine.
            CloudMark.Draw(btr, square, 3, 3, Color.Red, true);

            var cloud = (Polyline) Assert.Single(btr).GetObject(OpenMode.ForRead);
            Assert.Equal("MarkUs", cloud.Layer);
            Assert.True(cloud.Closed);
            Assert.Equal(new[]
            {
                new Point2d(0, 0), new Point2d(3, 0), new Point2d(6, 0), new Point2d(6, 3), new Point2d(6, 6),
                new Point2d(3, 6), new Point2d(0, 6), new Point2d(0, 3), new Point2d(0, 0)
            }, Enumerable.Range(0, cloud.NumberOfVertices).Select(cloud.GetPoint2dAt));
        }
    }
}
