namespace MarkUsToDWG
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Crossings of segments with the clip rectangle of a ClipWhiteControl markup.
    /// </summary>
    public class Intersect
    {
        /// <summary>
        /// Crosses the segment (x1,y1)-(x2,y2) with the rectangle whose top-left corner is
        /// (rectX, rectY): it spans rectX to rectX + rectWidth and rectY - rectHeight to rectY,
        /// boundary included. Returns null when the segment does not reach into the rectangle,
        /// touching it at one point included; an empty list when both ends lie inside it; else
        /// the points where the segment enters and leaves it, from its start on.
        /// </summary>
        public static List<PointF> FindLineRectangleIntersection(float x1, float y1, float x2, float y2,
            float rectX, float rectY, float rectWidth, float rectHeight)
        {
            var minX = (double) rectX;
            var maxX = minX + rectWidth;
            var minY = (double) rectY - rectHeight;
            var maxY = (double) rectY;
            var startInside = x1 >= minX && x1 <= maxX && y1 >= minY && y1 <= maxY;
            var endInside = x2 >= minX && x2 <= maxX && y2 >= minY && y2 <= maxY;
            if (startInside && endInside)
                return new List<PointF>();

            // Liang-Barsky: narrows the part [tEnter, tLeave] of the segment that lies within
            // each of the four edges' half-planes.
            var dx = (double) x2 - x1;
            var dy = (double) y2 - y1;
            var steps = new[] { -dx, dx, -dy, dy };
            var room = new[] { x1 - minX, maxX - x1, y1 - minY, maxY - y1 };
            var tEnter = 0.0;
            var tLeave = 1.0;
            for (var k = 0; k < 4; k++)
            {
                if (steps[k] == 0)
                {
                    if (room[k] < 0)
                        return null;
                }
                else if (steps[k] < 0)
                    tEnter = Math.Max(tEnter, room[k] / steps[k]);
                else
                    tLeave = Math.Min(tLeave, room[k] / steps[k]);
            }

            if (tEnter >= tLeave)
                return null;
            var points = new List<PointF>();
            if (!startInside)
                points.Add(new PointF((float) (x1 + dx * tEnter), (float) (y1 + dy * tEnter)));
            if (!endInside)
                points.Add(new PointF((float) (x1 + dx * tLeave), (float) (y1 + dy * tLeave)));
            return points;
        }
    }
}
