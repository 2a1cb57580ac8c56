namespace MarkUsToDWG.Example
{
    using System;
    using System.IO;
    using System.Linq;
    using Teigha.Geometry;

    /// <summary>
    /// Adds the markups of a Mark-Us file to a DWG, as a caller of the library does.
    /// Arguments: a directory, a markup file name, a DWG file name, then the points "x,y" of the
    /// model min, model max, area min and area max.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var markUs = ODACLASSIC.ReadMarkUs(Path.Combine(args[0], args[1]), new MarkUsODAConvertor.ViewInfo());
            foreach (var objElement in markUs)
            {
                Console.WriteLine("{0}: {1} points", objElement.Name, objElement.PointSet?.Count ?? 0);
            }

            var coordinates = args.Skip(3).Select(arg => arg.Split(','))
                .Select(xy => new Point3d(double.Parse(xy[0]), double.Parse(xy[1]), 0)).ToList();
            Console.WriteLine(ODACLASSIC.CreateDrawing(args[0], args[1], args[2], coordinates));
        }
    }
}
