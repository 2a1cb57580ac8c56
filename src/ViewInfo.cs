namespace MarkUsODAConvertor
{
    using Teigha.Geometry;

    /// <summary>
    /// Where the viewer's model lies and the drawing area that it is mapped onto.
    /// </summary>
    public class ViewInfo
    {
        public Point3d ModelMin { get; set; }

        public Point3d ModelMax { get; set; }

        public Point3d AreaMin { get; set; }

        public Point3d AreaMax { get; set; }

        /// <summary>
        /// The area's width over the model's width. It scales both axes.
        /// </summary>
        public double ScaleX => (AreaMax.X - AreaMin.X) / (ModelMax.X - ModelMin.X);

        /// <summary>
        /// Half the area's width, so that AreaMin.X plus it is the area's centre.
        /// </summary>
        public double ViewWidth => (AreaMax.X - AreaMin.X) * 0.5;

        /// <summary>
        /// Half the area's height, so that AreaMin.Y plus it is the area's centre.
        /// </summary>
        public double ViewHeight => (AreaMax.Y - AreaMin.Y) * 0.5;
    }
}
