/*
 * Segment is a 2D line segment that caches its unit direction, unit normal and length at
 * construction and uses them for geometric queries. intersection finds where another segment
 * crosses it, distances gives the nearest and farthest distance and the angular span seen from a
 * point, and contains tests whether another segment lies along it.
 */
using System;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    public struct Segment
    {
        Vector2 _endA;
        Vector2 _endB;
        public Vector2 normal;
        public Vector2 dir;

        public Vector2 endA { get { return _endA; } }
        public Vector2 endB { get { return _endB; } }

        public float lenght;
        public Segment(Vector2 endA, Vector2 endB)
        {
            _endA = endA;
            _endB = endB;
            // For endA (0,0) and endB (3,4): dir is (0.6,0.8), normal is (-0.8,0.6), lenght is 5.
            dir = Vector2.Normalize(_endB - _endA);
            normal = new Vector2(-dir.Y, dir.X);
            lenght = (_endA - _endB).Length();
        }

        public Vector2 intersection(Vector2 obstacle_start, Vector2 obstacle_end)
        {
            Vector2 intersection = new Vector2(float.NaN, float.NaN);
            Vector2 source_start = obstacle_start - endA;
            Vector2 source_end = obstacle_end - endA;
            // Opposite signs mean the obstacle's ends lie strictly on different sides of this
            // line; touching or parallel obstacles return the NaN vector.
            if (Vector2.Dot(source_start, normal) * Vector2.Dot(source_end, normal) < 0f)
            {
                // The ratio is the fraction along the obstacle where it crosses the line. For
                // (0,0)-(4,0) and obstacle (1,-1)-(3,1): fraction 0.5, distance 1+2*0.5 = 2,
                // giving (2,0).
                float distance = Vector2.Dot(source_start, dir) + Vector2.Dot(source_end - source_start, dir) *
                    Math.Abs(Vector2.Dot(source_start, normal) / Vector2.Dot(source_end - source_start, normal));
                if (distance >= 0f)
                {
                    if (distance <= (endB - endA).Length())
                    {
                        intersection = endA + dir * distance;
                    }
                }
            }
            return intersection;
        }

        internal void distances(Vector2 source, out float mindist, out float maxdist, out double minangle, out double maxangle)
        {
            Vector2 dA = source - _endA;
            Vector2 dB = source - _endB;

            float dirdot = Vector2.Dot(dA, dir);

            // dirdot locates the source's projection: before endA, past endB, or between them.
            if (dirdot < 0) {
                mindist = dA.Length();
                maxdist = dB.Length();
            } else if (dirdot > lenght) {
                mindist = dB.Length();
                maxdist = dA.Length();
            } else {            // perpendicular point at line
                mindist = Math.Abs(Vector2.Dot(dA,normal));
                maxdist = dirdot > lenght / 2 ? dA.Length() : dB.Length();
            }

            minangle = Math.Atan2(-dA.Y, -dA.X);
            maxangle = Math.Atan2(-dB.Y, -dB.X);

            // Over pi apart, the span wraps across the ±pi seam, so minangle keeps the larger
            // value.
            if (Math.Abs(maxangle - minangle) > Math.PI) {
                if (maxangle>minangle) {
                    double tmp = minangle;
                    minangle = maxangle;
                    maxangle = tmp;
                }
            } else {
                if (maxangle<minangle) {
                    double tmp = minangle;
                    minangle = maxangle;
                    maxangle = tmp;
                }
            }
        }

        internal bool contains(Segment segment)
        {
            // Uses exact float equality with no tolerance.
            if (dir == segment.dir || dir == -segment.dir)
            {
                if (Vector2.Dot(segment.endA - endA, normal) == 0f)
                {
                    float dA = Vector2.Dot(segment.endA - endA, dir);
                    float dB = Vector2.Dot(segment.endB - endA, dir);
                    if (dA >= 0 && dA <= lenght && dB >= 0 && dB <= lenght)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
