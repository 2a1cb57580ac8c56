/*
 * Tests the ODACLASSIC entry points against the in-memory drawing classes and the Clipper wrapper:
 * reading a markup file, creating a drawing up to the activation, point-in-polygon, polygon
 * intersection and box tests on entities. Entities are appended to a model space before they are
 * tested, so each one carries an ObjectId whose GetObject returns that same entity.
 */
namespace MarkUsToDWG.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using ClipperLib;
    using Teigha.DatabaseServices;
    using Teigha.Geometry;
    using Xunit;

    public class ODACLASSICTests
    {
        /// <summary>
        /// Builds a new Database on every call, so no two tests share a model space; the returned
        /// id resolves to the entity passed in.
        /// </summary>
        private static ObjectId AppendToModelSpace(Entity entity)
        {
            var db = new Database(false, false);
            var btr = (BlockTableRecord) db.CurrentSpaceId.GetObject(OpenMode.ForWrite);
            return btr.AppendEntity(entity);
        }

        /// <summary>
        /// Lists the four corners counter-clockwise from (minX, minY), as one closed path for
        /// Clipper.
        /// </summary>
        private static List<IntPoint> Square(long minX, long minY, long maxX, long maxY)
        {
            return new List<IntPoint>
            {
                new IntPoint(minX, minY), new IntPoint(maxX, minY), new IntPoint(maxX, maxY), new IntPoint(minX, maxY)
            };
        }

        [Fact]
        public void CreateDrawingChecksTheCoordinatesThenStopsAtTheRefusedActivation()
        {
            // Three points are one short of the model min, model max, area min and area max, so
            // the coordinates are rejected.
            var points = new List<Point3d> { new Point3d(0, 0, 0), new Point3d(1000, 800, 0), new Point3d(0, 0, 0) };
            Assert.Equal("ERROR_COORDINATE", ODACLASSIC.CreateDrawing("example", "sample.txt", "sample.dwg", points));

            // With a fourth point the coordinate check passes, and the result is the message that
            // Services throws when the activation is refused.
            points.Add(new Point3d(500, 400, 0));
            var result = ODACLASSIC.CreateDrawing("example", "sample.txt", "sample.dwg", points);
            Assert.StartsWith("The ODA activation was refused", result);
        }

        [Fact]
        public void ReadMarkUsReadsEveryRecordOfTheSample()
        {
            // The sample is read from the test output directory, so the build must copy it there.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.txt");
            var markUs = ODACLASSIC.ReadMarkUs(path, new MarkUsODAConvertor.ViewInfo());

            // Records come back in file order, one per markup line, eleven in all.
            Assert.Equal(new[]
            {
                "CircleControl", "LineControl", "LineControl", "TextControl", "TriControl", "RectangleControl",
                "CloudControl", "RectCloudControl", "InsideWhiteControl", "OverlapWhiteControl", "ClipWhiteControl"
            }, markUs.Select(m => m.Name));
            Assert.Equal(new[] { new Point2d(100, 50), new Point2d(90, 60), new Point2d(100, 70), new Point2d(110, 60) },
                markUs[0].PointSet);
            Assert.Equal(unchecked((int) 0xFFFF0000), markUs[0].Color.ToArgb());

            // A line markup lists no points: its ends go to StartPoint and EndPoint, and PointSet
            // stays null.
            Assert.Null(markUs[1].PointSet);
            Assert.Equal(new Point2d(20, 120), markUs[1].StartPoint);
            Assert.Equal(new Point2d(180, 120), markUs[1].EndPoint);
            // LineStyle 0 keeps the default ByLayer linetype, while LineStyle 1 gives HIDDEN.
            Assert.Equal(0, markUs[1].LineStyle);
            Assert.Equal("ByLayer", markUs[1].LineType);
            Assert.Equal(1, markUs[2].LineStyle);
            Assert.Equal("HIDDEN", markUs[2].LineType);

            Assert.Equal("Check this", markUs[3].Text);
            Assert.Equal("Arial", markUs[3].FontName);
            Assert.Equal(new Point2d(50, 200), markUs[3].StartPoint);
            Assert.Equal(12, markUs[3].FontSize);
            Assert.Equal(3, markUs[4].PointSet.Count);
        }

        [Fact]
        public void IsInPolygonTellsInsideFromOutside()
        {
            // A 10 by 10 square: (5,5) lies inside it, and (15,5) lies to its right.
            var square = new[] { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10) };
            Assert.True(ODACLASSIC.IsInPolygon(square, Tuple.Create(5.0, 5.0)));
            Assert.False(ODACLASSIC.IsInPolygon(square, Tuple.Create(15.0, 5.0)));
        }

        [Fact]
        public void GetIntersectionGivesTheOverlapOfTwoSquares()
        {
            // The squares share the region from 5 to 10 on both axes, so the single result path
            // has only the x values 5 and 10, whichever vertex it starts at.
            var subject = new List<List<IntPoint>> { Square(0, 0, 10, 10) };
            var overlap = ODACLASSIC.GetIntersection(subject, new List<List<IntPoint>> { Square(5, 5, 15, 15) });
            Assert.Single(overlap);
            Assert.Equal(new[] { 5L, 10L }, overlap[0].Select(p => p.X).Distinct().OrderBy(x => x));

            // Squares that are apart leave no path at all.
            Assert.Empty(ODACLASSIC.GetIntersection(subject, new List<List<IntPoint>> { Square(20, 20, 30, 30) }));
        }

        [Fact]
        public void IsIntersectWithIDSamplesLinesAndPolylinesAlongThemselves()
        {
            // The box from (-1,-1) to (11,1) holds the whole line, so the answer must not depend
            // on which end the line starts from.
            var boxMin = new Point3d(-1, -1, 0);
            var forward = AppendToModelSpace(new Line { StartPoint = new Point3d(0, 0, 0), EndPoint = new Point3d(10, 0, 0) });
            var backward = AppendToModelSpace(new Line { StartPoint = new Point3d(10, 0, 0), EndPoint = new Point3d(0, 0, 0) });
            Assert.True(ODACLASSIC.IsIntersectWithID(forward, boxMin, new Point3d(11, 1, 0)));
            Assert.True(ODACLASSIC.IsIntersectWithID(backward, boxMin, new Point3d(11, 1, 0)));

            // The diagonal from (0,10) to (10,0) lies inside the box from (-1,-1) to (11,11).
            var polyline = new Polyline();
            polyline.AddVertexAt(0, new Point2d(0, 10), 0, 0, 0);
            polyline.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
            Assert.True(ODACLASSIC.IsIntersectWithID(AppendToModelSpace(polyline), boxMin, new Point3d(11, 11, 0)));

            // This line meets the box only on its edge x = 11; the extra true argument makes that
            // touch count, and the default does not.
            var touching = AppendToModelSpace(new Line { StartPoint = new Point3d(11, 0, 0), EndPoint = new Point3d(20, 0, 0) });
            Assert.True(ODACLASSIC.IsIntersectWithID(touching, boxMin, new Point3d(11, 1, 0), true));
            Assert.False(ODACLASSIC.IsIntersectWithID(touching, boxMin, new Point3d(11, 1, 0)));
        }

        [Fact]
        public void IsIntersectComparesTheRangesOfBothAxes()
        {
            // Overlapping corners, then a cross in which neither box holds a corner of the other,
            // then boxes that are apart on x.
            Assert.True(ODACLASSIC.IsIntersect(new Point3d(0, 0, 0), new Point3d(10, 10, 0),
                new Point3d(5, -5, 0), new Point3d(15, 5, 0)));
            Assert.True(ODACLASSIC.IsIntersect(new Point3d(0, 4, 0), new Point3d(10, 6, 0),
                new Point3d(4, 0, 0), new Point3d(6, 10, 0)));
            Assert.False(ODACLASSIC.IsIntersect(new Point3d(0, 0, 0), new Point3d(1, 1, 0),
                new Point3d(2, 0, 0), new Point3d(3, 1, 0)));
        }

        [Fact]
        public void IntersectWithTurnsCirclesAndArcsIntoTheirShapes()
        {
            // The square from 5 to 15 overlaps the circle of radius 10 round the origin; the
            // quarter arc reaches into it too, for example at its 45 degree point, about (7.07,
            // 7.07).
            var subject = new List<List<IntPoint>> { Square(5, 5, 15, 15) };
            var result = new List<List<IntPoint>>();
            var circle = new Circle { Center = new Point3d(0, 0, 0), Radius = 10 };
            AppendToModelSpace(circle);
            Assert.True(ODACLASSIC.IntersectWith(subject, circle, ref result));

            var arc = new Arc(new Point3d(0, 0, 0), 10, 0, Math.PI / 2);
            AppendToModelSpace(arc);
            Assert.True(ODACLASSIC.IntersectWith(subject, arc, ref result));
        }

        [Fact]
        public void GetParampointsPutsItsPointsOnTheArc()
        {
            // Each of the six points must lie 10 from the centre, to six decimal places, at an
            // angle from 0 to π/2.
            var arc = new Arc(new Point3d(0, 0, 0), 10, 0, Math.PI / 2);
            var points = ODACLASSIC.GetParampoints(arc, 6);

            Assert.Equal(6, points.Count);
            Assert.All(points, p =>
            {
                Assert.Equal(10, Math.Sqrt(p.X * p.X + p.Y * p.Y), 6);
                Assert.InRange(Math.Atan2(p.Y, p.X), 0, Math.PI / 2);
            });
        }
    }
}
