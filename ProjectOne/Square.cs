// Square: the square area that a light source lights (LightMapGenerator), and the test of an obstacle
// segment against it.
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    /// <summary>
    /// Axis-aligned square from a centre and a side length. Edges run clockwise on screen (Y grows
    /// downward): top, right, bottom, left.
    /// </summary>
    internal class Square
    {
        private readonly Vector2 center;
        private readonly float half;
        private readonly Segment[] edges;

        public Square(Vector2 center, float size)
        {
            this.center = center;
            half = size / 2;
            Vector2 topLeft = center + new Vector2(-half, -half);
            Vector2 topRight = center + new Vector2(half, -half);
            Vector2 bottomRight = center + new Vector2(half, half);
            Vector2 bottomLeft = center + new Vector2(-half, half);
            edges = new Segment[]
            {
                new Segment(topLeft, topRight),
                new Segment(topRight, bottomRight),
                new Segment(bottomRight, bottomLeft),
                new Segment(bottomLeft, topLeft)
            };
        }

        /// <summary>
        /// True if the segment lies inside the square or crosses its border. intersections holds the points
        /// where it crosses an edge (intersections_length of them), edgeList the edge crossed at each point.
        /// </summary>
        public bool ContainsOrIntersects(Segment segment, out Vector2[] intersections, out short intersections_length, out Segment[] edgeList)
        {
            // Each edge gives at most one hit, so four slots always suffice. Only the first
            // intersections_length entries are filled; the rest keep default values.
            intersections = new Vector2[edges.Length];
            edgeList = new Segment[edges.Length];
            intersections_length = 0;
            foreach (Segment edge in edges)
            {
                Vector2 point = edge.intersection(segment.endA, segment.endB);
                // A NaN X from Segment.intersection is taken to mean the edge and the segment do
                // not cross.
                if (!float.IsNaN(point.X))
                {
                    intersections[intersections_length] = point;
                    edgeList[intersections_length] = edge;
                    intersections_length++;
                }
            }
            // With no edge crossed, the whole segment is on one side of the border, so testing
            // endA alone decides.
            return intersections_length > 0 || Contains(segment.endA);
        }

        private bool Contains(Vector2 point)
        {
            // Bounds are inclusive, so a point on the border counts as inside.
            return point.X >= center.X - half && point.X <= center.X + half
                && point.Y >= center.Y - half && point.Y <= center.Y + half;
        }
    }
}
