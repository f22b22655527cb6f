/*
 * Builds a table of collision outlines for level tiles, one Farseer Vertices polygon per BoxType,
 * each centred on the origin in world units where one grid cell is 178. Load must run before Get,
 * because Get only indexes the static array that Load allocates and fills. After the named shapes
 * are built, the grid-named types are pointed at the same polygon objects. Both names then return
 * one shared Vertices, so changing it through either name changes the other.
 */
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TheBridge.LevelObjects
{
    /// <summary>
    /// A library for static level tiles
    /// </summary>
    static class BoxStatic
    {
        /// <summary>
        /// Indexed by the integer value of BoxType; any slot Load never assigns stays null, and Get
        /// returns that null.
        /// </summary>
        static Vertices[] verts;

        public static void Load()
        {
            // One slot per enum member, so indexing only works while the BoxType values run
            // contiguously from 0; a value at or above the member count throws
            // IndexOutOfRangeException.
            verts = new Vertices[System.Enum.GetValues(typeof(BoxType)).Length];

            // Each rectangle lists its corners as (-x,-y), (+x,-y), (+x,+y), (-x,+y), which is
            // counterclockwise with y up, using half-extents. Here y is nudged .00001 past 45, so
            // the box is 90 wide and a hair over 90 tall.
            verts[(int)BoxType.Medium0] = new Vertices(new Vector2[]
            {
                new Vector2(-45, -45-.00001f), 
                new Vector2(45, -45-.00001f),
                new Vector2(45, 45+.00001f),
                new Vector2(-45, 45+.00001f),
            });

            verts[(int)BoxType.Medium1] = new Vertices(new Vector2[]
            {
                new Vector2(-45f, -89f), 
                new Vector2(45f, -89f),
                new Vector2(45f, 89f),
                new Vector2(-45f, 89f),
            });

            verts[(int)BoxType.Medium2] = new Vertices(new Vector2[]
            {
                new Vector2(-45f, -267f), 
                new Vector2(45f, -267f),
                new Vector2(45f, 267f),
                new Vector2(-45f, 267f),
            });

            // Half-extents of 267 and 534 give a rectangle 534 wide and 1068 tall, three cells by
            // six.
            verts[(int)BoxType.Large0] = new Vertices(new Vector2[]
            {
                new Vector2(-267f, -267f*2),
                new Vector2(267f, -267f*2),
                new Vector2(267, 267f*2),
                new Vector2(-267, 267f*2)
            });

            // The left edge runs from -267 to 267 while the right edge extends .0001 further at
            // each end. The result is a barely tapered quad about 534 on a side, not an exact
            // square.
            verts[(int)BoxType.Large1] = new Vertices(new Vector2[]
            {
                new Vector2(-267f, -89*3), 
                new Vector2(267, -267-.0001f),
                new Vector2(267, 267+.0001f),
                new Vector2(-267, 89*3),
            });

            verts[(int)BoxType.Flat0] = new Vertices(new Vector2[]
            {
                new Vector2(-178f, -45f), 
                new Vector2(178f, -45f),
                new Vector2(178f, 45f),
                new Vector2(-178f, 45f),
            });

            verts[(int)BoxType.Flat1] = new Vertices(new Vector2[]
            {
                new Vector2(-178f, -89), 
                new Vector2(178f, -89),
                new Vector2(178f, 89),
                new Vector2(-178f, 89),
            });

            verts[(int)BoxType.Flat2] = new Vertices(new Vector2[]
            {
                new Vector2(-178f, -89f*2), 
                new Vector2(178f, -89f*2-.00002f),
                new Vector2(178f, 89f*2+.00002f),
                new Vector2(-178f, 89f*2),
            });

            verts[(int)BoxType.Small0] = new Vertices(new Vector2[]
            {
                new Vector2(-89f, -33f), 
                new Vector2(89, -33f),
                new Vector2(89, 33f),
                new Vector2(-89f, 33f),
            });

            verts[(int)BoxType.Small1] = new Vertices(new Vector2[]
            {
                new Vector2(-89f, -45f), 
                new Vector2(89, -45f),
                new Vector2(89, 45f),
                new Vector2(-89f, 45f),
            });

            verts[(int)BoxType.Small2] = new Vertices(new Vector2[]
            {
                new Vector2(-89f, -89f), 
                new Vector2(89, -89f-.00001f),
                new Vector2(89, 89f+.00001f),
                new Vector2(-89f, 89f),
            });

            verts[(int)BoxType.Small3] = new Vertices(new Vector2[]
            {
                new Vector2(-89f, -89f*2), 
                new Vector2(89, -89f*2),
                new Vector2(89, 89f*2),
                new Vector2(-89f, 89f*2),
            });

            // 89*15 = 1335, so this column is 178 wide and 2670 tall.
            verts[(int)BoxType.Tall2] = new Vertices(new Vector2[]
            {
                new Vector2(-89f, -89*15), 
                new Vector2(89, -89*15),
                new Vector2(89, 89*15),
                new Vector2(-89f, 89*15),
            });

            verts[(int)BoxType.Long1] = new Vertices(new Vector2[]
            {
                new Vector2(-267f, -89f), 
                new Vector2(267, -89f),
                new Vector2(267, 89f),
                new Vector2(-267f, 89f),
            });

            verts[(int)BoxType.Long2] = new Vertices(new Vector2[]
            {
                new Vector2(-267f, -89*1.5f), 
                new Vector2(267, -89*1.5f),
                new Vector2(267, 89*1.5f),
                new Vector2(-267f, 89*1.5f),
            });

            // Both -89f/2 and 89/2f evaluate to 44.5 in float, giving a 534 by 89 strip; an
            // all-integer 89/2 would have produced 44.
            verts[(int)BoxType.Long0] = new Vertices(new Vector2[]
            {
                new Vector2(-267f, -89f/2), 
                new Vector2(267, -89/2f),
                new Vector2(267, 89/2f),
                new Vector2(-267f, 89/2f),
            });

            verts[(int)BoxType.Tall0] = new Vertices(new Vector2[]
            {
                new Vector2(-89f, -267f), 
                new Vector2(89, -267f),
                new Vector2(89, 267f),
                new Vector2(-89f, 267),
            });

            verts[(int)BoxType.Tall1] = new Vertices(new Vector2[]
            {
                new Vector2(-89f, -267f*2), 
                new Vector2(89, -267f*2),
                new Vector2(89, 267f*2),
                new Vector2(-89f, 267*2),
            });

            // 178*4 = 712 and 89*6 = 534, so this is 1424 by 1068, eight cells by six.
            verts[(int)BoxType.Large2] = new Vertices(new Vector2[]
            {
                new Vector2(-178f*4, -89f*6), 
                new Vector2(178*4, -89f*6),
                new Vector2(178*4, 89f*6),
                new Vector2(-178f*4, 89f*6),
            });

            verts[(int)BoxType.Long3] = new Vertices(new Vector2[]
            {
                new Vector2(-89f*5, -89f), 
                new Vector2(89*5, -89f),
                new Vector2(89*5, 89f),
                new Vector2(-89f*5, 89f),
            });

            verts[(int)BoxType.Long4] = new Vertices(new Vector2[]
            {
                new Vector2(-267f*2, -89f), 
                new Vector2(267*2, -89f),
                new Vector2(267*2, 89f),
                new Vector2(-267f*2, 89f),
            });

            verts[(int)BoxType.Large3] = new Vertices(new Vector2[]
            {
                new Vector2(-267f*2, -267f), 
                new Vector2(267*2, -267f),
                new Vector2(267*2, 267f),
                new Vector2(-267f*2, 267f),
            });

            verts[(int)BoxType.Large4] = new Vertices(new Vector2[]
            {
                new Vector2(-267f*2, -267f*2), 
                new Vector2(267*2, -267f*2),
                new Vector2(267*2, 267f*2),
                new Vector2(-267f*2, 267f*2),
            });

            verts[(int)BoxType.Long5] = new Vertices(new Vector2[]
            {
                new Vector2(-89f*15, -89f), 
                new Vector2(89*15, -89f),
                new Vector2(89*15, 89f),
                new Vector2(-89f*15, 89f),
            });

            verts[(int)BoxType.Large5] = new Vertices(new Vector2[]
            {
                new Vector2(-89f*15, -89f*15), 
                new Vector2(89*15, -89f*15),
                new Vector2(89*15, 89f*15),
                new Vector2(-89f*15, 89f*15),
            });

            // A five-point outline: a 5 by 5 cell square (890 units) whose corner at negative x
            // and negative y is cut by a diagonal from (-445, -89) to (-89, -445).
            verts[(int)BoxType.Tri0] = new Vertices(new Vector2[]
            {
                FromGridPosition(-2.5f, -.5f),
                FromGridPosition(-.5f, -2.5f),
                FromGridPosition(2.5f, -2.5f),
                FromGridPosition(2.5f, 2.5f),
                FromGridPosition(-2.5f, 2.5f)
            });

            // The same cut-corner shape on an 8 by 8 cell square (1424 units), with the diagonal
            // running from (-712, -356) to (-356, -712).
            verts[(int)BoxType.Tri1] = new Vertices(new Vector2[]
            {
                FromGridPosition(-4f, -2f),
                FromGridPosition(-2f, -4f),
                FromGridPosition(4f, -4f),
                FromGridPosition(4f, 4f),
                FromGridPosition(-4f, 4f)
            });

            // The grid boxes (N by M grid cells of 178, "p5" = half a cell) are the boxes above under their other names
            BoxType[] gridBoxes = { BoxType.boxp5byp5, BoxType.Medium0, BoxType.boxp5by1, BoxType.Medium1, BoxType.boxp5by3, BoxType.Medium2,
                BoxType.box1byp3, BoxType.Small0, BoxType.box1byp5, BoxType.Small1, BoxType.box1by1, BoxType.Small2, BoxType.box1by2, BoxType.Small3,
                BoxType.box1by3, BoxType.Tall0, BoxType.box2byp5, BoxType.Flat0, BoxType.box2by1, BoxType.Flat1, BoxType.box2by2, BoxType.Flat2,
                BoxType.box3byp5, BoxType.Long0, BoxType.box3by1, BoxType.Long1, BoxType.box3by1p5, BoxType.Long2, BoxType.box3by3, BoxType.Large1,
                BoxType.box3by6, BoxType.Large0, BoxType.box6by1, BoxType.Long4, BoxType.box6by3, BoxType.Large3, BoxType.box6by6, BoxType.Large4,
                BoxType.box8by6, BoxType.Large2, BoxType.box15by1, BoxType.Long5, BoxType.box15by15, BoxType.Large5 };
            // Entries are read in pairs, alias then source, so the list must have even length (44
            // entries, 22 pairs). The loop must run after every source slot is filled, or an alias
            // would copy null. Only the reference is copied, so alias and source share one
            // Vertices.
            for (int i = 0; i < gridBoxes.Length; i += 2)
                verts[(int)gridBoxes[i]] = verts[(int)gridBoxes[i + 1]];
        }

        /// <summary>
        /// Converts grid coordinates to world units at 178 per cell, and fractional cells are
        /// allowed. For example, (2.5, -0.5) becomes (445, -89).
        /// </summary>
        public static Vector2 FromGridPosition(float x, float y)
        {
            return new Vector2(178f * x, 178 * y);
        }

        /// <summary>
        /// Returns the stored polygon itself, not a copy, so a caller that modifies it changes the
        /// shape for every later caller and for any alias sharing it. Before Load runs, verts is
        /// null and this throws NullReferenceException.
        /// </summary>
        public static Vertices Get(BoxType boxType)
        {
            return verts[(int)boxType];
        }
    }
}
