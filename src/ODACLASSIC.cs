/*
 * Adds the markups of a line-based Mark-Us file to an existing DWG drawing and saves the result as
 * a new DWG beside that file. CreateDrawing gets one markup object per non-empty line from
 * ReadMarkUs and ParseLine. It maps each markup's points into drawing space with ConvertCoordinate
 * and four caller-given corners, then draws circles, lines, leaders, text, closed polylines or
 * clouds on a "MarkUs" layer. The three White markup kinds instead erase or cut what the drawing
 * already held, using the box tests of IsIntersectWithID or the splitters ClipLine and
 * ClipPolyLine. They share one list of pre-existing entity ids, taken before any markup is drawn
 * and updated in markup order.
 */
namespace MarkUsToDWG
{
    using ClipperLib;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Linq;
    using System.Windows.Media.Media3D;
    using Teigha.Colors;
    using Teigha.DatabaseServices;
    using Teigha.Geometry;
    using Teigha.GraphicsInterface;
    using Teigha.Runtime;
    using Color = Teigha.Colors.Color;
    using Exception = System.Exception;

    /// <summary>
    /// Has only static members and no fields, so each CreateDrawing call keeps its whole state in
    /// locals and in the opened database, and every helper works only on what it is passed.
    /// </summary>
    public class ODACLASSIC
    {
        /// <summary>
        ///     Opens a drawing and adds the markups of a Mark-Us file to it.
        /// </summary>
        public static string 
            CreateDrawing(string directory, string markusFileName, string dwgFileName, List<Point3d> coordinates)
        {
            // Any exception from activation, parsing, the database or the geometry helpers lands
            // in the final catch and comes back as message plus stack trace. Callers therefore see
            // every outcome only as the returned string: "SUCCESS", "ERROR_COORDINATE",
            // "ERROR_FILE_EXIST" (for a missing markup file or a missing DWG alike), or exception
            // text. The save comes after the markup loop, so nothing is written when an exception
            // escapes that loop.
            try
            {
                // The list must hold exactly four points, read below in this order: model minimum,
                // model maximum, area minimum, area maximum. Any other count returns before
                // activation or any file access; a null list throws inside the try and ends in the
                // outer catch.
                if (coordinates.Count != 4)
                    return "ERROR_COORDINATE";
                // Activation runs on every call and before the Services object exists; the two
                // arguments are passed through as given.
                Services.odActivate(
                    "<ODA_USER_INFO>", 
                    "<ODA_USER_SIGNATURE>");
                // The database's using block sits inside this one, so the database is disposed
                // before Services is.
                using (var services = new Services())
                {
                    // Both modules are loaded by name on every call, after Services exists and
                    // before the drawing is opened, so they are in place before any entity's
                    // Bounds or geometry is read below.
                    SystemObjects.DynamicLinker.LoadModule("C3dModeler", false, false);
                    SystemObjects.DynamicLinker.LoadModule("ExEntityIntersection", false, false);

                    // Load information of Model
                    var viewInfo = new MarkUsODAConvertor.ViewInfo();
                    // ConvertCoordinate reads ModelMin and ModelMax for its Y flip and centre, and
                    // AreaMin together with the ViewInfo's own ScaleX, ViewWidth and ViewHeight
                    // for the final placement; AreaMax is stored here but that method does not
                    // read it.
                    viewInfo.ModelMin = coordinates[0];
                    viewInfo.ModelMax = coordinates[1];
                    viewInfo.AreaMin = coordinates[2];
                    viewInfo.AreaMax = coordinates[3];

                    // This path also fixes the output: the drawing is saved in this file's folder
                    // under this file's name with a .dwg extension, so markups read from
                    // "plan.txt" end up in "plan.dwg".
                    var pathMarkUsFileName = Path.Combine(directory, markusFileName);

                    // Check Mark-Us file.
                    if (File.Exists(pathMarkUsFileName))
                    {
                        // The markup file is parsed before the DWG's existence is checked, so a
                        // parse exception comes back as exception text even when the DWG is
                        // missing.
                        var points = ReadMarkUs(pathMarkUsFileName, viewInfo);

                        // Check DWG file.
                        var pathDwgFileName = Path.Combine(directory, dwgFileName);
                        if (File.Exists(pathDwgFileName)) 
                        {
                            // Built without a default drawing and then filled by ReadDwgFile, so
                            // its contents are only those of the file that was read.
                            using (Database db = new Database(false, false))
                            {
                                // Read failures throw here and end in the outer catch, with no
                                // file saved.
                                db.ReadDwgFile(pathDwgFileName, FileOpenMode.OpenForReadAndAllShare, false, "", false);
                                if (db == null)
                                {
                                    Console.WriteLine("DWG file {0} does not exist or is incorrect", pathDwgFileName);
                                }
                                else
                                {
                                    // The block table and the current space record stay open for
                                    // write for the whole markup loop; every new entity goes into
                                    // the current space record, not into a fixed model space.
                                    using (var bt = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForWrite))
                                    {
                                        using (var btr = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForWrite))
                                        {
                                            // Snapshot of the ids already in the current space,
                                            // taken before any markup is drawn. The White markups
                                            // only look at ids in this list, so entities this run
                                            // adds for other markups are never erased or cut; only
                                            // the pieces that ClipLine and ClipPolyLine add to it
                                            // join later scans.
                                            var tempIds = new ObjectIdCollection();
                                            foreach (var id in btr)
                                            {
                                                tempIds.Add(id);
                                            }

                                            // Create Layer.
                                            using (LayerTable lt = (LayerTable) db.LayerTableId.GetObject(OpenMode.ForWrite, false))
                                            using (LayerTableRecord ltr = new LayerTableRecord())
                                            {
                                                // An existing "MarkUs" layer is left as found,
                                                // colour included; this new record is added only
                                                // when the name is still free.
                                                ltr.Name = "MarkUs";
                                                ltr.Color = Color.FromColor(System.Drawing.Color.Red);
                                                if (!lt.Has("MarkUs"))
                                                {
                                                    lt.Add(ltr);
                                                }

                                                // Reused by every case; each case overwrites it with
                                                // its own converted points before reading it.
                                                var point3ds = new List<Point3d>();
                                                foreach (var objElement in points)
                                                {
                                                    // Markups whose Name matches none of these cases,
                                                    // including those whose line gave no Name at all,
                                                    // are skipped without a message.
                                                    switch (objElement.Name)
                                                    {
                                                        case "CircleControl":
                                                            // Only four-point circles are drawn. The centre is
                                                            // the midpoint of converted points 1 and 3 and the
                                                            // radius half their X distance, so the Y spread does
                                                            // not count: points 1 at (10,5) and 3 at (14,5) give
                                                            // centre (12,5) and radius 2. Other point counts
                                                            // draw nothing.
                                                            if (objElement.PointSet.Count == 4)
                                                            {
                                                                point3ds = ConvertCoordinate(
                                                                    objElement.PointSet.ConvertAll(
                                                                        ca => new Point3d(ca.X, ca.Y, 0)), viewInfo);
                                                                using (var circle = new Circle())
                                                                {
                                                                    // Appended first and then set up while still open;
                                                                    // leaving the using block closes it. Every entity
                                                                    // drawn below follows the same order.
                                                                    btr.AppendEntity(circle);
                                                                    var center = new Point3d(
                                                                        (point3ds[1].X + point3ds[3].X) * 0.5,
                                                                        (point3ds[1].Y + point3ds[3].Y) * 0.5,
                                                                        (point3ds[1].Z + point3ds[3].Z) * 0.5);
                                                                    // Abs keeps the radius positive when converted point
                                                                    // 3 lies left of point 1.
                                                                    circle.Radius = Math.Abs((point3ds[3].X - point3ds[1].X) * 0.5);
                                                                    circle.Thickness = 1;
                                                                    circle.Center = center;
                                                                    circle.Color = Color.FromColor(objElement.Color);
                                                                    circle.Layer = "MarkUs";
                                                                }
                                                            }

                                                            break;

                                                        case "LineControl":   
                                                            // Only the two parsed points StartPoint and EndPoint
                                                            // are converted here; PointSet is not read for
                                                            // lines.
                                                            point3ds = ConvertCoordinate(new List<Point3d>()
                                                            {
                                                                new Point3d(objElement.StartPoint.X, objElement.StartPoint.Y, 0),
                                                                new Point3d(objElement.EndPoint.X, objElement.EndPoint.Y, 0),
                                                            }, viewInfo);
                                                            // LineStyle 0 draws a plain line and 1 a leader with
                                                            // an arrowhead; any other value draws nothing for
                                                            // this markup. ParseLine sets LineStyle only from a
                                                            // key containing "LineStyleSet".
                                                            if (objElement.LineStyle == 0)
                                                            {
                                                                using (var line = new Line())
                                                                {
                                                                    btr.AppendEntity(line);
                                                                    line.StartPoint = point3ds.First();
                                                                    line.EndPoint = point3ds.Last();
                                                                    // The width parsed from SizeSet becomes the line's
                                                                    // thickness.
                                                                    line.Thickness = objElement.LineWidth;
                                                                    line.Color = Color.FromColor(objElement.Color);
                                                                    line.Layer = "MarkUs";
                                                                    // Any value other than exactly "ByLayer" selects the
                                                                    // HIDDEN linetype.
                                                                    line.Linetype = (objElement.LineType == "ByLayer")
                                                                        ? "ByLayer"
                                                                        : "HIDDEN";
                                                                }
                                                            }
                                                            else if (objElement.LineStyle == 1)
                                                            {
                                                                using (var leader = new Leader())
                                                                {
                                                                    btr.AppendEntity(leader);

                                                                    // Vertices go in reverse, so the leader begins at
                                                                    // the converted end point and finishes at the start
                                                                    // point; its arrowhead sits at the first vertex,
                                                                    // which is the markup's end.
                                                                    for (var j = point3ds.Count - 1; j >= 0; j--)
                                                                    {
                                                                        leader.AppendVertex(point3ds[j]);
                                                                    }

                                                                    leader.Color = Color.FromColor(objElement.Color);
                                                                    leader.Layer = "MarkUs";
                                                                    leader.HasArrowHead = true;
                                                                    // Arrow size is a fixed 5 drawing units, not taken
                                                                    // from the markup or the view.
                                                                    leader.Dimasz = 5;
                                                                    leader.Linetype = (objElement.LineType == "ByLayer") ? "ByLayer" : "HIDDEN";
                                                                    leader.LineWeight = LineWeight.ByLayer;
                                                                }
                                                            }

                                                            break;

                                                        case "TextControl":
                                                            // The text is appended before its location is known;
                                                            // the location then comes from StartPoint alone,
                                                            // with the top-left corner as attachment point.
                                                            using (var text = new MText())
                                                            {
                                                                btr.AppendEntity(text);
                                                                point3ds = ConvertCoordinate(new List<Point3d>()
                                                                {
                                                                   new Point3d(
                                                                              objElement.StartPoint.X,
                                                                              objElement.StartPoint.Y, 0),
                                                                }, viewInfo);
                                                                // Rotation is 360 minus the angle in whole degrees,
                                                                // turned into radians: 90.7 truncates to 90 and
                                                                // gives 270°, about 4.712; an angle of 360 gives 0.
                                                                // An angle of zero or less leaves the default
                                                                // rotation.
                                                                if (objElement.Angle > 0)
                                                                {
                                                                   text.Rotation = (Math.PI * (360 - (int)objElement.Angle)) / 180;
                                                                }

                                                                text.Color = Color.FromColor(objElement.Color);
                                                                text.Layer = "MarkUs";
                                                                text.Location = point3ds.First();
                                                                // Height is fixed at 2.5 whatever FontSize was
                                                                // parsed, and Width takes BoxW as parsed, without
                                                                // the scaling ConvertCoordinate applies to the
                                                                // location.
                                                                text.TextHeight = 2.5;
                                                                text.Width = objElement.BoxW;
                                                                text.LineWeight = LineWeight.ByLayer;
                                                                text.Contents = objElement.Text;
                                                                text.Attachment = AttachmentPoint.TopLeft;
                                                                // The style changes only when the drawing already
                                                                // has a text style with the parsed font's name;
                                                                // otherwise the text keeps the style it was created
                                                                // with.
                                                                using (TextStyleTable tst = (TextStyleTable)db.TextStyleTableId.GetObject(OpenMode.ForRead))
                                                                {
                                                                    if (tst.Has(objElement.FontName))
                                                                    {
                                                                        text.TextStyleId = tst[objElement.FontName];
                                                                    }
                                                                }
                                                            }

                                                            break;

                                                        case "TriControl":
                                                        case "RectangleControl":
                                                            // Triangles and rectangles share this path: every
                                                            // PointSet point is converted and the closed 3D
                                                            // polyline runs through them in list order, so the
                                                            // markup's own point order decides the shape.
                                                            point3ds = ConvertCoordinate(
                                                                objElement.PointSet.ConvertAll(
                                                                    ca => new Point3d(ca.X, ca.Y, 0)), viewInfo);
                                                            var points3dColl = new Point3dCollection();
                                                            // Copied into a Point3dCollection because the
                                                            // Polyline3d constructor takes that collection type.
                                                            foreach (var point3d in point3ds)
                                                            {
                                                                points3dColl.Add(point3d);
                                                            }

                                                            using (var objectPoly3d = new Polyline3d(Poly3dType.SimplePoly,
                                                                points3dColl, true))
                                                            {
                                                                btr.AppendEntity(objectPoly3d);
                                                                objectPoly3d.Closed = true;
                                                                objectPoly3d.Layer = "MarkUs";
                                                                objectPoly3d.Color = Color.FromColor(objElement.Color);
                                                            }

                                                            break;

                                                        case "CloudControl":
                                                            // The first point is appended to the markup's own
                                                            // list, so the path handed to CloudMark.Draw ends
                                                            // where it starts; the markup object keeps that
                                                            // extra point.
                                                            objElement.PointSet.Add(objElement.PointSet[0]);
                                                            point3ds = objElement.PointSet.ConvertAll(
                                                                ca => new Point3d(ca.X, ca.Y, 0));
                                                            point3ds = ConvertCoordinate(point3ds, viewInfo);
                                                            MarkUsODAConvertor.CloudMark.Draw(btr, point3ds, 3d, 3d, objElement.Color, true);
                                                            break;

                                                        case "RectCloudControl":
                                                            // Handled exactly as CloudControl, with the same
                                                            // fixed arguments to CloudMark.Draw.
                                                            objElement.PointSet.Add(objElement.PointSet[0]);
                                                            point3ds = objElement.PointSet.ConvertAll(
                                                                ca => new Point3d(ca.X, ca.Y, 0));
                                                            point3ds = ConvertCoordinate(point3ds, viewInfo);
                                                            MarkUsODAConvertor.CloudMark.Draw(btr, point3ds, 3d, 3d, objElement.Color, true);
                                                            break;

                                                        case "InsideWhiteControl":
                                                            // The polygon is appended only so that its Bounds
                                                            // can be read, and it is erased after the scan. It
                                                            // was added after tempIds was taken, so the scan
                                                            // never reaches it.
                                                            using (var poly = new Polyline())
                                                            {
                                                                btr.AppendEntity(poly);
                                                                poly.Closed = true;
                                                                poly.Color = Color.FromColor(objElement.Color);
                                                                poly.Layer = "MarkUs";
                                                                point3ds = ConvertCoordinate(
                                                                    objElement.PointSet.ConvertAll(
                                                                        ca => new Point3d(ca.X, ca.Y, 0)), viewInfo);
                                                                var point2ds = point3ds.ConvertAll(
                                                                    ca => new Point2d(ca.X, ca.Y));
                                                                // Vertices are added at increasing indices with zero
                                                                // bulge and zero widths, so the outline is made of
                                                                // straight segments.
                                                                for (var j = 0; j < point2ds.Count; j++)
                                                                {
                                                                    poly.AddVertexAt(j, point2ds[j], 0, 0, 0);
                                                                }

                                                                // The loop runs over a copy of tempIds, so removing
                                                                // erased entities from it skips none. Each entity is
                                                                // opened for write before the try, so a failure there
                                                                // escapes this catch and ends the whole run through
                                                                // the outer handler.
                                                                foreach (ObjectId tempId in tempIds.Cast<ObjectId>().ToList())
                                                                {
                                                                    var entityFrmTempCol = (Entity) tempId.GetObject(OpenMode.ForWrite);
                                                                    try
                                                                    {
                                                                        // IsIntersectWithID reads Bounds.Value, which throws
                                                                        // for entities that have no extents; the catch logs
                                                                        // these and the loop goes on.
                                                                        var extentsB = poly.Bounds.Value;
                                                                        // With IsInterSection left false an entity is erased
                                                                        // only when all of its sample points lie strictly
                                                                        // inside the polygon's box. In box (0,0)-(10,10) a
                                                                        // line from (1,1) to (9,9) is erased, while one from
                                                                        // (1,1) to (10,5) stays, because (10,5) lies on the
                                                                        // edge.
                                                                        if (IsIntersectWithID(tempId, extentsB.MinPoint, extentsB.MaxPoint))
                                                                        {
                                                                            if (!entityFrmTempCol.Equals(poly))
                                                                            {
                                                                                var id = entityFrmTempCol.ObjectId;
                                                                                entityFrmTempCol.Erase();
                                                                                // Dropping the id keeps later White markups from
                                                                                // opening an entity that is already erased.
                                                                                tempIds.Remove(id);
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        // The message carries the entity's class name, so
                                                                        // each skipped entity can be told apart in the
                                                                        // console output.
                                                                        Console.WriteLine("{0} : {1}", ex.Message,
                                                                            tempId.ObjectClass.Name);
                                                                    }
                                                                }

                                                                // Only the polygon's box was used, so erasing it
                                                                // leaves nothing of this markup in the drawing.
                                                                poly.Erase();
                                                            }

                                                            break;

                                                        case "OverlapWhiteControl":
                                                            // Same scan as InsideWhiteControl, but with the
                                                            // inclusive test below.
                                                            using (var poly = new Polyline())
                                                            {
                                                                btr.AppendEntity(poly);
                                                                poly.Closed = true;
                                                                poly.Color = Color.FromColor(objElement.Color);
                                                                poly.Layer = "MarkUs";
                                                                point3ds = ConvertCoordinate(
                                                                    objElement.PointSet.ConvertAll(
                                                                        ca => new Point3d(ca.X, ca.Y, 0)), viewInfo);
                                                                var point2ds = point3ds.ConvertAll(
                                                                    ca => new Point2d(ca.X, ca.Y));
                                                                for (var j = 0; j < point2ds.Count; j++)
                                                                {
                                                                    poly.AddVertexAt(j, point2ds[j], 0, 0, 0);
                                                                }

                                                                foreach (ObjectId tempId in tempIds.Cast<ObjectId>().ToList())
                                                                {
                                                                    var entityFrmTempCol = (Entity) tempId.GetObject(OpenMode.ForWrite);
                                                                    try
                                                                    {
                                                                        var extentsB = poly.Bounds.Value;
                                                                        // With IsInterSection true one sample point inside
                                                                        // or on the box is enough. In box (0,0)-(10,10) the
                                                                        // line from (1,1) to (10,5) is erased as well, and
                                                                        // so is one from (-5,5) to (20,5), whose sample
                                                                        // point (7.5,5) falls inside.
                                                                        if (IsIntersectWithID(tempId, extentsB.MinPoint, extentsB.MaxPoint, true))
                                                                        {
                                                                            if (!entityFrmTempCol.Equals(poly))
                                                                            {
                                                                                var id = entityFrmTempCol.ObjectId;
                                                                                entityFrmTempCol.Erase();
                                                                                tempIds.Remove(id);
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        Console.WriteLine("{0} : {1}", ex.Message,tempId.ObjectClass.Name);
                                                                    }
                                                                }
                                                                poly.Erase();
                                                            }
                                                            break;

                                                        case "ClipWhiteControl":
                                                            // ClipLine and ClipPolyLine read the clip rectangle
                                                            // from converted points 0, 1 and 3, so the markup
                                                            // needs at least four points once a line or polyline
                                                            // is met; the points become floats here.
                                                            point3ds = ConvertCoordinate(
                                                                objElement.PointSet.ConvertAll(
                                                                    ca => new Point3d(ca.X, ca.Y, 0)), viewInfo);
                                                            var clipPoint2ds = point3ds.ConvertAll(
                                                                ca => new PointF((float) ca.X, (float) ca.Y));

                                                            foreach (ObjectId tempId in tempIds.Cast<ObjectId>().ToList())
                                                            {
                                                                // The loop runs over a copy of the list, which ClipLine
                                                                // and ClipPolyLine change, so their new pieces wait for
                                                                // the next markup. Each entity is opened for write even
                                                                // when it is left unchanged.
                                                                var entityFrmTempCol = (Entity) tempId.GetObject(OpenMode.ForWrite);
                                                                // Only entities whose class is exactly Line or
                                                                // Polyline are clipped; circles, through this empty
                                                                // branch, and every other class are left as they
                                                                // are.
                                                                if (tempId.ObjectClass == RXObject.GetClass(typeof(Circle)))
                                                                {
                                                                    
                                                                }
                                                                else if (tempId.ObjectClass == RXObject.GetClass(typeof(Line)))
                                                                {
                                                                    var line = (Line)entityFrmTempCol;
                                                                    ClipLine(line, clipPoint2ds, btr, tempIds);
                                                                }
                                                                else if (tempId.ObjectClass == RXObject.GetClass(typeof(Polyline)))
                                                                {
                                                                    var polyLine = (Polyline)entityFrmTempCol;
                                                                    ClipPolyLine( polyLine, clipPoint2ds, btr, tempIds);
                                                                }
                                                            }

                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Runs after the using blocks above have closed the tables and the
                                // current space, and clears the host's working database before the
                                // save.
                                HostApplicationServices.WorkingDatabase = null;
                                try
                                {
                                    // Saved in the AC1014 DWG format; a failed save returns its
                                    // message and stack trace at once, in the same shape the outer
                                    // catch uses.
                                    db.SaveAs(Path.Combine(Path.GetDirectoryName(pathMarkUsFileName), Path.GetFileNameWithoutExtension(pathMarkUsFileName) + ".dwg"), DwgVersion.AC1014);
                                }
                                catch (Exception ex)
                                {
                                   return ex.Message + ex.StackTrace;
                                }
                            }
                        }
                        else
                            return "ERROR_FILE_EXIST";
                    }
                    else
                        return "ERROR_FILE_EXIST";
                }
            }
            catch (Exception ex)
            {
                return ex.Message+ex.StackTrace;
            }

            // Reached only when both files existed, no exception escaped and the save went
            // through.
            return "SUCCESS";
        }

        /// <summary>
        /// Rebuilds the polyline as one Line per segment, each with the polyline's colour,
        /// linetype, thickness and layer, and cuts the segments the clip rectangle reports
        /// crossings for. If any segment is cut, the polyline is erased and its id in ids is
        /// replaced by the ids of every new line, cut or not. If none is, the copies are erased
        /// again and the polyline stays as it was. Bulges are not read: each segment runs straight
        /// from vertex to vertex.
        /// </summary>
        private static void ClipPolyLine(Polyline polyLine, List<PointF> point2ds, BlockTableRecord btr,ObjectIdCollection ids)
        {

            // Read before any erase, so every new piece matches the original's look.
            var colour = polyLine.Color;
            var thickness = polyLine.Thickness;
            var layerName = polyLine.Layer;
            var lineType = polyLine.Linetype;
            var isIntersect = false;
            // lineIds holds only whole-segment copies, so they can be erased when nothing was cut;
            // intersectIds holds every new piece, so they can replace the polyline in ids.
            var lineIds = new List<ObjectId>();
            var intersectIds = new List<ObjectId>();

          
            // A closed polyline has one more segment, from its last vertex back to the first.
            for (int i = 0; i < polyLine.NumberOfVertices - (polyLine.Closed ? 0 : 1); i ++)
            {
                var intersectpts1 = new List<PointF>();
                // This Line is never appended to the database; it only carries the segment's two
                // end points into the tests below.
                using (var line = new Line())
                {
                          line.StartPoint=new Point3d(polyLine.GetPoint2dAt(i).X,polyLine.GetPoint2dAt(i).Y,0);
                          // The index wraps through the modulo, so for a closed four-vertex
                          // polyline the segment at i = 3 ends at vertex 0.
                          line.EndPoint=new Point3d(polyLine.GetPoint2dAt((i+1)%polyLine.NumberOfVertices).X,polyLine.GetPoint2dAt((i+1)%polyLine.NumberOfVertices).Y,0);
                    // The rectangle is passed as corner point 0 with width |p3.X - p0.X| and
                    // height |p0.Y - p1.Y|; for points 0 (0,10), 1 (0,0) and 3 (10,10) that gives
                    // corner (0,10), width 10 and height 10. A null result sends the segment to
                    // the whole-copy branch below.
                    if ((intersectpts1 =
                            Intersect.FindLineRectangleIntersection((float)line.StartPoint.X
                                , (float)line.StartPoint.Y, (float)line.EndPoint.X
                                , (float)line.EndPoint.Y, point2ds[0].X, point2ds[0].Y, Math.Abs(point2ds[3].X - point2ds[0].X),
                                Math.Abs(point2ds[0].Y - point2ds[1].Y))) != null)
                    {
                        // Any non-null result marks the polyline as cut, whatever the size of the
                        // list.
                        isIntersect = true;
                        // Two crossings: the stretch between them is dropped, and two pieces
                        // remain, one from the lower end to the nearer crossing and one from the
                        // farther crossing to the other end.
                        if (intersectpts1.Count == 2)
                        {
                            var line1StartPoint = new PointF();
                            var line1EndPoint = new PointF();
                            var line2Start = new PointF();
                            var line2End = new PointF();
                            if (intersectpts1[0].Y == intersectpts1[1].Y)
                            {
                                if (line.StartPoint.X < line.EndPoint.X)
                                {
                                    line1StartPoint = new PointF((float) line.StartPoint.X,
                                            (float) line.StartPoint.Y);
                                    line2End = new PointF((float) line.EndPoint.X, (float) line.EndPoint.Y);
                                }
                                else
                                {
                                    line2End = new PointF((float)line.StartPoint.X,
                                        (float)line.StartPoint.Y);
                                    line1StartPoint = new PointF((float)line.EndPoint.X,
                                        (float)line.EndPoint.Y);
                                }
                                if (intersectpts1[0].X < intersectpts1[1].X)
                                {
                                    line1EndPoint = intersectpts1[0];
                                    line2Start = intersectpts1[1];
                                }
                                else
                                {
                                    line1EndPoint = intersectpts1[1];
                                    line2Start = intersectpts1[0];
                                }
                            }
                            else
                            {
                                if (line.StartPoint.Y < line.EndPoint.Y)
                                {
                                    line1StartPoint = new PointF((float)line.StartPoint.X,
                                        (float)line.StartPoint.Y);
                                    line2End = new PointF((float)line.EndPoint.X, (float)line.EndPoint.Y);
                                }
                                else
                                {
                                    line2End = new PointF((float)line.StartPoint.X,
                                        (float)line.StartPoint.Y);
                                    line1StartPoint = new PointF((float)line.EndPoint.X,
                                        (float)line.EndPoint.Y);
                                }
                                if (intersectpts1[0].Y > intersectpts1[1].Y)
                                {
                                    line1EndPoint = intersectpts1[1];
                                    line2Start = intersectpts1[0];
                                }
                                else
                                {
                                    line1EndPoint = intersectpts1[0];
                                    line2Start = intersectpts1[1];
                                }
                            }
                                    
                            using (var line1 = new Line())
                            {
                                    btr.AppendEntity(line1);
                                    line1.StartPoint = new Point3d(line1StartPoint.X, line1StartPoint.Y, 0);
                                    line1.EndPoint = new Point3d(line1EndPoint.X, line1EndPoint.Y, 0);
                                    line1.Color = colour;
                                    line1.Linetype = lineType;
                                    line1.Thickness = thickness;
                                    line1.Layer = layerName;
                                    intersectIds.Add(line1.ObjectId);
                            }
                                    
                            using (var line2 = new Line())
                            {
                                btr.AppendEntity(line2);
                                line2.StartPoint = new Point3d(line2Start.X, line2Start.Y, 0);
                                line2.EndPoint = new Point3d(line2End.X , line2End.Y, 0);
                                line2.Color = colour;
                                line2.Linetype = lineType;
                                line2.Thickness = thickness;
                                line2.Layer = layerName;
                                intersectIds.Add(line2.ObjectId);
                            }

                        }
                        else if (intersectpts1.Count == 1)// 交点等于1时，线段一个端点在剪切区域内 另一个点在区域外。
                        {
                            // The end test below uses a box from converted point 1 as minimum to
                            // point 3 as maximum, bounds included, and the end found inside is
                            // replaced by the crossing, so the outside part is kept. With box
                            // (0,0)-(10,10), segment (5,5)-(20,5) and crossing (10,5), the piece
                            // runs from (10,5) to (20,5).
                            var startPoint = new PointF();
                            var endPoint = new PointF();
                            // 判断线段的哪个端点在剪切区域内
                            if (IntersectwithPt(line.StartPoint, new Point3d(point2ds[1].X, point2ds[1].Y, 0),
                                    new Point3d(point2ds[3].X, point2ds[3].Y, 0)))
                            {
                                startPoint = intersectpts1[0];
                                endPoint = new PointF((float)line.EndPoint.X, (float)line.EndPoint.Y);
                            }
                            else if (IntersectwithPt(line.EndPoint, new Point3d(point2ds[1].X, point2ds[1].Y, 0),
                                new Point3d(point2ds[3].X, point2ds[3].Y, 0)))
                            {
                                startPoint = new PointF((float)line.StartPoint.X, (float)line.StartPoint.Y);
                                endPoint = intersectpts1[0];
                            }
                            using (var line3 = new Line())
                            {
                                btr.AppendEntity(line3);
                                line3.StartPoint = new Point3d(startPoint.X, startPoint.Y, 0);
                                line3.EndPoint = new Point3d(endPoint.X, endPoint.Y, 0);
                                line3.Color = colour;
                                line3.Linetype = lineType;
                                line3.Thickness = thickness;
                                line3.Layer = layerName;
                                intersectIds.Add(line3.ObjectId);
                            }
                        }
                    }
                    else
                    {
                        // A segment with no crossings is copied whole and recorded in both lists,
                        // so the copy survives only if some other segment of the polyline is cut.
                        using (var line4 = new Line())
                        {
                            btr.AppendEntity(line4);
                            line4.StartPoint = line.StartPoint;
                            line4.EndPoint = line.EndPoint;
                            line4.Color = colour;
                            line4.Linetype = lineType;
                            line4.Thickness = thickness;
                            line4.Layer = layerName;
                            lineIds.Add(line4.ObjectId);
                            intersectIds.Add(line4.ObjectId);
                        }
                    }
                }
            }

            // When cut, the polyline is erased and its id in the caller's list is swapped for all
            // new lines, so later ClipWhite markups treat them as ordinary lines.
            if (isIntersect)
            {
                var tempPolyId = polyLine.ObjectId;
                polyLine.Erase();
                ids.Remove(tempPolyId);
                foreach (ObjectId id in intersectIds)
                {
                    ids.Add(id);
                }
            }
            else
            {
                // Nothing was cut: the whole-segment copies are erased, newest first, and the
                // polyline keeps its place in ids.
                for (int i = lineIds.Count - 1; i >= 0; i--)//删除掉和剪切区域非相交的线
                {
                    // Each copy is opened again by id because the using block that created it has
                    // already closed it.
                    var tempLine = (Line)lineIds[i].GetObject(OpenMode.ForWrite);
                    tempLine.Erase();
                    lineIds.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Cuts one Line against the clip rectangle the same way ClipPolyLine cuts a segment, but
        /// adds the pieces straight to ids. On any non-null crossing result the original line is
        /// erased and its id removed; a null result leaves both the line and ids unchanged.
        /// </summary>
        private static void ClipLine(Line line, List<PointF> point2ds, BlockTableRecord btr,ObjectIdCollection ids)
        {
            var colour = line.Color;
            var thickness = line.Thickness;
            var layerName = line.Layer;
            var lineType = line.Linetype;

            var intersectpts1 = new List<PointF>();
            // All coordinates pass through float, so piece end points, including the kept original
            // ends, are rounded to float precision: near 9499 the step is about 0.001, and
            // 9499.027692 becomes 9499.02734375.
            if ((intersectpts1 = Intersect.FindLineRectangleIntersection((float)line.StartPoint.X
                    , (float)line.StartPoint.Y, (float)line.EndPoint.X
                    , (float)line.EndPoint.Y, point2ds[0].X, point2ds[0].Y, Math.Abs(point2ds[3].X - point2ds[0].X),
                    Math.Abs(point2ds[0].Y - point2ds[1].Y))) != null)
            {
                var line1StartPoint = new PointF();
                var line1EndPoint = new PointF();
                var line2Start = new PointF();
                var line2End = new PointF();
                // Two crossings give the same split as in ClipPolyLine, ordered by X when the
                // crossings share a Y and by Y otherwise; the outer pieces become line1 and line2.
                if (intersectpts1.Count == 2)
                {
                    if (intersectpts1[0].Y == intersectpts1[1].Y)
                    {
                        if (line.StartPoint.X < line.EndPoint.X)
                        {
                            line1StartPoint = new PointF((float)line.StartPoint.X, (float)line.StartPoint.Y);
                            line2End = new PointF((float)line.EndPoint.X, (float)line.EndPoint.Y);
                        }
                        else
                        {
                            line2End = new PointF((float)line.StartPoint.X, (float)line.StartPoint.Y);
                            line1StartPoint = new PointF((float)line.EndPoint.X, (float)line.EndPoint.Y);
                        }
                        if (intersectpts1[0].X < intersectpts1[1].X)
                        {
                            line1EndPoint = intersectpts1[0];
                            line2Start = intersectpts1[1];
                        }
                        else
                        {
                            line1EndPoint = intersectpts1[1];
                            line2Start = intersectpts1[0];
                        }
                    }
                    else
                    {
                        if (line.StartPoint.Y < line.EndPoint.Y)
                        {
                            line1StartPoint = new PointF((float)line.StartPoint.X, (float)line.StartPoint.Y);
                            line2End = new PointF((float)line.EndPoint.X, (float)line.EndPoint.Y);
                        }
                        else
                        {
                            line2End = new PointF((float)line.StartPoint.X, (float)line.StartPoint.Y);
                            line1StartPoint = new PointF((float)line.EndPoint.X, (float)line.EndPoint.Y);
                        }
                        if (intersectpts1[0].Y > intersectpts1[1].Y)
                        {
                            line1EndPoint = intersectpts1[1];
                            line2Start = intersectpts1[0];
                        }
                        else
                        {
                            line1EndPoint = intersectpts1[0];
                            line2Start = intersectpts1[1];
                        }
                    }

                    using (var line1 = new Line())
                    {
                        btr.AppendEntity(line1);
                        line1.StartPoint = new Point3d(line1StartPoint.X, line1StartPoint.Y, 0);
                        line1.EndPoint = new Point3d(line1EndPoint.X, line1EndPoint.Y, 0);
                        line1.Color = colour;
                        line1.Linetype = lineType;
                        line1.Thickness = thickness;
                        line1.Layer = layerName;
                        ids.Add(line1.ObjectId);
                    }
                    using (var line2 = new Line())
                    {
                        btr.AppendEntity(line2);
                        line2.StartPoint = new Point3d(line2Start.X, line2Start.Y, 0);
                        line2.EndPoint = new Point3d(line2End.X, line2End.Y, 0);
                        line2.Color = colour;
                        line2.Linetype = lineType;
                        line2.Thickness = thickness;
                        line2.Layer = layerName;
                        ids.Add(line2.ObjectId);
                    }
                }
                else if (intersectpts1.Count == 1)//交点等于1时，线段一个端点在剪切区域内，另一端点在区域外。
                {
                    // The end test uses the same inclusive box from point 1 to point 3 as
                    // ClipPolyLine, and the end inside it is replaced by the crossing.
                    var startPoint = new PointF();
                    var endPoint = new PointF();
                    //判断线段的哪个端点在剪切区域内。
                    if (IntersectwithPt(line.StartPoint, new Point3d(point2ds[1].X, point2ds[1].Y, 0),
                            new Point3d(point2ds[3].X, point2ds[3].Y, 0)))
                    {
                        startPoint = intersectpts1[0];
                        endPoint = new PointF((float)line.EndPoint.X, (float)line.EndPoint.Y);
                    }
                    else if (IntersectwithPt(line.EndPoint, new Point3d(point2ds[1].X, point2ds[1].Y, 0),
                        new Point3d(point2ds[3].X, point2ds[3].Y, 0)))
                    {
                        startPoint = new PointF((float)line.StartPoint.X, (float)line.StartPoint.Y);
                        endPoint = intersectpts1[0];
                    }

                    using (var line3 = new Line())
                    {
                        btr.AppendEntity(line3);
                        line3.StartPoint = new Point3d(startPoint.X, startPoint.Y, 0);
                        line3.EndPoint = new Point3d(endPoint.X, endPoint.Y, 0);
                        line3.Color = colour;
                        line3.Linetype = lineType;
                        line3.Thickness = thickness;
                        line3.Layer = layerName;
                        ids.Add(line3.ObjectId);
                    }
                }
                // Runs for every non-null result, so the original line is gone as soon as any
                // result list came back, whatever its size.
                var lineId = line.ObjectId;
                line.Erase();
                ids.Remove(lineId);
            }
        }

        /// <summary>
        /// Returns a new list and leaves the caller's list unchanged. Per point: y becomes
        /// ModelMin.Y - y, the model centre is subtracted, the vector is scaled by ScaleX on every
        /// axis, and AreaMin.X + ViewWidth and AreaMin.Y + ViewHeight are added; Z ends as 0. For
        /// ModelMin (0,100), ModelMax (200,300), ScaleX 2 and zero offsets, point (50,30) becomes
        /// (50,70), then (-50,-130), then (-100,-260).
        /// </summary>
        private static List<Point3d> ConvertCoordinate(List<Point3d> points, MarkUsODAConvertor.ViewInfo viewInfo)
        {
            points = points.ConvertAll(ca => new Point3d(ca.X, viewInfo.ModelMin.Y - ca.Y, 0));
            for (var i = 0; i < points.Count; ++i)
            {
                // Computed on each pass but the same for every point: the midpoint of ModelMin and
                // ModelMax.
                var rotationCenter = new Point3d((viewInfo.ModelMin.X + viewInfo.ModelMax.X) * 0.5,
                    (viewInfo.ModelMin.Y + viewInfo.ModelMax.Y) * 0.5,
                    (viewInfo.ModelMin.Z + viewInfo.ModelMax.Z) * 0.5);

                var p = new Vector3D(points[i].X - rotationCenter.X, points[i].Y - rotationCenter.Y,
                    points[i].Z - rotationCenter.Z);

                // The identity matrix and the rotation by 0 degrees about Z both leave the vector
                // as it is, so only the centre shift and ScaleX change it.
                var matrix = new Matrix3D();
                matrix.SetIdentity();
                var ret = Vector3D.Multiply(p, matrix);

                var rotationTransform3D =
                    new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), 0));
                ret = rotationTransform3D.Transform(ret);

                // Multiplying a Vector3D by a scalar scales X, Y and Z alike, so ScaleX also
                // scales Y.
                var tmpRet = ret*viewInfo.ScaleX;
                points[i] = new Point3d(
                    tmpRet.X + (viewInfo.AreaMin.X + viewInfo.ViewWidth),
                    tmpRet.Y + (viewInfo.AreaMin.Y + viewInfo.ViewHeight), 0f);
            }
            return points;
        }

        /// <summary>
        /// Reads one brace-wrapped line of comma-separated key:value fields into a markup object; a
        /// line that does not start with "{" and end with "}" gives an object with only its initial
        /// values. Fields are visited left to right, and some keep state across fields: PointSet
        /// consumes the _x and _y fields that follow it, while StartPoint and EndPoint leave a
        /// pending X that a later field completes.
        /// </summary>
        private static MarkUsODAConvertor.EntityMarkUsDrawing ParseLine(string p_line, MarkUsODAConvertor.ViewInfo viewInfo)
        {
            var objMarkUs = new MarkUsODAConvertor.EntityMarkUsDrawing();

            if ((p_line.Substring(0, 1) == "{") && (p_line.Substring(p_line.Length - 1, 1) == "}"))
            {
                // {CircleControl:0,Angle:360.0,AttrSet:null,Color:#FF0000FF,Data:null,DataSet:[],Editable:true,FillColor:null,FillType:1,Level:0,LineStyle:0,OpenClose:1,PointSet:[{_x:9499.027692312308,_y:297.74769230769227},{_x:9497.077692312308,_y:297.51769230769225},{_x:9499.032892352308,_y:295.54282314730004},{_x:9501.038692391509,_y:297.74769230769225}],Result:null,Visible:true}

                var tempdata = p_line.Split(new[] { ',' });

                // pointName and pointX carry a StartPoint or EndPoint over to the field holding
                // its Y; both are reset by the next field that matches no key test.
                var pointX = 0.0;
                var pointName = string.Empty;
                for (var j = 0; j < tempdata.Length; j++)
                {
                    var propVal = tempdata[j];
                    var tmp = propVal.Split(new[] {':'});
                    // Keys are matched by substring, in this order, so the earlier test wins. For
                    // example, "LineStyleSet" is caught by the "LineStyle" test, and any key
                    // containing "Text" or "Color", but for the TextControl type key and
                    // FillColor, falls into those branches.
                    if (tmp[0].Contains("Angle"))
                    {
                        objMarkUs.Angle = Convert.ToDouble(tmp[1]);
                    }
                    else if (tmp[0].Contains("EndPoint"))
                    {
                        // A point object like EndPoint:{_x:1,_y:2} splits into three parts on the
                        // colon. X is kept in pointX, and the following "_y" field is completed in
                        // the final else branch.
                        if (tmp.Length == 3)
                        {
                            pointName = "EndPoint";
                            pointX = Convert.ToDouble(tmp[2]);
                        }
                    }
                    else if (tmp[0].Contains("Name"))
                    {
                        // Backslashes and double quotes are stripped, so \"CircleControl\" becomes
                        // CircleControl, the value the drawing switch matches.
                        objMarkUs.Name = tmp[1].Replace(@"\", "").Replace(@"""", "");
                    }
                    else if (tmp[0].Contains("Opac"))
                    {
                        objMarkUs.Opac = Convert.ToDouble(tmp[1]);
                    }
                    else if (tmp[0].Contains("PointSet") && (tmp[1] != "[]"))
                    {
                        // Split on colons, "PointSet:[{_x:9499.03" gives the first X as its third
                        // part. The loop then walks the following fields: an _x field sets X, an
                        // _y field with } and ] removed adds a point, and it stops at the first
                        // field with neither. j is stepped back one so that the for loop's
                        // increment lands on that field. A value of "[]" skips all of this.
                        pointX = Convert.ToDouble(tmp[2]);
                        j = j + 1;
                        var tempdata1 = tempdata[j].Split(new[] { ':' });
                        do 
                        {
                            var propval = tempdata1[1].Replace("}", "").Replace("]", "");
                            if (tempdata1[0].Contains("_y"))
                            {
                                if (objMarkUs.PointSet == null)
                                {
                                    objMarkUs.PointSet = new List<Point2d>();
                                }
                                objMarkUs.PointSet.Add( new Point2d(pointX, Convert.ToDouble(propval)) );
                            }
                            else if (tempdata1[0].Contains("_x"))
                            {
                                pointX = Convert.ToDouble(propval);
                            }
                            j = j + 1;
                            tempdata1 = tempdata[j].Split(new[] { ':' });
                        } while ((tempdata1[0].Contains("_x")) || (tempdata1[0].Contains("_y")));
                        pointX = 0.0;
                        j = j - 1;
                    }
                    else if (tmp[0].Contains("StartPoint"))
                    {
                        if (tmp.Length == 3)
                        {
                            pointName = "StartPoint";
                            pointX = Convert.ToDouble(tmp[2]);
                        }
                    }
                    else if (tmp[0].Contains("Text") && !tmp[0].Contains("TextControl"))
                    {
                        var val = tmp[1].Replace(@"\u000d", "\r").Replace(@"\u000a", "\n").Replace(@"\u0009", "\t").Replace("\\\"", "\"");
                        objMarkUs.Text = val.Substring(1, val.Length - 2);
                    }
                    else if (tmp[0].Contains("fontConfig"))
                    {
                        var tempdata2 = tmp[1].Replace("[", "").Replace("]", "");
                        // Only the first list entry is kept, with brackets and quotes removed:
                        // fontConfig:["X",12] yields X, and the 12] part arrives as its own field,
                        // which matches no key.
                        objMarkUs.FontName = tempdata2.Split(new[] { ',' })[0].Replace("\"", "");
                    }
                    else if (tmp[0].Contains("BoxH"))
                    {
                        objMarkUs.BoxH = Convert.ToDouble(tmp[1]);
                    }
                    else if (tmp[0].Contains("BoxW"))
                    {
                        objMarkUs.BoxW = Convert.ToDouble(tmp[1]);
                    }
                    else if (tmp[0].Contains("SizeSet"))
                    {
                        // A SizeSet of "2|12" sets LineWidth 2 and FontSize 12, a single value
                        // sets only LineWidth, and more parts set neither.
                        var val = tmp[1].Replace(@"\", "").Replace(@"""", "");
                        var tempval = val.Split(new[] { '|' });
                        if (tempval.Length == 2)
                        {
                            objMarkUs.LineWidth = Convert.ToDouble(tempval[0]);
                            objMarkUs.FontSize = Convert.ToDouble(tempval[1]);
                        }
                        else if (tempval.Length == 1)
                        {
                            objMarkUs.LineWidth = Convert.ToDouble(tempval[0]);
                        }
                    }
                    else if (tmp[0].Contains("LineStyleSet"))
                    {
                        objMarkUs.LineStyle = Convert.ToInt32(tmp[1]);
                    }
                    else if (tmp[0].Contains("DashSize"))
                    {
                        // An empty value or "[]" gives ByLayer, and anything else gives HIDDEN.
                        // Because the line was split on commas, DashSize:[4,4] arrives here as
                        // "[4" and selects HIDDEN.
                        objMarkUs.LineType = (tmp[1] != "[]") && (!string.IsNullOrEmpty(tmp[1])) ? "HIDDEN" : "ByLayer";
                    }
                    else if (tmp[0].Contains("Color") && !tmp[0].Contains("FillColor"))
                    {
                        // The literal null keeps the previous Color; otherwise backslashes, quotes
                        // and a closing brace, which is present when Color is the last field, are
                        // removed before the HTML-style parse.
                        if (tmp[1] != "null")
                        {
                            objMarkUs.Color =
                                ColorTranslator.FromHtml(tmp[1].Replace(@"\", "").Replace(@"""", "").Replace("}", ""));
                        }
                    }
                    else
                    {
                        // Fields matching no key land here, such as "_y:20}" right after
                        // "StartPoint:{_x:10", which sets StartPoint to (10,20); with no point
                        // pending the field is only used to clear the state.
                        if (pointName == "EndPoint")
                        {
                            var tempval = tmp[1].Replace("}", "");
                            objMarkUs.EndPoint = new Point2d(pointX, Convert.ToDouble(tempval));
                        }
                        else if (pointName == "StartPoint")
                        {
                            var tempval = tmp[1].Replace("}", "");
                            objMarkUs.StartPoint = new Point2d(pointX, Convert.ToDouble(tempval));
                        }
                        pointName = string.Empty;
                        pointX = 0.0;
                    }
                }
            }

            return objMarkUs;
        }

        /// <summary>
        /// Reads one markup per non-empty line.
        /// </summary>
        public static List<MarkUsODAConvertor.EntityMarkUsDrawing> ReadMarkUs(string sMarkUsFilePath,MarkUsODAConvertor.ViewInfo viewInfo)
        {
            // Lines are parsed one by one in file order and the list keeps that order, which is
            // the order in which CreateDrawing draws markups and applies the White markups. A line
            // of only spaces is not empty and yields an object with its initial values.
            var markUsDrawEntList = new List<MarkUsODAConvertor.EntityMarkUsDrawing>();
            using (var objReader = new StreamReader(sMarkUsFilePath))
            {
                var p_line = string.Empty;
                while ((p_line = objReader.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(p_line))
                    {
                        markUsDrawEntList.Add(ParseLine(p_line, viewInfo));
                    }
                }
            }
            return markUsDrawEntList;
        }

        /// <summary>
        /// Even-odd ray test: for each edge, with j starting at the last vertex so that the closing
        /// edge counts, the result flips when the edge straddles the point's Y and crosses that
        /// horizontal line right of the point. For the square (0,0),(10,0),(10,10),(0,10) and point
        /// (5,5) only the edge at x = 10 flips it, giving true. The straddle test runs first, so
        /// the division never meets equal Y values; an empty array gives false.
        /// </summary>
        public static bool IsInPolygon(Point2d[] poly, Tuple<double, double> pnt)
        {
            var i = 0;
            var j = 0;
            var nCount = poly.Length;
            var blnReturn = false;
            for (i = 0, j = nCount - 1; i < nCount; j = i++)
                if ((poly[i].Y > pnt.Item2 != poly[j].Y > pnt.Item2) &&
                    ((pnt.Item1 <
                      (poly[j].X - poly[i].X)*(pnt.Item2 - poly[i].Y)/(poly[j].Y - poly[i].Y) + poly[i].X)))
                    blnReturn = !blnReturn;
            return blnReturn;
        }

        /// <summary>
        /// True when the two boxes overlap or touch: their X ranges meet and their Y ranges meet.
        /// </summary>
        public static bool IsIntersect(Point3d minA, Point3d maxA, Point3d minB, Point3d maxB)
        {
            // Boxes (0,0)-(2,2) and (2,2)-(3,3) meet at one corner and count as intersecting;
            // (0,0)-(2,2) and (3,0)-(4,2) do not, since their X ranges stop at 2 and start at 3.
            var blnA = (minA.X <= maxB.X) && (maxA.X >= minB.X);
            var blnB = (minA.Y <= maxB.Y) && (maxA.Y >= minB.Y);
            return blnA && blnB;
        }

        /// <summary>
        /// Returns quantity + 2 points: p2, then quantity steps from p2 toward p1, then p1. For
        /// example, from p2 (0,0) to p1 (10,10) with 10 steps gives (1,1)…(10,10). quantity must
        /// be above zero, or the division goes wrong.
        /// </summary>
        public static List<Point3d> GetLinePoints(Point3d p1, Point3d p2, int quantity)
        {
            var pnts = new Point3d[quantity + 2];
            pnts[0] = p2;
            // The middle points always get Z 0 while the two ends keep theirs, and the step at i =
            // quantity lands on p1, so the last two entries are the same point.
            for (var i = 1; i <= quantity; i++)
            {
                var x = ((p1.X - p2.X)/quantity)*i + p2.X;
                var y = ((p1.Y - p2.Y)/quantity)*i + p2.Y;
                pnts[i] = new Point3d(x, y, 0);
            }
            pnts[quantity + 1] = p1;
            return pnts.ToList();
        }

        public static List<List<IntPoint>>
            GetIntersection(List<List<IntPoint>> polSubject,
                List<List<IntPoint>> polClip, bool IsClosed = true)
        {
            // Both path sets go in as closed polygons and the result holds the area they share, so
            // an empty list means no shared area. Clipper works in integer IntPoint coordinates,
            // so drawing coordinates lose their fractional part on the way in.
            var polyResult = new List<List<IntPoint>>();
            var cpr = new Clipper();
            cpr.AddPaths(polSubject, PolyType.ptSubject, true);
            cpr.AddPaths(polClip, PolyType.ptClip, true);
            cpr.Execute(ClipType.ctIntersection, polyResult);
            return polyResult;
        }

        public static bool IntersectWith(
            List<List<IntPoint>> polSubject, Entity entClip, ref List<List<IntPoint>> polResult)
        {
            // Bounds.Value is read first, for every class, so an entity without extents throws
            // before any branch runs.
            var extentsB = entClip.Bounds.Value;
            var point3DMin = extentsB.MinPoint;
            var point3DMax = extentsB.MaxPoint;
            // The clip polygon follows the entity's exact class: a line's two ends, a polyline's
            // vertices, sampled circle or arc points, or else the four corners of the bounding
            // box. polResult is replaced, and the return is true when Clipper found any shared
            // area.
            if (entClip.ObjectId.ObjectClass == RXObject.GetClass(typeof(Line)))
            {
                var line = (Line) entClip;
                var polClip = new List<IntPoint>(2);
                polClip.Add(new IntPoint(line.StartPoint.X, line.StartPoint.Y));
                polClip.Add(new IntPoint(line.EndPoint.X, line.EndPoint.Y));
                polResult = GetIntersection(polSubject, new List<List<IntPoint>> {polClip});
            }
            else if (entClip.ObjectId.ObjectClass == RXObject.GetClass(typeof(Polyline)))
            {
                var line = (Polyline) entClip;
                var polClip = new List<IntPoint>(line.NumberOfVertices);
                for (var i = 0; i < line.NumberOfVertices; i++)
                {
                    polClip.Add(new IntPoint(line.GetPoint2dAt(i).X, line.GetPoint2dAt(i).Y));
                }
                polResult = GetIntersection(polSubject, new List<List<IntPoint>> {polClip});
            }
            else if (entClip.ObjectId.ObjectClass == RXObject.GetClass(typeof(Circle)))
            {
                var circle = (Circle) entClip;
                // The step π/(10·radius) gives more points for larger circles: radius 5 gives a
                // step of π/50 and about 99 points, starting one step past angle 0. Each point is
                // truncated to int.
                var points = GetCircularPoints(circle.Radius, new Point2d(circle.Center.X, circle.Center.Y),
                    Math.PI/(circle.Radius*10));
                var polClip = new List<IntPoint>(points.Count);
                foreach (var p in points)
                    polClip.Add(new IntPoint((int) p.X, (int) p.Y));
                polResult = GetIntersection(polSubject, new List<List<IntPoint>> {polClip});
            }
            else if (entClip.ObjectId.ObjectClass == RXObject.GetClass(typeof(Arc)))
            {
                var arc = (Arc) entClip;
                using (var graphicsPath = new GraphicsPath())
                {
                    graphicsPath.Reset();
                    graphicsPath.StartFigure();
                    // GraphicsPath takes the corner of the arc's bounding square and angles in
                    // degrees, while Arc angles are in radians.
                    graphicsPath.AddArc((float) (arc.Center.X - arc.Radius), (float) (arc.Center.Y - arc.Radius),
                        (float) arc.Radius*2, (float) arc.Radius*2, (float) (arc.StartAngle*180/Math.PI),
                        (float) (arc.TotalAngle*180/Math.PI));
                    // CloseFigure joins the arc's ends with a straight chord, and PathPoints
                    // returns the points GDI+ stores for the arc's Bézier curves, control points
                    // included, each truncated to int below.
                    graphicsPath.CloseFigure();
                    var polClip = new List<IntPoint>(graphicsPath.PathPoints.Count());
                    foreach (var p in graphicsPath.PathPoints)
                        polClip.Add(new IntPoint((int) p.X, (int) p.Y));
                    polResult = GetIntersection(polSubject, new List<List<IntPoint>> {polClip});
                }
            }
            else
            {
                var polClip = new List<IntPoint>(4);
                // Fallback: the bounding-box corners in the order top-left, bottom-left,
                // bottom-right, top-right.
                polClip.Add(new IntPoint(point3DMin.X, point3DMax.Y));
                polClip.Add(new IntPoint(point3DMin.X, point3DMin.Y));
                polClip.Add(new IntPoint(point3DMax.X, point3DMin.Y));
                polClip.Add(new IntPoint(point3DMax.X, point3DMax.Y));
                polResult = GetIntersection(polSubject, new List<List<IntPoint>> {polClip});
            }

            return polResult.Count > 0;
        }

        /// <summary>
        /// Samples the entity into points by its exact class and tests them against box B, from
        /// minB to maxB, with IntersectwithPts: inclusive and any-point when IsInterSection is
        /// true, strict and all-points otherwise. The entity's Bounds.Value is read first, so one
        /// without extents throws, and CreateDrawing's White scans catch and log that.
        /// </summary>
        public static bool IsIntersectWithID(ObjectId objID, Point3d minB, Point3d maxB, bool IsInterSection = false)
        {
            // An object that is not an Entity gives null here, and the Bounds read on the next
            // line then throws.
            var objentity = objID.GetObject(OpenMode.ForRead) as Entity;
            var extentsA = objentity.Bounds.Value;
            var pntAMin = extentsA.MinPoint;
            var pntAMax = extentsA.MaxPoint;
            var widthA = Math.Abs(pntAMax.X - pntAMin.X);
            var heightA = Math.Abs(pntAMax.Y - pntAMin.Y);
            // Centre of entity A's bounding box, used only by the fallback branch.
            var pntcenter = new Point3d(pntAMin.X + widthA*0.5, pntAMax.Y - heightA*0.5, 0);

            var pointsA = new List<Point3d>();
            var pointsB = new List<Point3d>(); //标记点位集合
            if (objID.ObjectClass == RXObject.GetClass(typeof(Line)))
            {
                var objLine = (Line) objentity;

                // GetLinePoints with 10 steps gives 12 points, from the end back to the start,
                // both ends included.
                pointsA.AddRange(
                    GetLinePoints(objLine.StartPoint, objLine.EndPoint, 10));
                return IntersectwithPts(pointsA, minB, maxB, IsInterSection);
            }
            if (objID.ObjectClass == RXObject.GetClass(typeof(Polyline)))
            {
                var polyline = (Polyline) objentity;

                // Each vertex after the first is followed by the midpoint of the segment from the
                // previous vertex, so n vertices give 2n - 1 points; three vertices give five.
                var ptCur = new Point3d();
                for (var i = 0; i < polyline.NumberOfVertices; ++i)
                {
                    var pt = polyline.GetPoint3dAt(i);
                    pointsA.Add(pt);
                    if (i != 0)
                    {
                        // Adds the midpoint of each segment.
                        var midPoint = new Point3d((ptCur.X + pt.X)*0.5, (ptCur.Y + pt.Y)*0.5, 0);
                        pointsA.Add(midPoint);
                    }
                    ptCur = pt;
                }
                return IntersectwithPts(pointsA, minB, maxB, IsInterSection);
            }

            if (objID.ObjectClass == RXObject.GetClass(typeof(Circle)))
            {
                var circle = (Circle) objentity;
                // The centre plus rim points every π/6, starting at π/6 rather than at angle 0.
                var circlePts = GetCircularPoints(circle.Radius, new Point2d(circle.Center.X, circle.Center.Y),
                    Math.PI/6);
                pointsA.Add(circle.Center);
                pointsA.AddRange(circlePts);
                return IntersectwithPts(pointsA, minB, maxB, IsInterSection);
            }
            if (objID.ObjectClass == RXObject.GetClass(typeof(Arc)))
            {
                var arc = (Arc) objentity;

                // Six points spread along the arc by length, from its start, through
                // GetParampoints.
                pointsA.AddRange(GetParampoints(arc, 6));
                return IntersectwithPts(pointsA, minB, maxB, IsInterSection);
            }
            else
            {
                // Any other class is reduced to its bounding-box corners and centre.
                pointsA.Add(new Point3d(pntAMin.X, pntAMax.Y, 0));
                pointsA.Add(new Point3d(pntAMin.X, pntAMin.Y, 0));
                pointsA.Add(new Point3d(pntAMax.X, pntAMin.Y, 0));
                pointsA.Add(new Point3d(pntAMax.X, pntAMax.Y, 0));
                pointsA.Add(pntcenter);
                // Except for block references, the test also runs the other way, box B's corners
                // and centre against entity A's box, and either direction is enough. In strict
                // mode this means an entity whose box strictly encloses the whole of box B also
                // passes.
                if (objID.ObjectClass != RXObject.GetClass(typeof(BlockReference)))
                {
                    pointsB.Add(new Point3d(minB.X, maxB.Y, 0));
                    pointsB.Add(new Point3d(minB.X, minB.Y, 0));
                    pointsB.Add(new Point3d(maxB.X, minB.Y, 0));
                    pointsB.Add(new Point3d(maxB.X, maxB.Y, 0));
                    var disX = Math.Abs(maxB.X - minB.X);
                    var disY = Math.Abs(maxB.Y - minB.Y);
                    var pntB = new Point3d(minB.X + disX*0.5, maxB.Y - disY*0.5, 0);
                    pointsB.Add(pntB);
                    return IntersectwithPts(pointsA, minB, maxB, IsInterSection) ||
                           IntersectwithPts(pointsB, pntAMin, pntAMax, IsInterSection);
                }
                else
                {
                    return IntersectwithPts(pointsA, minB, maxB, IsInterSection);
                }
            }
        }


        /// <summary>
        /// Returns points evenly spaced by length along the arc, starting at its start point; for a
        /// whole angleInterval it returns exactly that many, and a fractional value is rounded up
        /// by the loop.
        /// </summary>
        public static List<Point3d> GetParampoints(Arc arc, double angleInterval)
        {
            var points = new List<Point3d>();
            var startDistance = arc.GetDistanceAtParameter(arc.StartParam);
            var endDistance = arc.GetDistanceAtParameter(arc.EndParam);
            // GetDistanceAtParameter measures along the curve from its start, so startDistance is
            // 0 and the step is the arc length divided by angleInterval. For length 12 and 6,
            // points are taken at distances 0, 2, 4, 6, 8 and 10, so the arc's end point is not
            // sampled.
            var stepDistance = startDistance + (endDistance - startDistance)/angleInterval;
            var distance = 0d;
            for (var i = 0; i < angleInterval; ++i)
            {
                points.Add(arc.GetPointAtDist(distance));
                distance += stepDistance;
            }
            return points;
        }

        /// <summary>
        /// Euclidean distance in the XY plane: (0,0) to (3,4) gives 5.
        /// </summary>
        private static double Distance2D(double datumX, double datumY, double suppX, double suppY)
        {
            var DistX = suppX - datumX;
            var DistY = suppY - datumY;
            return Math.Abs(Math.Sqrt(Math.Pow(DistX, 2) + Math.Pow(DistY, 2)));
        }

        /// <summary>
        /// Two modes on box B: with IsInterSection true, the result is true when any point lies
        /// inside or on the edge; otherwise it is true only when every point lies strictly inside.
        /// An empty list fails the first mode and passes the second, because 0 matching points
        /// equals the count of 0.
        /// </summary>
        private static bool IntersectwithPts(List<Point3d> pts, Point3d minB, Point3d maxB, bool IsInterSection = false)
        {
            List<Point3d> rfp = null;
            if (IsInterSection)
            {
                rfp =
                    pts.Where(w => (w.X >= minB.X && w.X <= maxB.X) && (w.Y >= minB.Y && w.Y <= maxB.Y)).ToList();
                return rfp.Count > 0;
            }
            rfp =
                pts.Where(w => (w.X > minB.X && w.X < maxB.X) && (w.Y > minB.Y && w.Y < maxB.Y))
                    .ToList();
            return pts.Count == rfp.Count;
        }

        /// <summary>
        /// Inclusive box test; minB must hold the smaller X and Y, or no point can pass.
        /// </summary>
        private static bool IntersectwithPt(Point3d point, Point3d minB, Point3d maxB)
        {
            return (point.X >= minB.X && point.X <= maxB.X) && (point.Y >= minB.Y && point.Y <= maxB.Y);
        }

        /// <summary>
        /// Angles run from angleInterval up to but not including 2π, so the first point lies one
        /// step past angle 0: radius 2 around (1,1) with step π/2 starts at (1,3). Every point gets
        /// Z 0.
        /// </summary>
        private static List<Point3d> GetCircularPoints(double radius, Point2d center, double angleInterval)
        {
            var points = new List<Point3d>();
            for (var t = angleInterval; t < Math.PI*2; t += angleInterval)
            {
                var x = center.X + radius*Math.Cos(t);
                var y = center.Y + radius*Math.Sin(t);
                points.Add(new Point3d(x, y, 0));
            }
            return points;
        }
    }
}
