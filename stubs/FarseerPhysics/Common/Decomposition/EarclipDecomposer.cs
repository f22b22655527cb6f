// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common.Decomposition
{
    /// <summary>
    /// Splits a simple polygon (either winding) into convex pieces: ear clipping into triangles, then
    /// merging neighbouring pieces while the result stays convex.
    /// </summary>
    internal static class EarclipDecomposer
    {
        public static List<Vertices> ConvexPartition(Vertices vertices)
        {
            // Repeated points are merged under a fixed squared distance of 1e-6, whereas Farseer's
            // ConvexPartition takes the tolerance as an argument.
            List<Vector2> points = Clean(vertices);
            List<Vertices> result = new List<Vertices>();
            if (points.Count < 3)
            {
                if (points.Count > 0)
                {
                    result.Add(new Vertices(points));
                }
                return result;
            }

            List<List<int>> pieces = Triangulate(points);
            Merge(points, pieces);

            foreach (List<int> piece in pieces)
            {
                Vertices v = new Vertices();
                foreach (int index in piece)
                {
                    v.Add(points[index]);
                }
                result.Add(v);
            }
            return result;
        }

        /// <summary>Drops repeated points and returns the outline counter-clockwise (positive area).</summary>
        private static List<Vector2> Clean(Vertices vertices)
        {
            List<Vector2> points = new List<Vector2>();
            foreach (Vector2 p in vertices)
            {
                if (points.Count == 0 || Vector2.DistanceSquared(points[points.Count - 1], p) > 1e-6f)
                {
                    points.Add(p);
                }
            }
            while (points.Count > 1 && Vector2.DistanceSquared(points[0], points[points.Count - 1]) <= 1e-6f)
            {
                points.RemoveAt(points.Count - 1);
            }
            if (new Vertices(points).GetSignedDoubleArea() < 0)
            {
                points.Reverse();
            }
            return points;
        }

        private static float Turn(Vector2 a, Vector2 b, Vector2 c)
        {
            return MathUtils.Cross(b - a, c - b);
        }

        private static List<List<int>> Triangulate(List<Vector2> points)
        {
            List<List<int>> triangles = new List<List<int>>();
            List<int> remaining = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                remaining.Add(i);
            }

            int guard = remaining.Count * remaining.Count;
            int i0 = 0;
            while (remaining.Count > 3 && guard-- > 0)
            {
                int n = remaining.Count;
                int prev = remaining[(i0 + n - 1) % n];
                int cur = remaining[i0 % n];
                int next = remaining[(i0 + 1) % n];
                float turn = Turn(points[prev], points[cur], points[next]);
                if (Math.Abs(turn) < 1e-6f)
                {
                    // A straight or folded-back point adds nothing: drop it without a triangle.
                    remaining.RemoveAt(i0 % n);
                    continue;
                }
                if (turn > 0 && IsEar(points, remaining, prev, cur, next))
                {
                    triangles.Add(new List<int> { prev, cur, next });
                    remaining.RemoveAt(i0 % n);
                    continue;
                }
                i0 = (i0 + 1) % n;
            }

            if (remaining.Count == 3 && Turn(points[remaining[0]], points[remaining[1]], points[remaining[2]]) > 1e-6f)
            {
                triangles.Add(new List<int>(remaining));
            }
            return triangles;
        }

        private static bool IsEar(List<Vector2> points, List<int> remaining, int prev, int cur, int next)
        {
            Vector2 a = points[prev];
            Vector2 b = points[cur];
            Vector2 c = points[next];
            foreach (int index in remaining)
            {
                if (index == prev || index == cur || index == next)
                {
                    continue;
                }
                Vector2 p = points[index];
                if (p == a || p == b || p == c)
                {
                    continue;
                }
                if (Turn(a, b, p) >= 0 && Turn(b, c, p) >= 0 && Turn(c, a, p) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Joins pieces that share an edge as long as the joined piece is convex.</summary>
        private static void Merge(List<Vector2> points, List<List<int>> pieces)
        {
            bool merged = true;
            while (merged)
            {
                merged = false;
                for (int a = 0; a < pieces.Count && !merged; a++)
                {
                    for (int b = a + 1; b < pieces.Count && !merged; b++)
                    {
                        List<int> joined = Join(pieces[a], pieces[b]);
                        // Merged pieces have no cap on their vertex count here, while Farseer's
                        // polygon shapes hold at most Settings.MaxPolygonVertices vertices.
                        if (joined != null && IsConvex(points, joined))
                        {
                            pieces[a] = joined;
                            pieces.RemoveAt(b);
                            merged = true;
                        }
                    }
                }
            }
        }

        /// <summary>The outline of two counter-clockwise pieces sharing an edge, or null if they share none.</summary>
        private static List<int> Join(List<int> p, List<int> q)
        {
            for (int i = 0; i < p.Count; i++)
            {
                int u = p[i];
                int v = p[(i + 1) % p.Count];
                for (int j = 0; j < q.Count; j++)
                {
                    if (q[j] == v && q[(j + 1) % q.Count] == u)
                    {
                        // Walk p from v round to u, then q from u (exclusive) round to v (exclusive).
                        List<int> joined = new List<int>();
                        for (int k = 0; k < p.Count; k++)
                        {
                            joined.Add(p[(i + 1 + k) % p.Count]);
                        }
                        for (int k = 2; k < q.Count; k++)
                        {
                            joined.Add(q[(j + k) % q.Count]);
                        }
                        return joined;
                    }
                }
            }
            return null;
        }

        private static bool IsConvex(List<Vector2> points, List<int> piece)
        {
            int n = piece.Count;
            for (int i = 0; i < n; i++)
            {
                if (Turn(points[piece[i]], points[piece[(i + 1) % n]], points[piece[(i + 2) % n]]) < -1e-4f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
