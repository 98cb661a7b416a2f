/*
 * Renders a lightmap texture for each light. For each LightSource it draws a square render target
 * centred on the light and fills it with a falloff gradient through the CenterLight effect. It
 * then paints an opaque black polygon behind every obstacle segment that reaches that square.
 * FillShadowVol sets up the camera and target through PreparePolygonDraw, draws the gradient with
 * DrawBox, clips each obstacle to the square, and casts rays from the light through the obstacle's
 * ends to the square's edges. It hands those points to PrepareShadowVerts, which orders them
 * through makeConvexHull and makeTriangleStrip2D for DrawShadow. The camera matrices, the
 * BasicEffect, shadowTex and obstacles are static and shared by every call, so obstacles must be
 * filled before FillShadowVol runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    class LightMapGenerator
    {
        /// <summary>
        /// View and projection for the light currently being drawn, rebuilt by PreparePolygonDraw
        /// for each light and multiplied into the effect's World matrix.
        /// </summary>
        static Matrix viewMatrix;
        static Matrix projectionMatrix;
        /// <summary>
        /// Position-only layout of one Vector3 (12 bytes per vertex), rebuilt by DrawShadow and
        /// DrawSegment before each vertex buffer is made.
        /// </summary>
        static VertexDeclaration vertexDeclaration;

        static Vector3[] vertices = new Vector3[4];
        /// <summary>
        /// Scratch quad filled by DrawSegment on each call, shared across calls.
        /// </summary>
        static Vector3[] obs_vertices = new Vector3[4];
        static Vector3 cameraPos;

        /// <summary>
        /// World-space wall segments tested against every light; each one that touches a light's
        /// square casts a shadow in that light's map.
        /// </summary>
        public static List<Segment> obstacles = new List<Segment>();

        /// <summary>
        /// 1×1 texture that DrawBox stretches over the whole target; only the list overload of
        /// FillShadowVol creates it and fills it with the premultiplied shadow colour, and the
        /// single-light overloads reuse whatever it holds.
        /// </summary>
        public static Texture2D shadowTex;
        public static Texture2D baseLight;

        /// <summary>
        /// BasicEffect used for shadow polygons; PreparePolygonDraw creates it when it is null or
        /// disposed.
        /// </summary>
        public static BasicEffect effect;

        /// <summary>
        /// Passes no target, so the overload below always makes a new render target.
        /// </summary>
        internal static Texture2D FillShadowVol(LightSource source, float base_intensity, Color shadowColor)
        {
            return FillShadowVol(source, base_intensity, shadowColor, null);
        }
        /// <summary>
        /// Draws one light's map into rt, which is reused unless it is null or disposed. A supplied
        /// rt keeps its own size. A new target is 2 × radius × base_intensity square, so radius 100
        /// with intensity 1.5 gives 300×300. A non-positive radius skips all drawing and returns a
        /// 1×1 texture of shadowColor. Afterwards the device targets the back buffer again.
        /// </summary>
        public static Texture2D FillShadowVol(LightSource source, float base_intensity, Color shadowColor, RenderTarget2D rt)
        {
            if (source.radius > 0)
            {
                if (rt == null || rt.IsDisposed)
                    rt = RPG.TextureFactory.MakeRenderTarget(Globals.Device, (int)(source.radius * base_intensity * 2), (int)(source.radius * base_intensity * 2), "LightMapGenerator");

                // World-space square centred on the light with the target's size; the orthographic
                // view is the same width, so one target pixel covers one world unit.
                Rectangle rect = new Rectangle(-rt.Width / 2 + (int)source.pos.X, -rt.Height / 2 + (int)source.pos.Y, rt.Width, rt.Height);
                Square source_square = new Square(new Vector2(source.pos.X, source.pos.Y), rt.Width);
                List<Segment> edges = rect.Edges();

                const int sizeInBytes = 12;

                PreparePolygonDraw(rt, effect, source, rt.Width);

                // Light reach over target height: in the 300×300 example it is 150/300 = 0.5.
                // Because the size is twice the same product, it stays near 0.5 apart from integer
                // truncation of the size.
                float R_sqrd = base_intensity * source.radius / rt.Height;
                //draw base of shadow first cover up to edge
                DrawBox(effect, edges, sizeInBytes, shadowTex, R_sqrd, rt.Width, source, shadowColor);

                for (int i = 0; i < obstacles.Count; i++)
                {
                    Vector2[] intersections;
                    short intersections_length;
                    Segment[] edgeList;
                    // Reports where the obstacle crosses the square's edges and which edge each
                    // crossing lies on.
                    if (source_square.ContainsOrIntersects(obstacles[i], out intersections, out intersections_length, out edgeList))
                    {
                        Segment obstacle = new Segment(obstacles[i].endA, obstacles[i].endB);
                        // Clips the obstacle to the square. At each crossing, if endA lies on the
                        // opposite side of that edge's line from the light, endA moves to the
                        // crossing; otherwise endB does.
                        for (short j = 0; j < intersections_length; j++)
                        {
                            if (Vector2.Dot(obstacle.endA - intersections[j], edgeList[j].normal) *
                                    Vector2.Dot(source.pos - intersections[j], edgeList[j].normal) < 0)
                                obstacle = new Segment(intersections[j], obstacle.endB);
                            else
                                obstacle = new Segment(obstacle.endA, intersections[j]);
                        }
                        Vector2 segA = obstacle.endA - source.pos;
                        Vector2 segB = obstacle.endB - source.pos;

                        Segment behindA = new Segment(source.pos, source.pos + Vector2.Normalize(segA) * 10000);
                        Segment behindB = new Segment(source.pos, source.pos + Vector2.Normalize(segB) * 10000);

                        // NaN marks that no edge has been found yet. The loop keeps the first edge
                        // each ray from the light through an obstacle end hits, and records that
                        // edge's index, leaving −1 when none is hit.
                        Vector2 a_intersect = new Vector2(float.NaN, float.NaN);
                        Vector2 b_intersect = new Vector2(float.NaN, float.NaN);
                        short[] intersect_indx = new short[] { -1, -1 };

                        for (short j = 0; j < 4; j++)
                        {
                            if (float.IsNaN(a_intersect.X))
                            {
                                a_intersect = edges[j].intersection(source.pos, source.pos + Vector2.Normalize(segA) * 1000);
                                if (!float.IsNaN(a_intersect.X))
                                    intersect_indx[0] = j;
                            }
                            if (float.IsNaN(b_intersect.X))
                            {
                                b_intersect = edges[j].intersection(source.pos, source.pos + Vector2.Normalize(segB) * 1000);
                                if (!float.IsNaN(b_intersect.X))
                                    intersect_indx[1] = j;
                            }
                        }
                        List<Vector3> Verts;
                        // Turns the clipped ends, ray exits and any wrapped corners into a
                        // triangle strip covering the shadow region.
                        PrepareShadowVerts(source, edges, obstacle, ref a_intersect, ref b_intersect, intersect_indx, out Verts);

                        DrawShadow(Verts, effect, ref a_intersect, ref b_intersect, sizeInBytes, shadowColor.preMultiplied());
                    }
                }

                // Restores the back buffer so that later drawing does not land in rt.
                Globals.Graphics.SetRenderTarget(null);
                return rt;
            }
            Texture2D return_tex = RPG.TextureFactory.MakeTexture(Globals.Device, 1, 1, "LmapGen.FillShadowVol");
            return_tex.SetData(new Color[] { shadowColor });
            return return_tex;
        }
        /// <summary>
        /// Returns one texture per light, in the order of sources. Unlike the single-light
        /// overload, it always makes a new render target, and a non-positive radius yields a 1×1
        /// black texture rather than shadowColor.
        /// </summary>
        public static List<Texture2D> FillShadowVol(List<LightSource> sources, float base_intensity, Color shadowColor)
        {
            List<Texture2D> return_vals = new List<Texture2D>();
            if (shadowTex == null)
                shadowTex = RPG.TextureFactory.MakeTexture(Globals.Device, 1, 1, "LmapGen.FillShadowVol");
            // XNA rejects SetData on a texture bound to the device, so shadowTex is unbound from
            // slot 0 first.
            if (Globals.Device.Textures[0] == shadowTex)
                Globals.Device.Textures[0] = null;
            shadowTex.SetData(new Color[] { shadowColor.preMultiplied() });
            foreach (LightSource source in sources)
            {
                if (source.radius > 0)
                {
                    RenderTarget2D rt = RPG.TextureFactory.MakeRenderTarget(Globals.Device, (int)(source.radius * base_intensity * 2), (int)(source.radius * base_intensity * 2), "LightmapGenerator.FillShadowVol");

                    Rectangle rect = new Rectangle(-rt.Width / 2 + (int)source.pos.X, -rt.Height / 2 + (int)source.pos.Y, rt.Width, rt.Height);
                    Square source_square = new Square(new Vector2(source.pos.X, source.pos.Y), rt.Width);
                    List<Segment> edges = rect.Edges();

                    const int sizeInBytes = 12;

                    PreparePolygonDraw(rt, effect, source, rt.Width);

                    float R_sqrd = base_intensity * source.radius / rt.Height;
                    //draw base of shadow first cover up to edge
                    DrawBox(effect, edges, sizeInBytes, shadowTex, R_sqrd, rt.Width, source, shadowColor);

                    // Same clipping, ray casting and shadow drawing as the single-light overload.
                    for (int i = 0; i < obstacles.Count; i++)
                    {
                        Vector2[] intersections;
                        short intersections_length;
                        Segment[] edgeList;
                        if (source_square.ContainsOrIntersects(obstacles[i], out intersections, out intersections_length, out edgeList))
                        {
                            Segment obstacle = new Segment(obstacles[i].endA, obstacles[i].endB);
                            for (short j = 0; j < intersections_length; j++)
                            {
                                if (Vector2.Dot(obstacle.endA - intersections[j], edgeList[j].normal) *
                                     Vector2.Dot(source.pos - intersections[j], edgeList[j].normal) < 0)
                                    obstacle = new Segment(intersections[j], obstacle.endB);
                                else
                                    obstacle = new Segment(obstacle.endA, intersections[j]);
                            }
                            Vector2 segA = obstacle.endA - source.pos;
                            Vector2 segB = obstacle.endB - source.pos;

                            Segment behindA = new Segment(source.pos, source.pos + Vector2.Normalize(segA) * 10000);
                            Segment behindB = new Segment(source.pos, source.pos + Vector2.Normalize(segB) * 10000);

                            Vector2 a_intersect = new Vector2(float.NaN, float.NaN);
                            Vector2 b_intersect = new Vector2(float.NaN, float.NaN);
                            short[] intersect_indx = new short[] { -1, -1 };

                            for (short j = 0; j < 4; j++)
                            {
                                if (float.IsNaN(a_intersect.X))
                                {
                                    a_intersect = edges[j].intersection(source.pos, source.pos + Vector2.Normalize(segA) * 1000);
                                    if (!float.IsNaN(a_intersect.X))
                                        intersect_indx[0] = j;
                                }
                                if (float.IsNaN(b_intersect.X))
                                {
                                    b_intersect = edges[j].intersection(source.pos, source.pos + Vector2.Normalize(segB) * 1000);
                                    if (!float.IsNaN(b_intersect.X))
                                        intersect_indx[1] = j;
                                }
                            }
                            List<Vector3> Verts;
                            PrepareShadowVerts(source, edges, obstacle, ref a_intersect, ref b_intersect, intersect_indx, out Verts);

                            DrawShadow(Verts, effect, ref a_intersect, ref b_intersect, sizeInBytes, shadowColor.preMultiplied());
                        }
                    }

                    Globals.Graphics.SetRenderTarget(null);

                    return_vals.Add(rt);
                }
                else
                {
                    Texture2D tex = RPG.TextureFactory.MakeTexture(Globals.Device, 1, 1, "LmapGen.FillShadowVol");
                    tex.SetData(new Color[] { Color.Black });
                    return_vals.Add(tex);
                }
            }
            return return_vals;
        }

        /// <summary>
        /// Walks each consecutive triple and expects the winding to alternate, starting
        /// counter-clockwise (cross Z &gt; 0) as a triangle strip does. When a triple breaks the
        /// pattern, its last two vertices are swapped, which reverses that triple's winding;
        /// earlier triples are not rechecked after a swap. The list is changed in place.
        /// </summary>
        static List<Vector3> makeRightHanded(List<Vector3> verts)
        {
            bool relative = true;
            for (int i = 0; i < verts.Count - 2; i++)
            {
                bool next_relative = Vector3.Cross(verts[i + 1] - verts[i], verts[i + 2] - verts[i]).Z > 0;
                if (next_relative == relative)
                    relative = !relative;
                else
                {
                    Vector3 temp = verts[i + 1];
                    verts[i + 1] = verts[i + 2];
                    verts[i + 2] = temp;
                    relative = !relative;
                }
            }
            return verts;
        }
        /// <summary>
        /// Returns one flag per consecutive triple, true when the cross product's Z is positive;
        /// (0,0),(1,0),(0,1) gives Z = 1, so the flag is true. Fewer than two vertices makes a
        /// negative array length.
        /// </summary>
        static bool[] righthanded(List<Vector3> verts)
        {
            bool[] return_val = new bool[verts.Count - 2];
            for (int i = 0; i < verts.Count - 2; i++)
            {
                if (Vector3.Cross(verts[i + 1] - verts[i], verts[i + 2] - verts[i]).Z > 0)
                    return_val[i] = true;
                else
                    return_val[i] = false;
            }
            return return_val;
        }
        /// <summary>
        /// Collects the shadow polygon's points: the two clipped obstacle ends, then the points
        /// where the rays through them leave the square unless they equal an end, then any square
        /// corners the shadow wraps around. fixShadowVerts then orders them.
        /// </summary>
        private static void PrepareShadowVerts(LightSource source, List<Segment> edges, Segment obstacle, ref Vector2 a_intersect, ref Vector2 b_intersect, Int16[] intersect_indx, out List<Vector3> verts)
        {
            verts = new List<Vector3>();
            if (float.IsNaN(intersect_indx[0] + intersect_indx[1]))
                return;

            verts.Add(new Vector3(obstacle.endA, 0));
            verts.Add(new Vector3(obstacle.endB, 0));

            if (a_intersect != obstacle.endA && a_intersect != obstacle.endB)
                verts.Add(new Vector3(a_intersect, 0));
            if (b_intersect != obstacle.endA && b_intersect != obstacle.endB)
                verts.Add(new Vector3(b_intersect, 0));

            // When both rays leave through the same edge, no corner is needed.
            if (intersect_indx[0] != intersect_indx[1])
            {
                // The code treats edge (k+1) mod 4 as following edge k, with edge k's endB as
                // their shared corner, so adjacent exit edges add that one corner.
                if (intersect_indx[0] == (intersect_indx[1] + 1) % 4)
                    verts.Add(new Vector3(edges[intersect_indx[1]].endB, 0));
                else if ((intersect_indx[0] + 1) % 4 == intersect_indx[1])
                    verts.Add(new Vector3(edges[intersect_indx[0]].endB, 0));
                else
                {
                    // The rays leave through opposite edges, so two corners are needed. If edge
                    // idx0's endB lies on the far side of the obstacle from the light, the shadow
                    // spans idx0's endB and idx1's endA; otherwise it spans the other two.
                    Segment seg = edges[intersect_indx[0]];

                    if (Vector2.Dot(seg.endB - obstacle.endA, obstacle.normal) *
                         Vector2.Dot(source.pos - obstacle.endA, obstacle.normal) < 0)
                    {
                        verts.Add(new Vector3(edges[intersect_indx[0]].endB, 0));
                        verts.Add(new Vector3(edges[intersect_indx[1]].endA, 0));
                    }
                    else
                    {
                        verts.Add(new Vector3(edges[intersect_indx[0]].endA, 0));
                        verts.Add(new Vector3(edges[intersect_indx[1]].endB, 0));
                    }
                }
            }

            verts = fixShadowVerts(verts);
        }

        //takes verts in, finds if they'll draw correctly, organizes them, sorts them, and makes them a basic convex hull.
        //then it organizes the whole thing so that the triangle strip in this direction will draw the shadow.
        private static List<Vector3> fixShadowVerts(List<Vector3> Verts)
        {
            Verts = makeConvexHull(Verts);
            Verts = makeTriangleStrip2D(Verts);
            return Verts;
        }
        //deconstructs the verts into the right order
        private static List<Vector3> makeTriangleStrip2D(List<Vector3> Verts)
        {
            int count = Verts.Count;
            List<Vector3> points = new List<Vector3>(Verts.Count - 1);
            // Expects a closed loop whose last vertex repeats the first, as makeConvexHull
            // returns, and zigzags inward from both ends. The square loop P0,P1,P2,P3,P0 becomes
            // P0,P1,P3,P2. The triangle loop P0,P1,P2,P0 becomes P0,P1,P2,P2, whose second
            // triangle is degenerate.
            for (int i = 0; i < count / 2; ++i)
            {
                if (i != (count - 1 - i)) { points.Add(Verts[count - i - 1]); }
                points.Add(Verts[i + 1]);
            }
            return points;
        }
        //make the verts into a convex hull
        private static List<Vector3> makeConvexHull(List<Vector3> Verts)
        {
            // Builds a monotone-chain hull. Vertices are sorted by X then Y, the leftmost and
            // rightmost are taken out, and the rest are split by whether they lie above the line
            // joining those two. At least two vertices are needed, since with one the second
            // RemoveAt finds an empty list.
            Verts.Sort(XComparer);

            int last = Verts.Count - 1;
            Vector3 first = Verts[0], last_ = Verts[last];

            Verts.RemoveAt(last); Verts.RemoveAt(0);
            List<Vector3> top = new List<Vector3>(), bottom = new List<Vector3>();
            while (Verts.Count > 0)
            {
                // When first and last share an X, the division yields NaN, the comparison is
                // false, and every point goes to bottom.
                if (Verts[0].Y > MathHelper.Lerp(first.Y, last_.Y, (Verts[0].X - first.X) / (last_.X - first.X)))
                    top.Add(Verts[0]);
                else
                    bottom.Add(Verts[0]);
                Verts.RemoveAt(0);
            }
            // Both chains end at the rightmost point, so each one spans the full width.
            top.Add(last_); bottom.Add(last_);
            List<Vector3> lower_hull = new List<Vector3>() { first };
            // The lower chain keeps only left turns: the middle point is dropped while the last
            // three turn clockwise. For (0,0),(1,0),(2,−1) the cross Z is −1, so (1,0) is dropped.
            while (bottom.Count > 0)
            {
                lower_hull.Add(bottom[0]);
                bottom.RemoveAt(0);
                while (lower_hull.Count >= 3 && last3notConvex(lower_hull))
                    lower_hull.RemoveAt(lower_hull.Count - 2);
            }
            List<Vector3> upper_hull = new List<Vector3>() { first };
            while (top.Count > 0)
            {
                upper_hull.Add(top[0]);
                top.RemoveAt(0);
                // The upper chain mirrors this, dropping the middle point while the turn is not
                // clockwise.
                while (upper_hull.Count >= 3 && !last3notConvex(upper_hull))
                    upper_hull.RemoveAt(upper_hull.Count - 2);
            }
            // Reversed so the loop runs along the lower chain left to right, then along the upper
            // chain right to left. It still ends with the leftmost point, which gives
            // makeTriangleStrip2D its closed loop.
            upper_hull.Reverse();
            upper_hull.RemoveAt(0);//take out last vert so there aren't any doubles
            // Verts was emptied by the partition loop, so it is reused as the output list.
            Verts.AddRange(lower_hull);
            Verts.AddRange(upper_hull);
            return Verts;
        }
        /// <summary>
        /// Gives the turn through the last three points: Z of (p1−p0)×(p2−p0) below zero means
        /// clockwise. Collinear points give zero, so they are kept on the lower chain and dropped
        /// on the upper chain.
        /// </summary>
        private static bool last3notConvex(List<Vector3> lower_hull)
        {
            int ind = lower_hull.Count - 1;
            Vector3 A = lower_hull[ind - 1] - lower_hull[ind - 2], B = lower_hull[ind] - lower_hull[ind - 2];
            return Vector3.Cross(A, B).Z < 0; ;
        }
        /// <summary>
        /// Orders by X ascending and breaks ties by Y ascending, so points with equal X still sort
        /// in a fixed order.
        /// </summary>
        private static int XComparer(Vector3 a, Vector3 b)
        {
            if (a.X == b.X)
                return a.Y.CompareTo(b.Y);
            return a.X.CompareTo(b.X);
        }

        /// <summary>
        /// Binds rt and places an orthographic camera 10 units from the light along −Z, looking at
        /// it with −Y as up, so world Y runs down the target like screen Y. The view spans size ×
        /// size units, and the 1–200 depth range keeps geometry at z = 0 visible.
        /// </summary>
        private static void PreparePolygonDraw(RenderTarget2D rt, Effect effect, LightSource source, float size)
        {
            cameraPos = new Vector3(source.pos, -10);
            viewMatrix = Matrix.CreateLookAt(cameraPos, new Vector3(source.pos, 0), -Vector3.UnitY);
            projectionMatrix = Matrix.CreateOrthographic(size, size, 1, 200);
            Globals.Device.RasterizerState = RasterizerState.CullNone;

            Globals.Graphics.SetRenderTarget(rt);
            // The clear colour is fully covered by DrawBox's opaque full-target draw.
            Globals.Device.Clear(ClearOptions.Target, Color.DarkSlateBlue, 1, 0);

            Globals.Device.BlendState = BlendState.Opaque;

            // A new effect is also stored in the static field, because callers read that field
            // again for DrawShadow. View and Projection stay at BasicEffect's identity defaults,
            // so World carries the whole transform.
            if (effect == null || effect.IsDisposed)
                effect = LightMapGenerator.effect = new BasicEffect(Globals.Device);
            (effect as BasicEffect).World = viewMatrix * projectionMatrix;
        }
        /// <summary>
        /// Draws verts as an opaque black triangle strip of verts.Count − 2 triangles, overwriting
        /// the gradient instead of blending with it; fewer than three vertices draws nothing. A
        /// vertex buffer is made for each call and disposed by the using block.
        /// </summary>
        private static void DrawShadow(List<Vector3> verts, Effect effect, ref Vector2 a_intersect, ref Vector2 b_intersect, int sizeInBytes, Color shadowColor)
        {
            if (verts.Count > 2)
            {
                vertexDeclaration = new VertexDeclaration(new VertexElement[] { new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0) });
                VertexBuffer vertices = new VertexBuffer(Globals.Device, vertexDeclaration, verts.Count, BufferUsage.WriteOnly);
                using (VertexBuffer buff = vertices)
                {
                    vertices.SetData<Vector3>(verts.ToArray());
                    Globals.Device.BlendState = BlendState.Opaque;

                    (effect as BasicEffect).DiffuseColor = Vector3.Zero;
                    (effect as BasicEffect).Alpha = 1;
                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        Globals.Device.SetVertexBuffer(vertices);
                        Globals.Device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, verts.Count - 2);
                    }
                }
            }
        }
        /// <summary>
        /// debugging method that creates four vertices to draw a rectangle of width 4 and draws.
        /// </summary>
        /// <param name="a">vector to start</param>
        /// <param name="b">vector to end</param>
        /// <param name="c">temporarily used as the color of the segment.</param>
        /// <param name="effect"></param>
        /// <param name="sizeInBytes"></param>
        private static void DrawSegment(Vector3 a, Vector3 b, Color c, Effect effect, int sizeInBytes)
        {
            // ab is the unit perpendicular to a→b in the XY plane. Offsets of ±2 give the quad its
            // width of 4, in the order b+, a+, b−, a−, so the two-triangle strip covers it.
            Vector3 ab = Vector3.Cross(Vector3.Normalize(b - a), -Vector3.UnitZ);
            obs_vertices[0] = b + ab * 2; obs_vertices[1] = a + ab * 2;
            obs_vertices[2] = b - ab * 2; obs_vertices[3] = a - ab * 2;

            vertexDeclaration = new VertexDeclaration(new VertexElement[] { new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0) });
            VertexBuffer ob_buff = new VertexBuffer(Globals.Device, vertexDeclaration, obs_vertices.Length, BufferUsage.WriteOnly);
            using (VertexBuffer buff = ob_buff)
            {
                ob_buff.SetData<Vector3>(obs_vertices);
                effect.Parameters["DiffuseColor"].SetValue(c.ToVector4());
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    Globals.Device.SetVertexBuffer(ob_buff);
                    Globals.Device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                }
            }
        }
        /// <summary>
        /// Fills the whole size × size target through SpriteBatch with the CenterLight effect
        /// applied to cleanTex. It passes the light's colour, zero darkness, the decay mode as an
        /// integer falloff, and R. The opaque blend replaces whatever the target held.
        /// </summary>
        private static void DrawBox(Effect effect, List<Segment> edges, int sizeInBytes, Texture2D cleanTex, float R, int size, LightSource source, Color shadowColor)
        {
            // ContentManager caches loaded assets, so the same effect instance comes back on each
            // call and its parameters are reset here every time.
            Effect efct = Globals.Content.Load<Effect>("FX//CenterLight");
            efct.CurrentTechnique = efct.Techniques["CenterLightTechnique"];
            efct.Parameters["light"].SetValue(source.color.ToVector4());
            efct.Parameters["darkness"].SetValue(new Vector4(0, 0, 0, 0));
            efct.Parameters["falloff"].SetValue((int)source.decay);
            efct.Parameters["R"].SetValue(R);

            Globals.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            efct.CurrentTechnique.Passes[0].Apply();
            Globals.SpriteBatch.Draw(cleanTex, new Rectangle(0, 0, size, size), Color.White);
            Globals.SpriteBatch.End();
        }
    }
}
