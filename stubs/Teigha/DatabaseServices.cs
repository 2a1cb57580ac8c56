// A stand-in for the ODA Teigha .NET SDK (Teigha.DatabaseServices), holding only the members
// that MarkUsToDWG calls. The drawing lives in memory: no DWG content is read or written, and
// the geometry that the entities answer is computed for real.
namespace Teigha.DatabaseServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Teigha.Colors;
    using Teigha.Geometry;
    using Teigha.GraphicsInterface;
    using Teigha.Runtime;
    using Exception = Teigha.Runtime.Exception;

    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum FileOpenMode
    {
        OpenForReadAndAllShare
    }

    public enum DwgVersion
    {
        AC1014
    }

    public enum LineWeight
    {
        ByLayer = -1
    }

    public enum AttachmentPoint
    {
        TopLeft = 1
    }

    public enum Poly3dType
    {
        SimplePoly
    }

    /// <summary>
    /// Names one object of a database.
    /// </summary>
    public struct ObjectId
    {
        private readonly DBObject dbObject;

        internal ObjectId(DBObject dbObject)
        {
            this.dbObject = dbObject;
        }

        public RXClass ObjectClass => RXObject.GetClass(dbObject.GetType());

        public DBObject GetObject(OpenMode mode)
        {
            return dbObject;
        }

        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            return dbObject;
        }
    }

    /// <summary>
    /// A list of ids. It is enumerated over a copy, so a loop may add and remove ids.
    /// </summary>
    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();

        public void Add(ObjectId id)
        {
            ids.Add(id);
        }

        public void Remove(ObjectId id)
        {
            ids.Remove(id);
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return ids.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DBObject : Drawable, IDisposable
    {
        public ObjectId ObjectId { get; private set; }

        public bool IsErased { get; private set; }

        public void Erase()
        {
            IsErased = true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Gives the object the id under which its database holds it.
        /// </summary>
        internal ObjectId MakeResident()
        {
            ObjectId = new ObjectId(this);
            return ObjectId;
        }
    }

    public class Entity : DBObject
    {
        public Color Color { get; set; }

        public string Layer { get; set; }

        public string Linetype { get; set; }

        public LineWeight LineWeight { get; set; }

        /// <summary>
        /// The box that holds the entity, or null where it has no extents.
        /// </summary>
        public virtual Extents3d? Bounds => null;

        protected static Extents3d? BoundsOf(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0)
                return null;
            return new Extents3d(
                new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }
    }

    public class Line : Entity
    {
        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        public double Thickness { get; set; }

        public override Extents3d? Bounds => BoundsOf(new[] { StartPoint, EndPoint });
    }

    public class Circle : Entity
    {
        public Point3d Center { get; set; }

        public double Radius { get; set; }

        public double Thickness { get; set; }

        public override Extents3d? Bounds => new Extents3d(
            new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z),
            new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z));
    }

    /// <summary>
    /// A circular arc running counter-clockwise from StartAngle, in radians. Its parameter is the
    /// angle, and distances are measured along the arc from its start.
    /// </summary>
    public class Arc : Entity
    {
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            TotalAngle = ((endAngle - startAngle) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
        }

        public Point3d Center { get; }

        public double Radius { get; }

        public double StartAngle { get; }

        public double TotalAngle { get; }

        public double StartParam => StartAngle;

        public double EndParam => StartAngle + TotalAngle;

        /// <summary>
        /// The ends and every quadrant point that the sweep passes.
        /// </summary>
        public override Extents3d? Bounds
        {
            get
            {
                var points = new List<Point3d> { PointAt(StartParam), PointAt(EndParam) };
                var quarter = Math.PI / 2;
                for (var angle = Math.Ceiling(StartParam / quarter) * quarter; angle < EndParam; angle += quarter)
                {
                    points.Add(PointAt(angle));
                }
                return BoundsOf(points);
            }
        }

        public double GetDistanceAtParameter(double param)
        {
            return (param - StartParam) * Radius;
        }

        public Point3d GetPointAtDist(double distance)
        {
            return PointAt(StartParam + distance / Radius);
        }

        private Point3d PointAt(double angle)
        {
            return new Point3d(Center.X + Radius * Math.Cos(angle), Center.Y + Radius * Math.Sin(angle), Center.Z);
        }
    }

    /// <summary>
    /// A lightweight polyline at elevation 0. Bulges and widths are taken but not kept.
    /// </summary>
    public class Polyline : Entity
    {
        private readonly List<Point2d> vertices = new List<Point2d>();

        public bool Closed { get; set; }

        public double Thickness { get; set; }

        public int NumberOfVertices => vertices.Count;

        public override Extents3d? Bounds => BoundsOf(vertices.Select(v => new Point3d(v.X, v.Y, 0)));

        public void AddVertexAt(int index, Point2d point, double bulge, double startWidth, double endWidth)
        {
            vertices.Insert(index, point);
        }

        public Point2d GetPoint2dAt(int index)
        {
            return vertices[index];
        }

        public Point3d GetPoint3dAt(int index)
        {
            return new Point3d(vertices[index].X, vertices[index].Y, 0);
        }
    }

    public class Polyline3d : Entity
    {
        private readonly List<Point3d> vertices;

        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            this.vertices = vertices.ToList();
            Closed = closed;
        }

        public bool Closed { get; set; }

        public override Extents3d? Bounds => BoundsOf(vertices);
    }

    public class Leader : Entity
    {
        private readonly List<Point3d> vertices = new List<Point3d>();

        public bool HasArrowHead { get; set; }

        public double Dimasz { get; set; }

        public void AppendVertex(Point3d vertex)
        {
            vertices.Add(vertex);
        }
    }

    public class MText : Entity
    {
        public double Rotation { get; set; }

        public Point3d Location { get; set; }

        public double TextHeight { get; set; }

        public double Width { get; set; }

        public string Contents { get; set; }

        public AttachmentPoint Attachment { get; set; }

        public ObjectId TextStyleId { get; set; }
    }

    public class BlockReference : Entity
    {
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A table of named records.
    /// </summary>
    public class SymbolTable : DBObject
    {
        private readonly List<SymbolTableRecord> records = new List<SymbolTableRecord>();

        public ObjectId this[string name] => records.First(r => r.Name == name).ObjectId;

        public bool Has(string name)
        {
            return records.Any(r => r.Name == name);
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            records.Add(record);
            return record.MakeResident();
        }
    }

    public class BlockTable : SymbolTable
    {
    }

    public class LayerTable : SymbolTable
    {
    }

    public class TextStyleTable : SymbolTable
    {
    }

    /// <summary>
    /// A block, such as the model space. It enumerates the ids of its entities that are not erased.
    /// </summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        private readonly List<Entity> entities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            entities.Add(entity);
            return entity.MakeResident();
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return entities.Where(e => !e.IsErased).Select(e => e.ObjectId).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; }
    }

    /// <summary>
    /// A drawing in memory: a block table with a model space, a layer table and a text style
    /// table.
    /// </summary>
    public class Database : IDisposable
    {
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            var blockTable = new BlockTable();
            BlockTableId = blockTable.MakeResident();
            CurrentSpaceId = blockTable.Add(new BlockTableRecord { Name = "*Model_Space" });
            LayerTableId = new LayerTable().MakeResident();
            TextStyleTableId = new TextStyleTable().MakeResident();
        }

        public ObjectId BlockTableId { get; }

        public ObjectId CurrentSpaceId { get; }

        public ObjectId LayerTableId { get; }

        public ObjectId TextStyleTableId { get; }

        /// <summary>
        /// Checks that the file is there. The stand-in reads no DWG content.
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password, bool partialLoad)
        {
            if (!File.Exists(fileName))
                throw new Exception("The DWG file " + fileName + " does not exist.");
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            throw new Exception("This stand-in for the ODA SDK writes no DWG.");
        }

        public void Dispose()
        {
        }
    }

    public class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }
}
