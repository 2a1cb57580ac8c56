namespace MarkUsODAConvertor
{
    using System.Collections.Generic;
    using Teigha.Geometry;

    /// <summary>
    /// One markup of a Mark-Us file, as ODACLASSIC.ParseLine reads it from its line.
    /// </summary>
    public class EntityMarkUsDrawing
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public string FontName { get; set; }

        /// <summary>
        /// "HIDDEN" for a dashed markup; a markup with no dashes keeps "ByLayer" and draws solid.
        /// </summary>
        public string LineType { get; set; } = "ByLayer";

        public double Angle { get; set; }

        public double Opac { get; set; }

        public double BoxH { get; set; }

        public double BoxW { get; set; }

        public double LineWidth { get; set; }

        public double FontSize { get; set; }

        public int LineStyle { get; set; }

        public Point2d StartPoint { get; set; }

        public Point2d EndPoint { get; set; }

        /// <summary>
        /// The markup's points in viewer coordinates, or null when its line lists none.
        /// </summary>
        public List<Point2d> PointSet { get; set; }

        public System.Drawing.Color Color { get; set; }
    }
}
