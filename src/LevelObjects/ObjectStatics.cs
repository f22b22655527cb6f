/*
 * Builds a table of collision outlines, as Farseer Vertices, once at load time and hands them out
 * by ImageType. ObjectLoader sizes an array to the number of ImageType members and fills it
 * through Load1 to Load9 in order. The outlines come from three sources: literal point lists,
 * centred boxes, and curved bands, sectors and fillets that MakeCurve samples from arcs and that
 * are then scaled and translated. Several types get the very same Vertices instance, and Load9
 * reads slots that Load3 and its own earlier lines set, so the order of the loaders matters. Load9
 * also reads texture sizes from TextureStatic and the current offset from PerspectiveFinder, so
 * both must be ready when ObjectLoader runs. GetVertices then returns the stored instance for a
 * type.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects {
    /// <summary>
    /// All state is the static verts array, which ObjectLoader replaces and GetVertices reads.
    /// Until ObjectLoader has run, verts is null, and any GetVertices call throws a
    /// NullReferenceException when it indexes it.
    /// </summary>
    internal static class ObjectStatic {
        /// <summary>
        /// Segment count for an arc when a builder asks for no other. MakeCurve emits resolution +
        /// 1 points, so 31 points over the sweep, which on a quarter turn is one every 3 degrees.
        /// Outer arcs of radius 2 in this class pass 60 instead, 61 points, so their chords are as
        /// long as those of the radius 1 inner arcs: 2 × (π/2) / 60 equals 1 × (π/2) / 30.
        /// </summary>
        private const int DefaultCurveResolution = 30;

        /// <summary>
        /// One slot per ImageType, indexed by the member's integer value. A slot that no loader
        /// fills stays null. A slot can hold the same Vertices object as other slots, so a change
        /// made through one shows in all of them.
        /// </summary>
        private static Vertices[] verts;

        #region Object Loader

        /// <summary>
        /// Allocates a new array on each call and rebuilds every outline, so a second call gives
        /// out fresh objects. References that callers took before that still point at the old ones.
        /// </summary>
        public static void ObjectLoader() {
            // Enum.GetValues counts the named members, and each loader casts a member to int to
            // pick its slot. This holds only while the members' values run from 0 upward without
            // gaps: with N members valued 0 to N-1, the last one lands in slot N-1, the array's
            // final index.
            verts = new Vertices[Enum.GetValues(typeof(ImageType)).Length];

            // The loaders must keep this order. Load3 stores Box178x178 before Load9 copies its
            // reference into the Platform_178_178 slots, and copying a slot before its loader has
            // run would copy null.
            Load1(verts);
            Load2(verts);
            Load3(verts);
            Load4(verts);
            Load5(verts);
            Load6(verts);
            Load7(verts);
            Load8(verts);
            Load9(verts);
        }

        /// <summary>
        /// Fills straight bars and boxes and several long literal outlines. Most boxes are centred
        /// on the origin. Controller and Cog20x200 are not, and the literal outlines lie in
        /// positive coordinates far from the origin.
        /// </summary>
        private static void Load1(Vertices[] verts) {
            // The corners are half extents: ±180 by ±10 gives a 360 by 20 rectangle centred on the
            // origin. They run top-left, top-right, bottom-right, bottom-left with y growing
            // downward.
            verts[(int) ImageType.Bar180x10] = new Vertices(new Vector2[] {new Vector2(-180, -10), new Vector2(180, -10), new Vector2(180, 10), new Vector2(-180, 10)});
            // The same four corners as Bar180x10, but built as a separate Vertices object, so
            // changing one does not move the other.
            verts[(int) ImageType.BarBrushed360x21] = new Vertices(new Vector2[] {new Vector2(-180, -10), new Vector2(180, -10), new Vector2(180, 10), new Vector2(-180, 10)});
            // A vertical bar 20 wide and 360 tall, centred. Its corners start at the top left and
            // go down the left edge first, the other turning direction from Bar180x10's list.
            verts[(int) ImageType.Bar20x360] = new Vertices(new Vector2[] {new Vector2(-10, -180), new Vector2(-10, 180), new Vector2(10, 180), new Vector2(10, -180)});
            // Half extents 10 and 245, so a 20 by 490 box centred on the origin.
            verts[(int) ImageType.Bar20x490] = new Vertices(new Vector2[] {new Vector2(-10, -245), new Vector2(-10, 245), new Vector2(10, 245), new Vector2(10, -245)});
            // The same 20 by 490 box as Bar20x490, built again as its own object.
            verts[(int) ImageType.Cog20x490] = new Vertices(new Vector2[] {new Vector2(-10, -245), new Vector2(-10, 245), new Vector2(10, 245), new Vector2(10, -245)});
            // Half extents 275 and 15, so 550 by 30, centred.
            verts[(int) ImageType.Pipe550x30A] = new Vertices(new Vector2[] {new Vector2(-275, -15), new Vector2(-275, 15), new Vector2(275, 15), new Vector2(275, -15)});
            // 20 by 210, centred, corners at ±10 and ±105.
            verts[(int) ImageType.Bar20x210] = new Vertices(new Vector2[] {new Vector2(-10, -105), new Vector2(-10, 105), new Vector2(10, 105), new Vector2(10, -105)});
            // 20 by 260, centred, corners at ±10 and ±130.
            verts[(int) ImageType.LiftPlatform20x260] = new Vertices(new Vector2[] {new Vector2(-10, -130), new Vector2(-10, 130), new Vector2(10, 130), new Vector2(10, -130)});
            // 20 wide and 480 tall (±240), centred, corners listed clockwise on screen starting
            // top-left.
            verts[(int) ImageType.Tower20x500] = new Vertices(new Vector2[] {new Vector2(-10, -240), new Vector2(10, -240), new Vector2(10, 240), new Vector2(-10, 240)});
            // 20 by 230, centred, corners at ±10 and ±115.
            verts[(int) ImageType.PostPillar20x230] = new Vertices(new Vector2[] {new Vector2(-10, -115), new Vector2(10, -115), new Vector2(10, 115), new Vector2(-10, 115)});
            // Unlike the bars above, this box has a corner on the origin and spans x 0 to 20 and y
            // 0 to 200, so it extends right and down from its position.
            verts[(int) ImageType.Controller] = new Vertices(new Vector2[] {new Vector2(0, 0), new Vector2(20, 0), new Vector2(20, 200), new Vector2(0, 200)});
            // Also off the origin: x 0 to 20 and y 390 to 500, a 20 by 110 box.
            verts[(int) ImageType.Cog20x200] = new Vertices(new Vector2[] {new Vector2(0, 390), new Vector2(20, 390), new Vector2(20, 500), new Vector2(0, 500)});
            // Points lie between x 39.54 and 419.54 and y 80.08 and 480.08. The outline runs round
            // the box's top, right and bottom edges, steps up to (39.54, 460.08), then follows a
            // curve from (207.54, 460.08) out to x 398.54 and back to (39.54, 281.08). Closing to
            // the first point finishes the left edge, so the solid is the box less the region the
            // curve bounds on the left.
            verts[(int) ImageType.TubeBend] = new Vertices(new Vector2[] {
                new Vector2(39.53933f, 80.08057f), new Vector2(419.5393f, 80.08057f), new Vector2(419.5393f, 480.0806f), new Vector2(39.53933f, 480.0806f),
                new Vector2(39.53933f, 460.0806f), new Vector2(207.5394f, 460.0806f), new Vector2(225.5394f, 460.0806f), new Vector2(246.5393f, 457.0806f),
                new Vector2(272.5393f, 451.0806f), new Vector2(293.5393f, 443.0806f), new Vector2(312.5393f, 433.0806f), new Vector2(333.5393f, 418.0806f),
                new Vector2(346.5393f, 406.0806f), new Vector2(361.5393f, 389.0806f), new Vector2(375.5393f, 368.0806f), new Vector2(384.5393f, 350.0805f),
                new Vector2(390.5393f, 334.0805f), new Vector2(395.5393f, 315.0805f), new Vector2(398.5393f, 293.0805f), new Vector2(398.5393f, 270.0805f),
                new Vector2(396.5393f, 249.0806f), new Vector2(392.5393f, 231.0806f), new Vector2(385.5393f, 211.0806f), new Vector2(376.5393f, 192.0806f),
                new Vector2(363.5393f, 172.0806f), new Vector2(355.5393f, 162.0806f), new Vector2(337.5393f, 144.0806f), new Vector2(322.5393f, 132.0806f),
                new Vector2(308.5393f, 123.0806f), new Vector2(290.5393f, 114.0806f), new Vector2(271.5393f, 107.0806f), new Vector2(250.5393f, 102.0806f),
                new Vector2(236.5394f, 100.0806f), new Vector2(202.5394f, 100.0806f), new Vector2(182.5394f, 103.0806f), new Vector2(166.5393f, 107.0806f),
                new Vector2(145.5393f, 115.0806f), new Vector2(126.5393f, 125.0806f), new Vector2(111.5393f, 135.0806f), new Vector2(100.5393f, 144.0806f),
                new Vector2(84.53933f, 160.0806f), new Vector2(72.53933f, 175.0806f), new Vector2(58.53933f, 198.0806f), new Vector2(49.53933f, 219.0806f),
                new Vector2(43.53933f, 240.0806f), new Vector2(39.53933f, 281.0805f)
            });
            // Built like TubeBend, shifted by a fraction of a unit. Here the bottom edge stops at
            // x 209.93, and the curve ends in a straight run down x 59.93 before stepping out to
            // (39.93, 280.24). Closing to (39.93, 80.24) finishes the left edge.
            verts[(int) ImageType.TubeBend2] = new Vertices(new Vector2[] {
                new Vector2(39.92876f, 80.24408f), new Vector2(419.9288f, 80.24408f), new Vector2(419.9288f, 480.2441f), new Vector2(209.9288f, 480.2441f),
                new Vector2(209.9288f, 460.2441f), new Vector2(225.9288f, 460.2441f), new Vector2(246.9288f, 457.2441f), new Vector2(272.9288f, 451.2441f),
                new Vector2(293.9288f, 443.2441f), new Vector2(312.9288f, 433.2441f), new Vector2(333.9288f, 418.2441f), new Vector2(346.9288f, 406.2441f),
                new Vector2(361.9288f, 389.2441f), new Vector2(375.9288f, 368.2441f), new Vector2(384.9288f, 350.2441f), new Vector2(390.9288f, 334.2441f),
                new Vector2(395.9288f, 315.2441f), new Vector2(398.9288f, 293.2441f), new Vector2(398.9288f, 270.2441f), new Vector2(396.9288f, 249.2441f),
                new Vector2(392.9288f, 231.2441f), new Vector2(385.9288f, 211.2441f), new Vector2(376.9288f, 192.2441f), new Vector2(363.9288f, 172.2441f),
                new Vector2(355.9288f, 162.2441f), new Vector2(337.9288f, 144.2441f), new Vector2(322.9288f, 132.2441f), new Vector2(308.9288f, 123.2441f),
                new Vector2(290.9288f, 114.2441f), new Vector2(271.9288f, 107.2441f), new Vector2(250.9288f, 102.2441f), new Vector2(236.9288f, 100.2441f),
                new Vector2(202.9288f, 100.2441f), new Vector2(182.9288f, 103.2441f), new Vector2(166.9288f, 107.2441f), new Vector2(145.9288f, 115.2441f),
                new Vector2(126.9288f, 125.2441f), new Vector2(111.9288f, 135.2441f), new Vector2(100.9288f, 144.2441f), new Vector2(86.92876f, 161.2441f),
                new Vector2(76.92876f, 176.2441f), new Vector2(71.92876f, 186.2441f), new Vector2(64.92876f, 210.2441f), new Vector2(59.92876f, 240.2441f),
                new Vector2(59.92876f, 270.2441f), new Vector2(59.92876f, 275.2441f), new Vector2(59.92876f, 280.2441f), new Vector2(39.92876f, 280.2441f)
            });
            // Outer box x 40.07 to 450.07, y 80.53 to 900.53. From (40.07, 880.53) the outline
            // follows an arc that bulges right to x 428.07 and comes back to (40.07, 100.53). The
            // solid is therefore the box less the round region between that arc and the left edge.
            verts[(int) ImageType.BoxTubeCorners] = new Vertices(new Vector2[] {
                new Vector2(40.0733f, 80.53109f), new Vector2(450.0733f, 80.53109f), new Vector2(450.0733f, 900.5311f), new Vector2(40.0733f, 900.5311f),
                new Vector2(40.0733f, 880.5311f), new Vector2(73.0733f, 878.5311f), new Vector2(104.0733f, 874.5311f), new Vector2(137.0733f, 867.5311f),
                new Vector2(172.0733f, 856.5311f), new Vector2(199.0733f, 845.5311f), new Vector2(225.0733f, 832.5311f), new Vector2(250.0733f, 817.5311f),
                new Vector2(273.0733f, 801.5311f), new Vector2(295.0733f, 783.5311f), new Vector2(321.0733f, 758.5311f), new Vector2(339.0733f, 738.5311f),
                new Vector2(358.0733f, 713.5311f), new Vector2(380.0733f, 678.5311f), new Vector2(395.0733f, 648.5311f), new Vector2(408.0733f, 615.5311f),
                new Vector2(418.0733f, 580.5311f), new Vector2(424.0733f, 550.5311f), new Vector2(428.0733f, 513.5311f), new Vector2(428.0733f, 467.5311f),
                new Vector2(426.0733f, 443.5311f), new Vector2(420.0733f, 407.5311f), new Vector2(412.0733f, 376.5311f), new Vector2(399.0733f, 340.5311f),
                new Vector2(387.0733f, 314.5311f), new Vector2(372.0733f, 287.5311f), new Vector2(354.0733f, 260.5311f), new Vector2(328.0733f, 228.5311f),
                new Vector2(303.0733f, 203.5311f), new Vector2(281.0733f, 184.5311f), new Vector2(261.0733f, 169.5311f), new Vector2(236.0733f, 153.5311f),
                new Vector2(202.0733f, 135.5311f), new Vector2(173.0733f, 123.5311f), new Vector2(149.0733f, 115.5311f), new Vector2(117.0733f, 107.5311f),
                new Vector2(86.0733f, 102.5311f), new Vector2(40.0733f, 100.5311f)
            });
            // A 200 by 200 square centred on the origin, with half extents of 100.
            verts[(int) ImageType.BoxWithHole] = new Vertices(new Vector2[] {new Vector2(-100, -100), new Vector2(100, -100.00001f), new Vector2(100, 100.00001f), new Vector2(-100, 100)});
            // Starts at (39, 80), runs along the top to x 145, and curves out to x 239 and down to
            // the bottom edge at y about 280. It then goes back along y 280 to x 40. The last
            // point (39, 179) and the first close the left edge.
            verts[(int) ImageType.BoxGoal] = new Vertices(new Vector2[] {
                new Vector2(39, 80),
                new Vector2(127, 80),
                new Vector2(145, 80),
                new Vector2(161, 82),
                new Vector2(177, 87),
                new Vector2(191, 94),
                new Vector2(205, 104),
                new Vector2(215, 114),
                new Vector2(224, 126),
                new Vector2(231, 139),
                new Vector2(236, 153),
                new Vector2(239, 168),
                new Vector2(239, 193),
                new Vector2(236, 208),
                new Vector2(231, 221),
                new Vector2(225, 233),
                new Vector2(218, 243),
                new Vector2(202, 259),
                new Vector2(192, 266),
                new Vector2(173, 275),
                new Vector2(158, 279),
                new Vector2(98, 280),
                new Vector2(68, 280),
                new Vector2(57, 280),
                new Vector2(51, 280),
                new Vector2(47, 280),
                new Vector2(44, 280),
                new Vector2(42, 280),
                new Vector2(40, 280),
                new Vector2(39, 179)
            });
        }

        /// <summary>
        /// Fills the round lift platform, a set of thin curved fan pieces and the exit gate. Every
        /// entry but the first is a literal point list.
        /// </summary>
        private static void Load2(Vertices[] verts) {
            // The only entry in Load2 not written out point by point: RotationHelper.GetCircle
            // builds it from the values 85 and 12.
            verts[(int) ImageType.LiftPlatform85x85] = TheBridge.Mathematics.RotationHelper.GetCircle(85, 12);

            // A thin curved band. It runs right along one edge to x 988 at y 145, drops to y 162,
            // and returns left along a roughly parallel edge to x 41 before climbing back.
            // Clustered points such as x 976, 981, 984, 986 and 988 on y 145 add vertices but
            // leave that edge straight.
            verts[(int) ImageType.FanBase] = new Vertices(new Vector2[] {new Vector2(495, 81), new Vector2(524, 81), new Vector2(560, 84), new Vector2(601, 90),
                new Vector2(662, 102), new Vector2(754, 124), new Vector2(805, 135),
                new Vector2(841, 141), new Vector2(883, 145), new Vector2(962, 145), new Vector2(976, 145), new Vector2(981, 145), new Vector2(984, 145), new Vector2(986, 145),
                new Vector2(988, 145), new Vector2(988, 159), new Vector2(988, 162), new Vector2(924, 163), new Vector2(876, 163), new Vector2(844, 160), new Vector2(805, 154),
                new Vector2(680, 125), new Vector2(623, 113), new Vector2(576, 105), new Vector2(541, 101), new Vector2(506, 100), new Vector2(475, 101), new Vector2(433, 105),
                new Vector2(368, 115), new Vector2(233, 142), new Vector2(199, 148), new Vector2(159, 152),
                new Vector2(121, 154), new Vector2(81, 154), new Vector2(60, 152), new Vector2(48, 150), new Vector2(44, 149), new Vector2(42, 149), new Vector2(41, 139), new Vector2(41, 134),
                new Vector2(41, 132),
                new Vector2(41, 130), new Vector2(80, 135), new Vector2(122, 135), new Vector2(174, 132), new Vector2(201, 129), new Vector2(284, 112),
                new Vector2(370, 96), new Vector2(427, 87), new Vector2(475, 82)
            });
            // The first and last points are both (881, 87), so the list repeats its start at its
            // end. The bottom edge at y 231 from x 961 to 431 is carried by several collinear
            // points.
            verts[(int) ImageType.FanTop] = new Vertices(new Vector2[] {new Vector2(881, 87), new Vector2(915, 87), new Vector2(945, 90), new Vector2(954, 91), new Vector2(960, 93), new Vector2(961, 163), new Vector2(961, 198), new Vector2(961, 211), new Vector2(961, 218),
                new Vector2(961, 222),
                new Vector2(961, 225), new Vector2(961, 227), new Vector2(961, 229), new Vector2(961, 231), new Vector2(553, 231), new Vector2(450, 231), new Vector2(431, 231), new Vector2(394, 227),
                new Vector2(192, 189), new Vector2(156, 184), new Vector2(114, 183), new Vector2(91, 181), new Vector2(63, 176), new Vector2(50, 173), new Vector2(45, 172), new Vector2(41, 171), new Vector2(38, 170),
                new Vector2(38, 154), new Vector2(38, 151), new Vector2(42, 150), new Vector2(77, 158), new Vector2(107, 162), new Vector2(148, 163), new Vector2(178, 166), new Vector2(294, 189), new Vector2(372, 203),
                new Vector2(420, 210), new Vector2(443, 211), new Vector2(456, 211), new Vector2(475, 207), new Vector2(518, 187), new Vector2(577, 153), new Vector2(604, 141), new Vector2(622, 135), new Vector2(710, 114),
                new Vector2(817, 94), new Vector2(881, 87)
            });
            // A wavy band from x 42 to 915, about 19 thick. It goes right along the upper edge,
            // down the right end between y 167 and 184, and back along the lower edge to x 42.
            verts[(int) ImageType.FanMid] = new Vertices(new Vector2[] {new Vector2(42, 82), new Vector2(97, 87), new Vector2(149, 94), new Vector2(181, 100), new Vector2(226, 114), new Vector2(251, 120), new Vector2(386, 132), new Vector2(482, 144), new Vector2(506, 146),
                new Vector2(536, 146), new Vector2(622, 137), new Vector2(650, 135), new Vector2(732, 135), new Vector2(758, 136), new Vector2(800, 141), new Vector2(858, 156), new Vector2(913, 166), new Vector2(915, 167), new Vector2(915, 181), new Vector2(915, 184),
                new Vector2(906, 184), new Vector2(864, 176), new Vector2(823, 164), new Vector2(788, 158), new Vector2(750, 154), new Vector2(695, 153), new Vector2(646, 154), new Vector2(549, 164), new Vector2(522, 165), new Vector2(485, 163),
                new Vector2(408, 153), new Vector2(319, 146), new Vector2(276, 142), new Vector2(247, 138), new Vector2(190, 121), new Vector2(144, 112), new Vector2(61, 103), new Vector2(51, 102), new Vector2(46, 101), new Vector2(44, 101), new Vector2(42, 101),
                new Vector2(42, 86)
            });
            // Starts and ends at (612, 82). Like FanTop it repeats its first point, and it spans x
            // 43 to 822 and y 82 to 171.
            verts[(int) ImageType.FanTip] = new Vertices(new Vector2[] {new Vector2(612, 82), new Vector2(715, 82), new Vector2(801, 83), new Vector2(815, 84), new Vector2(820, 85), new Vector2(822, 85), new Vector2(822, 100), new Vector2(822, 103), new Vector2(791, 101), new Vector2(674, 100),
                new Vector2(555, 102), new Vector2(506, 104), new Vector2(465, 108), new Vector2(431, 114), new Vector2(360, 132), new Vector2(288, 154), new Vector2(265, 160), new Vector2(215, 167),
                new Vector2(164, 171), new Vector2(112, 171), new Vector2(80, 168), new Vector2(59, 165), new Vector2(52, 164), new Vector2(49, 164), new Vector2(46, 163), new Vector2(44, 163), new Vector2(43, 153),
                new Vector2(43, 148), new Vector2(43, 146), new Vector2(44, 144), new Vector2(81, 150), new Vector2(112, 153), new Vector2(153, 153), new Vector2(203, 150), new Vector2(250, 144), new Vector2(282, 137),
                new Vector2(318, 125), new Vector2(394, 104), new Vector2(438, 94), new Vector2(476, 88), new Vector2(531, 84), new Vector2(612, 82)
            });
            // The long bottom edge at y 132, from x 785 back to 43, is carried by many points a
            // few units apart. Every one of them lies on that straight line.
            verts[(int) ImageType.FanCenter] = new Vertices(new Vector2[] {new Vector2(450, 82), new Vector2(524, 82), new Vector2(571, 85), new Vector2(767, 110), new Vector2(780, 112), new Vector2(784, 113), new Vector2(785, 123), new Vector2(785, 128), new Vector2(785, 131), new Vector2(413, 132), new Vector2(227, 132), new Vector2(157, 132), new Vector2(122, 132), new Vector2(101, 132), new Vector2(88, 132), new Vector2(79, 132), new Vector2(72, 132), new Vector2(67, 132), new Vector2(63, 132), new Vector2(59, 132), new Vector2(56, 132), new Vector2(53, 132), new Vector2(51, 132), new Vector2(49, 132), new Vector2(47, 132), new Vector2(45, 132), new Vector2(43, 132), new Vector2(42, 110), new Vector2(42, 99), new Vector2(42, 94), new Vector2(42, 91), new Vector2(42, 89),
                new Vector2(125, 89), new Vector2(207, 92), new Vector2(286, 92), new Vector2(428, 83)
            });
            // A thin band from x 42 to 686 and y 81 to 112. Its list also ends by repeating its
            // first point, (578, 81).
            verts[(int) ImageType.FanMid2] = new Vertices(new Vector2[] {new Vector2(578, 81), new Vector2(636, 81), new Vector2(672, 83), new Vector2(681, 84), new Vector2(684, 84), new Vector2(686, 84), new Vector2(686, 99), new Vector2(686, 102), new Vector2(629, 99), new Vector2(294, 111), new Vector2(191, 112), new Vector2(97, 111), new Vector2(62, 110), new Vector2(54, 110), new Vector2(50, 110), new Vector2(47, 110), new Vector2(45, 110), new Vector2(43, 110), new Vector2(42, 100), new Vector2(42, 95), new Vector2(42, 92), new Vector2(168, 94), new Vector2(233, 94), new Vector2(578, 81)
            });
            // A short band from x 40 to 444: the upper edge goes right to (444, 141), the end
            // drops to y 160, and the lower edge returns to (40, 100).
            verts[(int) ImageType.FanBottom] = new Vertices(new Vector2[] {
                                                                            new Vector2(40, 80), new Vector2(82, 89), new Vector2(103, 92), new Vector2(141, 93), new Vector2(169, 95), new Vector2(315, 123), new Vector2(384, 135),
                                                                            new Vector2(441, 141), new Vector2(444, 141), new Vector2(444, 157), new Vector2(444, 160), new Vector2(435, 161), new Vector2(396, 157), new Vector2(194, 119), new Vector2(158, 114), new Vector2(116, 113), new Vector2(93, 111),
                                                                            new Vector2(42, 101), new Vector2(40, 100), new Vector2(40, 84)
            });
            // A thin band from x 41 to 228, about 20 thick, closing from (41, 89) back to (42,
            // 80).
            verts[(int) ImageType.Fan] = new Vertices(new Vector2[] {new Vector2(42, 80), new Vector2(94, 81), new Vector2(201, 89), new Vector2(215, 90), new Vector2(222, 91), new Vector2(225, 91), new Vector2(227, 91), new Vector2(228, 101), new Vector2(228, 106),
                new Vector2(228, 109), new Vector2(217, 110), new Vector2(108, 101), new Vector2(52, 100), new Vector2(42, 99), new Vector2(41, 89)
            });
            // Its 31 points all sit on the edges of the box x 387 to 821, y 604 to 633, so the
            // solid is about a 434 by 29 rectangle. The bottom edge tilts by one unit between
            // (821, 632) and (604, 633).
            verts[(int) ImageType.LevelExitGate] = new Vertices(new Vector2[] {new Vector2(387, 604), new Vector2(713, 604), new Vector2(768, 604), new Vector2(788, 604), new Vector2(799, 604), new Vector2(805, 604), new Vector2(809, 604), new Vector2(812, 604), new Vector2(815, 604),
                new Vector2(817, 604), new Vector2(819, 604), new Vector2(821, 604), new Vector2(821, 626), new Vector2(821, 630), new Vector2(821, 632), new Vector2(604, 633), new Vector2(495, 633),
                new Vector2(454, 633), new Vector2(433, 633), new Vector2(421, 633), new Vector2(413, 633), new Vector2(407, 633), new Vector2(403, 633), new Vector2(400, 633), new Vector2(397, 633),
                new Vector2(395, 633), new Vector2(393, 633), new Vector2(391, 633), new Vector2(389, 633), new Vector2(387, 633), new Vector2(387, 611)
            });
        }

        /// <summary>
        /// Fills two ring-shaped tube outlines, the cup and its flat parts, and the 178 boxes. It
        /// also calls the curve builders for the tube half circles, quarter circles and splines,
        /// and puts single Vertices objects into several slots.
        /// </summary>
        private static void Load3(Vertices[] verts) {
            // One polygon for a ring open at the top. From (389, 99) it follows the inner wall
            // down and round to (580, 98), crosses the wall's thickness at x 580, and follows the
            // outer wall back the other way to (342, 94). The gap therefore lies between x 389 and
            // 580. The inner wall reaches x 61 on the left and the outer wall x 45, about 16
            // apart.
            verts[(int) ImageType.BallTube] = new Vertices(new Vector2[] {new Vector2(368, 86), new Vector2(384, 86), new Vector2(387, 86), new Vector2(389, 86), new Vector2(389, 96), new Vector2(389, 99), new Vector2(363, 105), new Vector2(334, 115), new Vector2(310, 125),
                new Vector2(275, 143), new Vector2(248, 160),
                new Vector2(216, 184), new Vector2(201, 197), new Vector2(174, 224), new Vector2(154, 247), new Vector2(138, 268), new Vector2(121, 294), new Vector2(100, 334), new Vector2(88, 362),
                new Vector2(77, 395), new Vector2(67, 438), new Vector2(62, 475), new Vector2(61, 514), new Vector2(61, 535), new Vector2(64, 568), new Vector2(70, 602), new Vector2(77, 630),
                new Vector2(88, 663), new Vector2(98, 687), new Vector2(112, 715), new Vector2(132, 748), new Vector2(159, 784), new Vector2(176, 803), new Vector2(196, 823), new Vector2(224, 847),
                new Vector2(247, 864), new Vector2(279, 884), new Vector2(302, 896), new Vector2(332, 909), new Vector2(357, 918), new Vector2(390, 927), new Vector2(421, 933), new Vector2(457, 937),
                new Vector2(487, 938), new Vector2(515, 937), new Vector2(558, 932), new Vector2(594, 924), new Vector2(621, 916), new Vector2(657, 902), new Vector2(695, 883), new Vector2(731, 860),
                new Vector2(757, 840), new Vector2(774, 825), new Vector2(798, 801), new Vector2(814, 783), new Vector2(836, 754), new Vector2(855, 724), new Vector2(873, 689), new Vector2(886, 658),
                new Vector2(896, 627), new Vector2(903, 598), new Vector2(909, 561), new Vector2(911, 538), new Vector2(911, 489), new Vector2(908, 456), new Vector2(903, 427), new Vector2(894, 391),
                new Vector2(883, 359), new Vector2(870, 329), new Vector2(847, 287), new Vector2(826, 257), new Vector2(802, 228), new Vector2(775, 201), new Vector2(746, 176), new Vector2(721, 158),
                new Vector2(688, 138), new Vector2(653, 121), new Vector2(622, 109), new Vector2(584, 99), new Vector2(580, 98), new Vector2(580, 88), new Vector2(580, 86), new Vector2(602, 86), new Vector2(624, 92),
                new Vector2(661, 106), new Vector2(696, 123), new Vector2(728, 142), new Vector2(756, 162), new Vector2(780, 182), new Vector2(800, 201), new Vector2(823, 226), new Vector2(845, 254),
                new Vector2(866, 286), new Vector2(887, 326), new Vector2(899, 354), new Vector2(911, 390), new Vector2(921, 433), new Vector2(926, 470), new Vector2(928, 510), new Vector2(927, 542),
                new Vector2(923, 579), new Vector2(917, 611), new Vector2(909, 641), new Vector2(899, 670), new Vector2(889, 694), new Vector2(874, 724), new Vector2(860, 748), new Vector2(840, 777),
                new Vector2(818, 804), new Vector2(792, 831), new Vector2(765, 855), new Vector2(740, 874), new Vector2(714, 891), new Vector2(687, 906), new Vector2(659, 919), new Vector2(633, 929),
                new Vector2(601, 939), new Vector2(565, 947), new Vector2(529, 952), new Vector2(493, 954), new Vector2(455, 953), new Vector2(426, 950), new Vector2(387, 943), new Vector2(357, 935),
                new Vector2(328, 925), new Vector2(304, 915), new Vector2(272, 899), new Vector2(247, 884), new Vector2(221, 866), new Vector2(200, 849), new Vector2(180, 831), new Vector2(156, 806),
                new Vector2(132, 777), new Vector2(114, 751), new Vector2(98, 724), new Vector2(83, 694), new Vector2(69, 659), new Vector2(60, 630), new Vector2(53, 601), new Vector2(47, 563),
                new Vector2(45, 540), new Vector2(45, 487), new Vector2(47, 461), new Vector2(53, 423), new Vector2(62, 387), new Vector2(72, 357), new Vector2(84, 328), new Vector2(102, 293),
                new Vector2(120, 264), new Vector2(144, 232), new Vector2(170, 203), new Vector2(192, 182), new Vector2(220, 159), new Vector2(252, 137), new Vector2(276, 123), new Vector2(311, 106),
                new Vector2(342, 94)
            });
            // The same construction as BallTube on a smaller ring. The inner wall runs from (212,
            // 99) round to (401, 100), and the outer wall returns to (198, 87). That leaves the
            // top open between x 212 and 401; the inner wall bottoms out at y 575 and the outer at
            // y 591.
            verts[(int) ImageType.BallPath] = new Vertices(new Vector2[] {new Vector2(211, 82), new Vector2(212, 92), new Vector2(212, 97), new Vector2(212, 99), new Vector2(185, 112), new Vector2(160, 128), new Vector2(136, 148), new Vector2(118, 167), new Vector2(103, 187),
                new Vector2(89, 209), new Vector2(77, 234), new Vector2(69, 256), new Vector2(64, 275), new Vector2(60, 298), new Vector2(59, 329), new Vector2(60, 356), new Vector2(64, 381), new Vector2(74, 414),
                new Vector2(87, 444), new Vector2(100, 466), new Vector2(115, 486), new Vector2(136, 508), new Vector2(157, 526), new Vector2(179, 541), new Vector2(206, 555), new Vector2(233, 565),
                new Vector2(256, 571), new Vector2(281, 575), new Vector2(325, 575), new Vector2(356, 571), new Vector2(373, 567), new Vector2(399, 558), new Vector2(420, 548), new Vector2(439, 537),
                new Vector2(455, 526),
                new Vector2(475, 509), new Vector2(494, 489), new Vector2(511, 467), new Vector2(526, 442), new Vector2(536, 420), new Vector2(543, 400), new Vector2(551, 365), new Vector2(553, 350),
                new Vector2(553, 310), new Vector2(551, 291), new Vector2(544, 259), new Vector2(536, 236), new Vector2(521, 206), new Vector2(505, 181), new Vector2(493, 166), new Vector2(467, 140),
                new Vector2(446, 124), new Vector2(425, 111), new Vector2(407, 103), new Vector2(401, 100), new Vector2(401, 87), new Vector2(401, 84), new Vector2(404, 83), new Vector2(426, 93),
                new Vector2(444, 103), new Vector2(462, 115), new Vector2(484, 133), new Vector2(503, 152), new Vector2(519, 172), new Vector2(530, 188), new Vector2(538, 206), new Vector2(544, 213),
                new Vector2(556, 243), new Vector2(564, 272), new Vector2(568, 296), new Vector2(569, 329), new Vector2(569, 346), new Vector2(567, 367), new Vector2(563, 388), new Vector2(556, 413),
                new Vector2(546, 438), new Vector2(532, 465), new Vector2(513, 492), new Vector2(501, 506), new Vector2(485, 522), new Vector2(466, 538), new Vector2(443, 554), new Vector2(416, 568),
                new Vector2(400, 575), new Vector2(379, 582), new Vector2(347, 589), new Vector2(332, 591), new Vector2(286, 591), new Vector2(265, 589), new Vector2(237, 583), new Vector2(212, 575),
                new Vector2(191, 566), new Vector2(169, 554), new Vector2(151, 542), new Vector2(131, 526), new Vector2(111, 506), new Vector2(92, 483), new Vector2(76, 458), new Vector2(64, 433),
                new Vector2(50, 394), new Vector2(44, 360), new Vector2(43, 327), new Vector2(44, 299), new Vector2(48, 272), new Vector2(53, 253), new Vector2(61, 230), new Vector2(73, 204),
                new Vector2(86, 182), new Vector2(106, 156), new Vector2(125, 136), new Vector2(142, 121), new Vector2(160, 108), new Vector2(180, 96), new Vector2(198, 87)
            });

            // 400 by 20, centred: half extents 200 and 10.
            verts[(int) ImageType.BoxCupFlipped] = new Vertices(new Vector2[] {new Vector2(-200, -10), new Vector2(200, -10), new Vector2(200, 10), new Vector2(-200, 10)});
            // 170 by 20, centred: half extents 85 and 10.
            verts[(int) ImageType.BoxCupFlippedWall] = new Vertices(new Vector2[] {new Vector2(-85, -10), new Vector2(85, -10), new Vector2(85, 10), new Vector2(-85, 10)});
            // Starts and ends at (102, 76). The shape is a rounded upside-down L. The top bar runs
            // from x 41 to 483 between y 76 and 99 and curls down at its right end to y 140. The
            // left leg is 22 wide (x 41 to 63) and runs down to y 339.
            verts[(int) ImageType.BoxCup] = new Vertices(new Vector2[] {new Vector2(102, 76), new Vector2(346, 76), new Vector2(407, 76), new Vector2(419, 76), new Vector2(429, 78), new Vector2(441, 82), new Vector2(452, 88), new Vector2(461, 95),
                new Vector2(472, 108), new Vector2(478, 119), new Vector2(483, 136), new Vector2(483, 140), new Vector2(465, 140), new Vector2(462, 140), new Vector2(457, 128), new Vector2(451, 118), new Vector2(441, 108), new Vector2(433, 103), new Vector2(421, 99), new Vector2(177, 99), new Vector2(116, 99),
                new Vector2(104, 99), new Vector2(95, 101), new Vector2(84, 107), new Vector2(74, 116), new Vector2(69, 123), new Vector2(64, 135), new Vector2(63, 306), new Vector2(63, 323), new Vector2(63, 330), new Vector2(63, 334), new Vector2(63, 336), new Vector2(63, 338), new Vector2(51, 339), new Vector2(45, 339), new Vector2(42, 339), new Vector2(41, 234), new Vector2(41, 155), new Vector2(41, 140), new Vector2(43, 128), new Vector2(46, 119), new Vector2(52, 108), new Vector2(59, 99), new Vector2(72, 88), new Vector2(85, 81), new Vector2(102, 76)
            });
            // A 178 square centred on the origin, half extents 89.
            verts[(int) ImageType.Box178x178] = new Vertices(new Vector2[] {new Vector2(-89, -89), new Vector2(89, -89.00001f), new Vector2(89, 89.00001f), new Vector2(-89, 89)});
            // B, C and D, and later the Platform_178_178 slots in Load9, get this same object
            // rather than copies. Moving or scaling it through any one of these types changes all
            // of them.
            verts[(int) ImageType.Box178x178B] = verts[(int) ImageType.Box178x178];
            verts[(int) ImageType.Box178x178C] = verts[(int) ImageType.Box178x178];
            verts[(int) ImageType.Box178x178D] = verts[(int) ImageType.Box178x178];

            // These builders draw shapes on a unit grid, scale them by 178, and shift them by
            // fixed amounts. None of them applies PerspectiveFinder's offset, unlike the sector
            // and corner builders used in Load9.
            verts[(int) ImageType.TubeHalfCircle2] = MakeHalfCircle2();
            verts[(int) ImageType.TubeHalfCircle1] = MakeHalfCircle1();

            verts[(int) ImageType.QuarterCircle1] = MakeQuarterCircle1();
            verts[(int) ImageType.QuarterCircle2] = MakeQuarterCircle2();
            verts[(int) ImageType.QuarterCircle3] = MakeQuarterCircle3();
            verts[(int) ImageType.QuarterCircle4] = MakeQuarterCircle4();
            // Each B variant shares its plain variant's object, so the two types cannot be given
            // different outlines without building a second one.
            verts[(int) ImageType.QuarterCircle1B] = verts[(int) ImageType.QuarterCircle1];
            verts[(int) ImageType.QuarterCircle2B] = verts[(int) ImageType.QuarterCircle2];
            verts[(int) ImageType.QuarterCircle3B] = verts[(int) ImageType.QuarterCircle3];
            verts[(int) ImageType.QuarterCircle4B] = verts[(int) ImageType.QuarterCircle4];

            // Each spline builder returns a new object on every call, so these six slots hold
            // distinct outlines.
            verts[(int) ImageType.Spline1] = MakeSpline1();
            verts[(int) ImageType.Spline2] = MakeSpline2();
            verts[(int) ImageType.Spline3] = MakeSpline3();
            verts[(int) ImageType.Spline4] = MakeSpline4();
            verts[(int) ImageType.SplineP75_2] = MakeSplineP75_2();
            verts[(int) ImageType.SplineP75_1] = MakeSplineP75_1();
        }

        /// <summary>
        /// Literal outlines for the Level2 wheel, base and two tube pieces, all in positive
        /// coordinates away from the origin.
        /// </summary>
        private static void Load4(Vertices[] verts) {
            // A thick curved band. The inner edge runs from (427, 283) round the left and bottom
            // to (620, 452). The outer edge runs from (798, 451) back round the bottom and left to
            // (393, 107). Straight ends near x 475 at the top and y 451 on the right join the two
            // edges.
            verts[(int) ImageType.Level2Wheel] = new Vertices(new Vector2[] {new Vector2(414, 105), new Vector2(460, 105), new Vector2(468, 105), new Vector2(472, 105), new Vector2(474, 105), new Vector2(475, 194), new Vector2(475, 239), new Vector2(475, 256), new Vector2(475, 264), new Vector2(475, 269), new Vector2(475, 273), new Vector2(475, 276), new Vector2(475, 278), new Vector2(475, 280), new Vector2(475, 282), new Vector2(427, 283), new Vector2(407, 286), new Vector2(383, 293), new Vector2(357, 305), new Vector2(335, 320), new Vector2(316, 338), new Vector2(301, 356), new Vector2(292, 370), new Vector2(283, 388), new Vector2(275, 411), new Vector2(271, 431), new Vector2(269, 455), new Vector2(270, 477), new Vector2(273, 496), new Vector2(280, 519), new Vector2(288, 537), new Vector2(303, 561), new Vector2(312, 572), new Vector2(328, 588), new Vector2(346, 602), new Vector2(361, 611), new Vector2(381, 620), new Vector2(404, 627), new Vector2(431, 631), new Vector2(462, 631), new Vector2(487, 627), new Vector2(512, 619), new Vector2(529, 611), new Vector2(548, 599), new Vector2(568, 582), new Vector2(584, 564), new Vector2(598, 543), new Vector2(606, 527), new Vector2(613, 508), new Vector2(618, 486), new Vector2(620, 455), new Vector2(620, 452), new Vector2(710, 451), new Vector2(755, 451), new Vector2(772, 451)
                , new Vector2(780, 451), new Vector2(785, 451), new Vector2(789, 451), new Vector2(792, 451), new Vector2(794, 451), new Vector2(796, 451), new Vector2(798, 451), new Vector2(797, 489), new Vector2(794, 517), new Vector2(790, 539), new Vector2(784, 562), new Vector2(776, 586), new Vector2(765, 612), new Vector2(749, 642), new Vector2(728, 673),
                new Vector2(708, 697), new Vector2(686, 719), new Vector2(666, 736), new Vector2(644, 752), new Vector2(621, 766), new Vector2(595, 779), new Vector2(571, 789), new Vector2(542, 798), new Vector2(510, 805), new Vector2(475, 809), new Vector2(435, 809), new Vector2(410, 808), new Vector2(383, 805), new Vector2(357, 800), new Vector2(317, 788), new Vector2(293, 778), new Vector2(269, 766), new Vector2(243, 750), new Vector2(215, 729), new Vector2(194, 710), new Vector2(171, 685), new Vector2(152, 660), new Vector2(134, 631), new Vector2(121, 605), new Vector2(112, 583), new Vector2(103, 555), new Vector2(96, 524), new Vector2(92, 493), new Vector2(92, 435), new Vector2(94, 408), new Vector2(100, 373), new Vector2(107, 347), new Vector2(117, 319), new Vector2(129, 293), new Vector2(143, 268), new Vector2(160, 243), new Vector2(178, 221), new Vector2(194, 204), new Vector2(216, 184), new Vector2(244, 163), new Vector2(272, 146), new Vector2(301, 132), new Vector2(334, 120), new Vector2(364, 112), new Vector2(393, 107)
            });
            // A bar from x 89 to 1076 and y 114 to 291. Its right end drops through a slanted edge
            // to a foot at y 382 between x 930 and 984.
            verts[(int) ImageType.Level2Base] = new Vertices(new Vector2[] {new Vector2(89, 114), new Vector2(830, 114), new Vector2(954, 114), new Vector2(1000, 114), new Vector2(1023, 114), new Vector2(1037, 114), new Vector2(1046, 114), new Vector2(1052, 114), new Vector2(1057, 114), new Vector2(1061, 114), new Vector2(1064, 114), new Vector2(1067, 114), new Vector2(1069, 114), new Vector2(1071, 114), new Vector2(1073, 114), new Vector2(1075, 114), new Vector2(1076, 204), new Vector2(1076, 250), new Vector2(1076, 267), new Vector2(1076, 276), new Vector2(1076, 282), new Vector2(1076, 286), new Vector2(1076, 289), new Vector2(1073, 294), new Vector2(984, 376), new Vector2(977, 382), new Vector2(941, 382), new Vector2(935, 382), new Vector2(932, 382), new Vector2(930, 382), new Vector2(930, 313), new Vector2(930, 301), new Vector2(930, 296), new Vector2(930, 293), new Vector2(929, 291), new Vector2(299, 291), new Vector2(193, 291), new Vector2(153, 291), new Vector2(133, 291), new Vector2(121, 291), new Vector2(113, 291), new Vector2(108, 291), new Vector2(104, 291), new Vector2(101, 291), new Vector2(98, 291), new Vector2(96, 291), new Vector2(94, 291), new Vector2(92, 291), new Vector2(90, 291), new Vector2(89, 202)
            });
            // An L-shaped tube piece. The upper arm runs right to x 714 between y 102 and about
            // 279. The left arm runs down to y 912 between x 89 and 266. A rounded corner joins
            // the two arms on both the inner and outer side.
            verts[(int) ImageType.Level2TubeMid] = new Vertices(new Vector2[] {new Vector2(411, 102), new Vector2(527, 102), new Vector2(550, 102), new Vector2(571, 104), new Vector2(593, 109), new Vector2(608, 116), new Vector2(628, 130), new Vector2(690, 217), new Vector2(704, 238), new Vector2(709, 249), new Vector2(713, 262), new Vector2(714, 271), new Vector2(714, 276), new Vector2(714, 278), new Vector2(471, 279), new Vector2(424, 280), new Vector2(404, 283), new Vector2(380, 290), new Vector2(354, 302), new Vector2(332, 317), new Vector2(313, 335), new Vector2(298, 353), new Vector2(289, 367), new Vector2(280, 385), new Vector2(272, 408), new Vector2(268, 428), new Vector2(266, 452), new Vector2(266, 798), new Vector2(266, 856), new Vector2(266, 878), new Vector2(266, 889), new Vector2(266, 895), new Vector2(266, 899), new Vector2(266, 902), new Vector2(266, 905), new Vector2(266, 907), new Vector2(266, 909), new Vector2(266, 911), new Vector2(177, 912), new Vector2(132, 912), new Vector2(115, 912), new Vector2(107, 912), new Vector2(102, 912), new Vector2(98, 912), new Vector2(95, 912), new Vector2(93, 912), new Vector2(91, 912), new Vector2(89, 912), new Vector2(89, 537), new Vector2(89, 443), new Vector2(89, 427), new Vector2(92, 397), new Vector2(97, 370), new Vector2(104, 344), new Vector2(114, 316), new Vector2(126, 290), new Vector2(140, 265), new Vector2(157, 240), new Vector2(175, 218), new Vector2(191, 201), new Vector2(213, 181), new Vector2(241, 160), new Vector2(269, 143), new Vector2(298, 129), new Vector2(331, 117), new Vector2(361, 109), new Vector2(390, 104)
            });
            // Spans x 84 to 276 and y 56 to 647. It is narrow at the top, where (98, 107) to (177,
            // 61) slopes up to the first point. It widens into a rounded bottom between y 444 and
            // 647.
            verts[(int) ImageType.Level2TubeTop] = new Vertices(new Vector2[] {new Vector2(186, 56), new Vector2(229, 56), new Vector2(237, 56), new Vector2(240, 56), new Vector2(242, 56), new Vector2(243, 158), new Vector2(243, 169), new Vector2(243, 174), new Vector2(243, 177), new Vector2(258, 192), new Vector2(268, 203), new Vector2(272, 207), new Vector2(275, 210), new Vector2(276, 213),
                new Vector2(245, 348), new Vector2(244, 365), new Vector2(244, 374), new Vector2(247, 386), new Vector2(260, 404), new Vector2(265, 413), new Vector2(270, 429), new Vector2(272, 444), new Vector2(272, 535), new Vector2(272, 553), new Vector2(269, 573), new Vector2(264, 588), new Vector2(255, 605), new Vector2(249, 613), new Vector2(236, 626), new Vector2(227, 633),
                new Vector2(212, 641), new Vector2(195, 646), new Vector2(176, 647), new Vector2(166, 647), new Vector2(152, 644), new Vector2(139, 639), new Vector2(127, 632), new Vector2(118, 625), new Vector2(108, 615), new Vector2(98, 601), new Vector2(92, 589), new Vector2(85, 566), new Vector2(84, 532), new Vector2(84, 507), new Vector2(86, 498), new Vector2(92, 488),
                new Vector2(105, 478), new Vector2(113, 470), new Vector2(119, 462), new Vector2(124, 451), new Vector2(127, 439), new Vector2(127, 426), new Vector2(125, 415), new Vector2(121, 405), new Vector2(116, 397), new Vector2(98, 381), new Vector2(91, 374), new Vector2(86, 365), new Vector2(84, 359), new Vector2(84, 338), new Vector2(131, 187), new Vector2(139, 161), new Vector2(139, 124), new Vector2(139, 118), new Vector2(139, 115), new Vector2(138, 113), new Vector2(107, 113), new Vector2(102, 113), new Vector2(99, 113), new Vector2(98, 109), new Vector2(98, 107), new Vector2(177, 61)
            });
        }

        /// <summary>
        /// Literal outlines for level five. Level5Frame encloses a hollow inside a single polygon
        /// by way of a thin slit.
        /// </summary>
        private static void Load5(Vertices[] verts) {
            // Spans x 45 to 833 and y 211 to 1295. The left edge runs straight at x 45 from y 1295
            // up to 429, and the bottom edge at y 1295 runs from x 46 to 403.
            verts[(int) ImageType.Level5Dispenser] = new Vertices(new Vector2[] {new Vector2(213, 211), new Vector2(219, 212), new Vector2(223, 215), new Vector2(226, 222), new Vector2(226, 382), new Vector2(226, 422), new Vector2(228, 439), new Vector2(233, 458), new Vector2(241, 479), new Vector2(250, 496), new Vector2(260, 511), new Vector2(269, 522), new Vector2(283, 536), new Vector2(303, 552), new Vector2(318, 561), new Vector2(337, 570), new Vector2(358, 577), new Vector2(378, 581), new Vector2(403, 582), new Vector2(418, 582), new Vector2(437, 579), new Vector2(461, 572), new Vector2(489, 559), new Vector2(507, 547), new Vector2(609, 447), new Vector2(638, 419), new Vector2(646, 411), new Vector2(650, 407), new Vector2(653, 404), new Vector2(788, 404), new Vector2(810, 404), new Vector2(818, 404), new Vector2(822, 404), new Vector2(825, 404), new Vector2(827, 404), new Vector2(829, 404), new Vector2(831, 404), new Vector2(833, 404), new Vector2(628, 610), new Vector2(586, 652), new Vector2(575, 664), new Vector2(567, 676), new Vector2(558, 695), new Vector2(553, 712), new Vector2(551, 725), new Vector2(551, 749), new Vector2(554, 760), new Vector2(584, 826), new Vector2(590, 835), new Vector2(595, 849), new Vector2(611, 879), new Vector2(620, 900), new Vector2(621, 906), new Vector2(620, 910), new Vector2(616, 910), new Vector2(608, 901), new Vector2(581, 878), new Vector2(559, 862), new Vector2(538, 851), new Vector2(516, 843), new Vector2(487, 836), new Vector2(455, 832), new Vector2(432, 832), new Vector2(411, 834), new Vector2(390, 838), new Vector2(364, 846), new Vector2(345, 854), new Vector2(325, 865), new Vector2(306, 878), new Vector2(284, 897), new Vector2(275, 907), new Vector2(264, 928), new Vector2(256, 950), new Vector2(251, 974), new Vector2(250, 993), new Vector2(250, 1003), new Vector2(255, 1026), new Vector2(261, 1040), new Vector2(267, 1051), new Vector2(274, 1060), new Vector2(289, 1075), new Vector2(305, 1087), new Vector2(333, 1102), new Vector2(352, 1109), new Vector2(380, 1115), new Vector2(400, 1116), new Vector2(403, 1116), new Vector2(403, 1251), new Vector2(403, 1274), new Vector2(403, 1283), new Vector2(403, 1287), new Vector2(403, 1290), new Vector2(403, 1292), new Vector2(403, 1294), new Vector2(224, 1295), new Vector2(134, 1295), new Vector2(100, 1295), new Vector2(83, 1295), new Vector2(73, 1295), new Vector2(66, 1295), new Vector2(61, 1295), new Vector2(57, 1295), new Vector2(54, 1295), new Vector2(52, 1295), new Vector2(50, 1295), new Vector2(48, 1295), new Vector2(46, 1295), new Vector2(45, 859), new Vector2(45, 641), new Vector2(45, 531), new Vector2(45, 490), new Vector2(45, 469), new Vector2(45, 454), new Vector2(45, 445), new Vector2(45, 438), new Vector2(45, 433), new Vector2(45, 429), new Vector2(107, 325), new Vector2(118, 303), new Vector2(152, 264), new Vector2(168, 246),
                new Vector2(198, 221)
            });
            // A round body from x 115 to 621 and y 85 to 630. It ends in a base edge at y 617 that
            // reaches left to x 46 and returns up the left side through (78, 584).
            verts[(int) ImageType.Level5BallHolder] = new Vertices(new Vector2[] {new Vector2(346, 85), new Vector2(372, 86), new Vector2(390, 88), new Vector2(419, 94), new Vector2(444, 102), new Vector2(463, 110), new Vector2(488, 123), new Vector2(508, 136), new Vector2(527, 151), new Vector2(543, 166), new Vector2(561, 186), new Vector2(577, 208), new Vector2(588, 226), new Vector2(601, 253), new Vector2(609, 275), new Vector2(615, 297), new Vector2(620, 327), new Vector2(621, 359), new Vector2(621, 376), new Vector2(619, 397), new Vector2(613, 427), new Vector2(604, 455), new Vector2(595, 476), new Vector2(580,
                503), new Vector2(563, 527), new Vector2(553, 539), new Vector2(532, 560), new Vector2(510, 578), new Vector2(489, 592), new Vector2(460, 607), new Vector2(440, 615), new Vector2(413, 623), new Vector2(386, 628), new Vector2(366, 630), new Vector2(338, 630), new Vector2(320, 629), new Vector2(294, 625), new Vector2(270, 619), new Vector2(242, 608), new Vector2(237, 606), new Vector2(224, 617), new Vector2(91, 617), new Vector2(69, 617), new Vector2(61, 617), new Vector2(57, 617), new Vector2(54, 617), new Vector2(52, 617), new Vector2(50, 617),
                new Vector2(48, 617), new Vector2(46, 617), new Vector2(78, 584), new Vector2(92, 565), new Vector2(103, 547), new Vector2(113, 481), new Vector2(117, 445), new Vector2(115, 384), new Vector2(115, 336), new Vector2(122, 263), new Vector2(136, 220), new Vector2(146, 194), new Vector2(153, 179), new Vector2(165, 161), new Vector2(181, 144), new Vector2(190, 136), new Vector2(217, 119), new Vector2(239, 108), new Vector2(269, 97), new Vector2(302, 89), new Vector2(326, 86)
            });
            // Outer box x 12 to 1003, y 12 to 991. The top edge stops at x 572, goes down x 573 to
            // y 74, traces the inner hollow round, and comes back up x 576 from y 246 to the top
            // edge. That 3-wide slit between x 573 and 576 lets one simple polygon, which cannot
            // hold a hole, go round the hollow.
            verts[(int) ImageType.Level5Frame] = new Vertices(new Vector2[] {new Vector2(12, 12), new Vector2(433, 12), new Vector2(504, 12), new Vector2(530, 12), new Vector2(543, 12), new Vector2(551, 12), new Vector2(556, 12), new Vector2(560, 12), new Vector2(563, 12), new Vector2(566, 12), new Vector2(568, 12), new Vector2(570, 12), new Vector2(572, 12), new Vector2(573, 44), new Vector2(573, 60), new Vector2(573, 66), new Vector2(573, 70), new Vector2(573, 72), new Vector2(573, 74), new Vector2(546, 75), new Vector2(516, 79), new Vector2(479, 87), new Vector2(440, 99), new Vector2(402, 115), new Vector2(365, 135), new Vector2(338, 153), new Vector2(318, 168), new Vector2(293, 190), new Vector2(265, 219), new Vector2(243, 246), new Vector2(220, 280), new Vector2(208, 301), new Vector2(191, 337), new Vector2(180, 367), new Vector2(172, 394), new Vector2(164, 432), new Vector2(160, 465), new Vector2(159, 477), new Vector2(159, 484),
                new Vector2(364, 840), new Vector2(379, 866), new Vector2(385, 876), new Vector2(387, 879), new Vector2(416, 893), new Vector2(449, 906), new Vector2(488, 917), new Vector2(511, 922), new Vector2(538, 926), new Vector2(570, 928), new Vector2(605, 927), new Vector2(624, 926), new Vector2(655, 921), new Vector2(683, 914), new Vector2(707, 906), new Vector2(735, 894), new Vector2(759, 881), new Vector2(788, 862), new Vector2(817, 838), new Vector2(836, 819), new Vector2(855, 797), new Vector2(873, 772), new Vector2(889, 745), new Vector2(901, 720), new Vector2(912, 690), new Vector2(921, 656), new Vector2(925, 633), new Vector2(927, 611), new Vector2(927, 593),
                new Vector2(778, 333), new Vector2(760, 302), new Vector2(753, 290), new Vector2(751, 287), new Vector2(718, 271), new Vector2(688, 260), new Vector2(657, 252), new Vector2(627, 247), new Vector2(585, 246), new Vector2(580, 246), new Vector2(578, 246), new Vector2(576, 73), new Vector2(576, 42), new Vector2(576, 30), new Vector2(576, 24), new Vector2(576, 20), new Vector2(576, 17), new Vector2(576, 15), new Vector2(576, 13),
                new Vector2(790, 12), new Vector2(897, 12), new Vector2(937, 12), new Vector2(957, 12), new Vector2(969, 12), new Vector2(977, 12), new Vector2(983, 12), new Vector2(987, 12), new Vector2(990, 12), new Vector2(993, 12), new Vector2(995, 12), new Vector2(997, 12), new Vector2(999, 12), new Vector2(1001, 12), new Vector2(1003, 12),
                new Vector2(1003, 747), new Vector2(1003, 870), new Vector2(1003, 916), new Vector2(1003, 939), new Vector2(1003, 953), new Vector2(1003, 962), new Vector2(1003, 968), new Vector2(1003, 973), new Vector2(1003, 977), new Vector2(1003, 980), new Vector2(1003, 983), new Vector2(1003, 985), new Vector2(1003, 987), new Vector2(1003, 989), new Vector2(1003, 991),
                new Vector2(259, 991), new Vector2(135, 991), new Vector2(88, 991), new Vector2(65, 991), new Vector2(51, 991), new Vector2(42, 991), new Vector2(36, 991), new Vector2(31, 991), new Vector2(27, 991), new Vector2(24, 991), new Vector2(21, 991), new Vector2(19, 991), new Vector2(17, 991), new Vector2(15, 991), new Vector2(13, 991), new Vector2(12, 501)
            });
            // Spans x 22 to 2025 and y 10 to 1854. A post at x 1277 to 1294 rises to y 10, and a
            // long slope runs down from (1436, 301) to (2024, 1491).
            verts[(int) ImageType.Level5Ramp] = new Vertices(new Vector2[] {new Vector2(1277, 10), new Vector2(1290, 10), new Vector2(1293, 10), new Vector2(1294, 106), new Vector2(1294, 117), new Vector2(1297, 129), new Vector2(1309, 147), new Vector2(1423, 282), new Vector2(1436, 301), new Vector2(2004, 1450), new Vector2(2024, 1491),
                new Vector2(2025, 1673), new Vector2(2025, 1764), new Vector2(2025, 1798), new Vector2(2025, 1815), new Vector2(2025, 1825), new Vector2(2025, 1832), new Vector2(2025, 1837), new Vector2(2025, 1841), new Vector2(2025, 1844), new Vector2(2025, 1847), new Vector2(2025, 1849), new Vector2(2025, 1851), new Vector2(2025, 1853),
                new Vector2(1736, 1854), new Vector2(1590, 1854), new Vector2(1535, 1854), new Vector2(1507, 1854), new Vector2(1491, 1854), new Vector2(1480, 1854), new Vector2(1472, 1854), new Vector2(1466, 1854), new Vector2(1461, 1854), new Vector2(1457, 1854), new Vector2(1454, 1854), new Vector2(1451, 1854), new Vector2(1448, 1853),
                new Vector2(936, 1145), new Vector2(902, 1098), new Vector2(870, 1060), new Vector2(850, 1039), new Vector2(333, 618), new Vector2(275, 571), new Vector2(193, 508), new Vector2(144, 472), new Vector2(133, 464), new Vector2(124, 460), new Vector2(108, 458), new Vector2(43, 458), new Vector2(32, 458), new Vector2(27, 458), new Vector2(24, 458), new Vector2(22, 458), new Vector2(22, 445), new Vector2(22, 442),
                new Vector2(964, 442), new Vector2(1121, 442), new Vector2(1180, 442), new Vector2(1210, 442), new Vector2(1227, 442), new Vector2(1238, 442), new Vector2(1246, 442), new Vector2(1252, 442), new Vector2(1257, 442), new Vector2(1261, 442), new Vector2(1264, 442), new Vector2(1267, 442), new Vector2(1269, 442), new Vector2(1271, 442), new Vector2(1273, 442), new Vector2(1275, 442), new Vector2(1277, 441), new Vector2(1277, 117)
            });
        }

        /// <summary>
        /// Holds one literal outline, given about the origin rather than in positive coordinates.
        /// </summary>
        private static void Load6(Vertices[] verts) {
            // Outer box x -770.55 to 773.45, y -769.69 to 774.31. As in Level5Frame, the outline
            // enters an inner hollow through a gap 14 wide, between x 131.45 and 145.45, that
            // opens on the top edge. The hollow's curved wall reaches x -382.55 on the left and x
            // 431.45 on the right.
            verts[(int) ImageType.Level6BottomLeft] = new Vertices(new Vector2[] {new Vector2(-770.55f, -769.6873f), new Vector2(-93.54999f, -769.6873f), new Vector2(19.45001f, -769.6873f), new Vector2(62.45001f, -769.6873f), new Vector2(83.45001f, -769.6873f), new Vector2(96.45001f, -769.6873f), new Vector2(104.45f, -769.6873f), new Vector2(110.45f, -769.6873f), new Vector2(114.45f, -769.6873f), new Vector2(117.45f, -769.6873f), new Vector2(120.45f, -769.6873f), new Vector2(123.45f, -769.6873f), new Vector2(125.45f, -769.6873f), new Vector2(127.45f, -769.6873f), new Vector2(129.45f, -769.6873f), new Vector2(131.45f, -769.6873f), new Vector2(131.45f, -268.6873f), new Vector2(131.45f, -184.6873f), new Vector2(131.45f, -153.6873f), new Vector2(131.45f, -137.6873f), new Vector2(131.45f, -128.6873f), new Vector2(131.45f, -122.6873f), new Vector2(131.45f, -117.6873f), new Vector2(131.45f, -114.6873f), new Vector2(131.45f, -111.6873f), new Vector2(131.45f, -109.6873f), new Vector2(131.45f, -107.6873f), new Vector2(131.45f, -105.6873f), new Vector2(131.45f, -103.6873f), new Vector2(29.45001f, -102.6873f), new Vector2(-21.54999f, -102.6873f), new Vector2(-40.54999f, -102.6873f), new Vector2(-50.54999f, -102.6873f), new Vector2(-56.54999f, -102.6873f), new Vector2(-60.54999f, -102.6873f), new Vector2(-63.54999f, -102.6873f), new Vector2(-65.54999f, -102.6873f), new Vector2(-67.54999f, -102.6873f), new Vector2(-69.54999f, -102.6873f), new Vector2(-70.54999f, -111.6873f), new Vector2(-70.54999f, -116.6873f), new Vector2(-56.54999f, -127.6873f), new Vector2(-44.54999f, -138.6873f), new Vector2(-32.54999f,
                -152.6873f), new Vector2(-12.54999f, -183.6873f), new Vector2(-6.549988f, -209.6873f), new Vector2(-4.549988f, -222.6873f), new Vector2(-4.549988f, -252.6873f), new Vector2(-6.549988f, -266.6873f), new Vector2(-12.54999f, -287.6873f), new Vector2(-22.54999f, -308.6873f), new Vector2(-35.54999f, -327.6873f), new Vector2(-46.54999f, -339.6873f), new Vector2(-60.54999f, -351.6873f), new Vector2(-75.54999f, -361.6873f), new Vector2(-101.55f, -372.6873f), new Vector2(-103.55f, -375.6873f), new Vector2(-123.55f, -378.6873f), new Vector2(-145.55f, -378.6873f), new Vector2(-170.55f, -375.6873f), new Vector2(-186.55f, -371.6873f), new Vector2(-207.55f, -363.6873f), new Vector2(-226.55f, -353.6873f), new Vector2(-242.55f, -341.6873f), new Vector2(-269.55f, -315.6873f), new Vector2(-294.55f, -287.6873f), new Vector2(-309.55f, -267.6873f), new Vector2(-321.55f, -249.6873f), new Vector2(-334.55f, -226.6873f), new Vector2(-350.55f, -193.6873f), new Vector2(-361.55f, -165.6873f), new Vector2(-373.55f, -123.6873f), new Vector2(-379.55f, -90.68726f), new Vector2(-382.55f, -57.68726f), new Vector2(-382.55f, -11.68726f), new Vector2(-379.55f, 22.31274f), new Vector2(-373.55f, 55.31274f), new Vector2(-366.55f, 82.31274f), new Vector2(-355.55f, 114.3127f), new Vector2(-344.55f, 140.3127f), new Vector2(-328.55f, 170.3127f), new Vector2(-315.55f, 191.3127f), new Vector2(-300.55f, 212.3127f), new Vector2(-282.55f, 234.3127f), new Vector2(-257.55f, 260.3127f), new Vector2(-226.55f, 287.3127f), new Vector2(-192.55f, 311.3127f), new Vector2(-174.55f, 322.3127f), new Vector2(-140.55f, 339.3127f), new Vector2(-112.55f, 350.3127f), new Vector2(-76.54999f, 361.3127f), new Vector2(-49.54999f, 367.3127f), new Vector2(-12.54999f, 372.3127f), new Vector2(25.45001f, 373.3127f), new Vector2(48.45001f, 373.3127f), new Vector2(96.45001f, 367.3127f), new Vector2(121.45f, 362.3127f), new Vector2(161.45f, 350.3127f), new Vector2(193.45f, 337.3127f), new Vector2(224.45f, 321.3127f), new Vector2(259.45f, 299.3127f), new Vector2(287.45f, 277.3127f), new Vector2(306.45f, 260.3127f), new Vector2(324.45f, 242.3127f), new Vector2(352.45f, 208.3127f), new Vector2(369.45f, 183.3127f), new Vector2(384.45f, 157.3127f), new Vector2(398.45f, 128.3127f), new Vector2(407.45f, 106.3127f), new Vector2(415.45f, 82.31274f), new Vector2(426.45f, 35.31274f), new Vector2(431.45f, -6.687256f), new Vector2(431.45f, -55.68726f), new Vector2(426.45f, -102.6873f), new Vector2(420.45f, -130.6873f), new Vector2(412.45f, -158.6873f), new Vector2(402.45f, -186.6873f), new Vector2(392.45f, -209.6873f), new Vector2(381.45f, -230.6873f), new Vector2(367.45f, -253.6873f), new Vector2(349.45f, -271.6873f),
                new Vector2(337.45f, -279.6873f), new Vector2(325.45f, -284.6873f), new Vector2(313.45f, -287.6873f), new Vector2(299.45f, -288.6873f), new Vector2(287.45f, -287.6873f), new Vector2(275.45f, -284.6873f), new Vector2(263.45f, -279.6873f), new Vector2(251.45f, -271.6873f), new Vector2(239.45f, -259.6873f), new Vector2(232.45f, -250.6873f), new Vector2(225.45f, -236.6873f), new Vector2(223.45f, -230.6873f), new Vector2(222.45f, -184.6873f), new Vector2(220.45f, -143.6873f), new Vector2(216.45f, -109.6873f), new Vector2(208.45f, -72.68726f), new Vector2(196.45f, -37.68726f), new Vector2(180.45f, -3.687256f), new Vector2(164.45f, 22.31274f), new Vector2(149.45f, 43.31274f), new Vector2(111.45f, 44.31274f), new Vector2(92.45001f, 44.31274f), new Vector2(85.45001f, 44.31274f), new Vector2(81.45001f, 44.31274f), new Vector2(79.45001f, 44.31274f), new Vector2(77.45001f, 44.31274f), new Vector2(75.45001f, 44.31274f), new Vector2(73.45001f, 44.31274f), new Vector2(100.45f, 15.31274f), new Vector2(121.45f, -11.68726f), new Vector2(134.45f, -31.68726f), new Vector2(143.45f, -47.68726f), new Vector2(145.45f, -51.68726f), new Vector2(145.45f, -590.6873f), new Vector2(145.45f, -680.6873f), new Vector2(145.45f, -714.6873f), new Vector2(145.45f, -731.6873f), new Vector2(145.45f, -741.6873f), new Vector2(145.45f, -748.6873f), new Vector2(145.45f, -753.6873f), new Vector2(145.45f, -757.6873f), new Vector2(145.45f, -760.6873f), new Vector2(145.45f, -762.6873f), new Vector2(145.45f, -764.6873f), new Vector2(145.45f, -766.6873f), new Vector2(145.45f, -768.6873f), new Vector2(459.45f, -769.6873f), new Vector2(617.45f, -769.6873f), new Vector2(676.45f, -769.6873f), new Vector2(706.45f, -769.6873f), new Vector2(723.45f, -769.6873f), new Vector2(734.45f, -769.6873f), new Vector2(742.45f, -769.6873f), new Vector2(748.45f, -769.6873f), new Vector2(753.45f, -769.6873f), new Vector2(757.45f, -769.6873f), new Vector2(760.45f, -769.6873f), new Vector2(763.45f, -769.6873f), new Vector2(765.45f, -769.6873f), new Vector2(767.45f, -769.6873f), new Vector2(769.45f, -769.6873f), new Vector2(771.45f, -769.6873f), new Vector2(773.45f, -769.6873f), new Vector2(773.45f, 388.3127f), new Vector2(773.45f, 582.3127f), new Vector2(773.45f, 655.3127f), new Vector2(773.45f, 691.3127f), new Vector2(773.45f, 712.3127f), new Vector2(773.45f, 726.3127f), new Vector2(773.45f, 736.3127f), new Vector2(773.45f, 743.3127f), new Vector2(773.45f, 748.3127f), new Vector2(773.45f, 752.3127f), new Vector2(773.45f, 756.3127f), new Vector2(773.45f, 759.3127f), new Vector2(773.45f, 762.3127f), new Vector2(773.45f, 764.3127f), new Vector2(773.45f, 766.3127f), new Vector2(773.45f, 768.3127f), new Vector2(773.45f, 770.3127f), new Vector2(773.45f, 772.3127f), new Vector2(773.45f, 774.3127f), new Vector2(-384.55f, 774.3127f), new Vector2(-578.55f, 774.3127f), new Vector2(-651.55f, 774.3127f), new Vector2(-687.55f, 774.3127f), new Vector2(-708.55f, 774.3127f), new Vector2(-722.55f, 774.3127f), new Vector2(-732.55f, 774.3127f), new Vector2(-739.55f, 774.3127f), new Vector2(-744.55f, 774.3127f), new Vector2(-748.55f, 774.3127f), new Vector2(-752.55f, 774.3127f), new Vector2(-755.55f, 774.3127f), new Vector2(-758.55f, 774.3127f), new Vector2(-760.55f, 774.3127f), new Vector2(-762.55f, 774.3127f), new Vector2(-764.55f, 774.3127f), new Vector2(-766.55f, 774.3127f), new Vector2(-768.55f, 774.3127f), new Vector2(-770.55f, 774.3127f), new Vector2(-770.55f, -383.6873f)
            });
        }

        /// <summary>
        /// Holds one literal outline, given about the origin.
        /// </summary>
        private static void Load7(Vertices[] verts) {
            // Outer box x -698.71 to 586.29, y -630.40 to 675.60. The left edge steps: it is x
            // -555.71 below y -159.40 and x -698.71 above y -186.40. Between those heights a
            // channel about 26 tall, ending in (-442.71, -161.40) and (-577.71, -187.40), leads
            // from the left into the inner hollow.
            verts[(int) ImageType.Level6BottomRight] = new Vertices(new Vector2[] {new Vector2(-698.7052f, -630.3961f), new Vector2(265.2948f, -630.3961f), new Vector2(426.2948f, -630.3961f), new Vector2(487.2948f, -630.3961f), new Vector2(517.2948f, -630.3961f), new Vector2(535.2948f, -630.3961f), new Vector2(547.2948f, -630.3961f), new Vector2(555.2948f, -630.3961f), new Vector2(561.2948f, -630.3961f), new Vector2(566.2948f, -630.3961f), new Vector2(570.2948f, -630.3961f), new Vector2(573.2948f, -630.3961f), new Vector2(576.2948f, -630.3961f), new Vector2(578.2948f, -630.3961f), new Vector2(580.2948f, -630.3961f), new Vector2(582.2948f, -630.3961f), new Vector2(584.2948f, -630.3961f), new Vector2(586.2948f, -630.3961f), new Vector2(586.2948f, 349.6039f), new Vector2(586.2948f, 513.6039f), new Vector2(586.2948f, 574.6039f), new Vector2(586.2948f, 605.6039f), new Vector2(586.2948f, 623.6039f), new Vector2(586.2948f, 635.6039f), new Vector2(586.2948f, 643.6039f), new Vector2(586.2948f, 649.6039f), new Vector2(586.2948f, 654.6039f), new Vector2(586.2948f, 658.6039f), new Vector2(586.2948f, 661.6039f), new Vector2(586.2948f, 664.6039f), new Vector2(586.2948f, 666.6039f), new Vector2(586.2948f, 668.6039f), new Vector2(586.2948f, 670.6039f), new Vector2(586.2948f, 672.6039f), new Vector2(586.2948f, 674.6039f), new Vector2(15.2948f, 675.6039f), new Vector2(-270.7052f, 675.6039f), new Vector2(-377.7052f, 675.6039f), new Vector2(-431.7052f, 675.6039f), new Vector2(-463.7052f, 675.6039f), new Vector2(-483.7052f, 675.6039f), new Vector2(-497.7052f, 675.6039f), new Vector2(-507.7052f, 675.6039f), new Vector2(-515.7052f, 675.6039f), new Vector2(-521.7052f, 675.6039f), new Vector2(-526.7052f, 675.6039f), new Vector2(-530.7052f, 675.6039f), new Vector2(-534.7052f, 675.6039f), new Vector2(-537.7052f, 675.6039f), new Vector2(-540.7052f, 675.6039f), new Vector2(-543.7052f, 675.6039f), new Vector2(-545.7052f, 675.6039f), new Vector2(-547.7052f, 675.6039f), new Vector2(-549.7052f, 675.6039f), new Vector2(-551.7052f, 675.6039f), new Vector2(-553.7052f, 675.6039f), new Vector2(-555.7052f, 675.6039f), new Vector2(-555.7052f, 48.60394f), new Vector2(-555.7052f, -56.39606f), new Vector2(-555.7052f, -96.39606f), new Vector2(-555.7052f, -116.3961f), new Vector2(-555.7052f, -128.3961f), new Vector2(-555.7052f, -136.3961f), new Vector2(-555.7052f, -141.3961f), new Vector2(-555.7052f, -145.3961f), new Vector2(-555.7052f, -148.3961f), new Vector2(-555.7052f, -151.3961f), new Vector2(-555.7052f, -153.3961f), new Vector2(-555.7052f, -155.3961f), new Vector2(-555.7052f, -157.3961f), new Vector2(-555.7052f, -159.3961f), new Vector2(-460.7052f, -160.3961f), new Vector2(-450.7052f, -160.3961f), new Vector2(-446.7052f, -160.3961f), new Vector2(-444.7052f, -160.3961f), new Vector2(-442.7052f, -161.3961f), new Vector2(-442.7052f, -185.3961f), new Vector2(-441.7052f, -201.3961f), new Vector2(-437.7052f, -222.3961f), new Vector2(-429.7052f, -249.3961f), new Vector2(-416.7052f, -276.3961f), new Vector2(-407.7052f, -291.3961f), new Vector2(-392.7052f, -310.3961f), new Vector2(-374.7052f, -328.3961f), new Vector2(-352.7052f, -345.3961f), new Vector2(-335.7052f, -355.3961f), new Vector2(-308.7052f, -367.3961f), new Vector2(-283.7052f, -374.3961f), new Vector2(-256.7052f, -378.3961f), new Vector2(-225.7052f, -378.3961f), new Vector2(-208.7052f, -376.3961f), new Vector2(-182.7052f, -370.3961f), new Vector2(-165.7052f, -364.3961f), new Vector2(-144.7052f, -354.3961f), new Vector2(-122.7052f, -340.3961f), new Vector2(-109.7052f, -330.3961f), new Vector2(-97.7052f, -319.3961f), new Vector2(-77.7052f, -295.3961f), new Vector2(-63.7052f, -273.3961f), new Vector2(-52.7052f, -249.3961f), new Vector2(-46.7052f, -231.3961f), new Vector2(-41.7052f, -208.3961f), new Vector2(-39.7052f, -190.3961f), new Vector2(-39.7052f, -167.3961f), new Vector2(-41.7052f, -147.3961f), new Vector2(-44.7052f, -130.3961f), new Vector2(-51.7052f, -107.3961f), new Vector2(-59.7052f, -88.39606f), new Vector2(-70.7052f, -69.39606f), new Vector2(-81.7052f, -53.39606f), new Vector2(-127.7052f, -7.396057f), new Vector2(-154.7052f, 24.60394f), new Vector2(-170.7052f, 48.60394f), new Vector2(-185.7052f, 75.60394f), new Vector2(-197.7052f, 103.6039f), new Vector2(-206.7052f, 129.6039f), new Vector2(-214.7052f, 162.6039f), new Vector2(-219.7052f, 202.6039f), new Vector2(-219.7052f, 245.6039f), new Vector2(-216.7052f, 274.6039f), new Vector2(-211.7052f, 300.6039f), new Vector2(-205.7052f, 323.6039f), new Vector2(-193.7052f, 356.6039f), new Vector2(-179.7052f, 385.6039f), new Vector2(-161.7052f, 414.6039f), new Vector2(-136.7052f, 446.6039f), new Vector2(-114.7052f, 469.6039f), new Vector2(-86.7052f, 493.6039f), new Vector2(-58.7052f, 512.6039f), new Vector2(-24.7052f, 530.6039f), new Vector2(4.2948f, 542.6039f), new Vector2(30.2948f, 550.6039f), new Vector2(57.2948f, 556.6039f), new Vector2(88.2948f, 560.6039f), new Vector2(118.2948f, 561.6039f), new Vector2(145.2948f, 560.6039f), new Vector2(175.2948f, 556.6039f), new Vector2(202.2948f, 550.6039f), new Vector2(229.2948f, 542.6039f), new Vector2(256.2948f, 531.6039f), new Vector2(285.2948f, 516.6039f), new Vector2(310.2948f, 500.6039f), new Vector2(325.2948f, 489.6039f), new Vector2(351.2948f, 466.6039f), new Vector2(371.2948f, 445.6039f), new Vector2(385.2948f, 428.6039f), new Vector2(402.2948f, 403.6039f), new Vector2(413.2948f, 384.6039f), new Vector2(423.2948f, 364.6039f), new Vector2(435.2948f, 334.6039f), new Vector2(442.2948f, 311.6039f), new Vector2(448.2948f, 284.6039f), new Vector2(452.2948f, 255.6039f), new Vector2(452.2948f, 238.6039f), new Vector2(451.2948f, 226.6039f), new Vector2(447.2948f, 215.6039f), new Vector2(440.2948f, 202.6039f), new Vector2(433.2948f, 194.6039f), new Vector2(424.2948f, 186.6039f), new Vector2(409.2948f, 178.6039f), new Vector2(399.2948f, 175.6039f), new Vector2(384.2948f, 174.6039f), new Vector2(372.2948f, 175.6039f), new Vector2(360.2948f, 178.6039f), new Vector2(350.2948f, 183.6039f), new Vector2(335.2948f, 195.6039f), new Vector2(326.2948f, 207.6039f), new Vector2(320.2948f, 220.6039f), new Vector2(315.2948f, 260.6039f), new Vector2(309.2948f, 284.6039f), new Vector2(303.2948f, 301.6039f), new Vector2(294.2948f, 320.6039f), new Vector2(283.2948f, 338.6039f), new Vector2(263.2948f, 363.6039f), new Vector2(242.2948f, 382.6039f), new Vector2(221.2948f, 397.6039f), new Vector2(200.2948f, 408.6039f), new Vector2(176.2948f, 417.6039f), new Vector2(151.2948f, 423.6039f), new Vector2(122.2948f, 426.6039f), new Vector2(98.2948f, 425.6039f), new Vector2(76.2948f, 422.6039f), new Vector2(45.2948f, 413.6039f), new Vector2(17.2948f, 400.6039f), new Vector2(0.2947998f, 389.6039f), new Vector2(-18.7052f, 374.6039f), new Vector2(-34.7052f, 357.6039f), new Vector2(-48.7052f, 340.6039f), new Vector2(-62.7052f, 317.6039f), new Vector2(-71.7052f, 297.6039f), new Vector2(-79.7052f, 271.6039f), new Vector2(-83.7052f, 248.6039f), new Vector2(-84.7052f, 222.6039f), new Vector2(-83.7052f, 200.6039f), new Vector2(-79.7052f, 177.6039f), new Vector2(-72.7052f, 154.6039f), new Vector2(-59.7052f, 126.6039f), new Vector2(-45.7052f, 104.6039f), new Vector2(-31.7052f, 87.60394f), new Vector2(-14.7052f, 72.60394f), new Vector2(4.2948f, 53.60394f), new Vector2(24.2948f, 30.60394f), new Vector2(48.2948f, -4.396057f), new Vector2(65.2948f, -36.39606f), new Vector2(78.2948f, -69.39606f), new Vector2(86.2948f, -97.39606f), new Vector2(93.2948f, -135.3961f), new Vector2(95.2948f, -156.3961f), new Vector2(95.2948f, -198.3961f), new Vector2(91.2948f, -232.3961f), new Vector2(85.2948f, -261.3961f), new Vector2(75.2948f, -293.3961f), new Vector2(66.2948f, -315.3961f), new Vector2(49.2948f, -348.3961f), new Vector2(29.2948f, -378.3961f), new Vector2(9.2948f, -402.3961f), new Vector2(-13.7052f, -425.3961f), new Vector2(-30.7052f, -440.3961f), new Vector2(-55.7052f, -458.3961f), new Vector2(-85.7052f, -476.3961f), new Vector2(-116.7052f, -490.3961f), new Vector2(-142.7052f, -499.3961f), new Vector2(-178.7052f, -508.3961f), new Vector2(-206.7052f, -512.3961f), new Vector2(-242.7052f, -513.3961f), new Vector2(-261.7052f, -513.3961f), new Vector2(-291.7052f, -510.3961f), new Vector2(-325.7052f, -503.3961f), new Vector2(-351.7052f, -495.3961f), new Vector2(-377.7052f, -485.3961f), new Vector2(-403.7052f, -472.3961f), new Vector2(-435.7052f, -452.3961f), new Vector2(-463.7052f, -430.3961f), new Vector2(-487.7052f, -406.3961f), new Vector2(-503.7052f, -388.3961f), new Vector2(-518.7052f, -368.3961f), new Vector2(-532.7052f, -346.3961f), new Vector2(-550.7052f, -310.3961f), new Vector2(-558.7052f, -290.3961f), new Vector2(-566.7052f, -264.3961f), new Vector2(-573.7052f, -232.3961f), new Vector2(-576.7052f, -197.3961f), new Vector2(-577.7052f, -189.3961f), new Vector2(-577.7052f, -187.3961f), new Vector2(-638.7052f, -186.3961f), new Vector2(-669.7052f, -186.3961f), new Vector2(-680.7052f, -186.3961f), new Vector2(-686.7052f, -186.3961f), new Vector2(-690.7052f, -186.3961f), new Vector2(-693.7052f, -186.3961f), new Vector2(-695.7052f, -186.3961f), new Vector2(-697.7052f, -186.3961f), new Vector2(-698.7052f, -408.3961f)
            });
        }

        /// <summary>
        /// Holds the Level7 outlines: one about the origin, one in positive coordinates.
        /// </summary>
        private static void Load8(Vertices[] verts) {
            // Spans x -649.49 to 472.51 and y -627.22 to 517.78. A post at the top right, x 430.51
            // to 472.51, joins a long diagonal band that ends in a flat foot at y 476 to 518 on
            // the left.
            verts[(int) ImageType.Level7Top] = new Vertices(new Vector2[] {new Vector2(430.514f, -627.2209f), new Vector2(462.514f, -627.2209f), new Vector2(468.514f, -627.2209f), new Vector2(471.514f, -627.2209f), new Vector2(472.514f, -429.2209f), new Vector2(472.514f, -330.2209f), new Vector2(472.514f, -293.2209f), new Vector2(472.514f, -274.2209f), new Vector2(472.514f, -263.2209f), new Vector2(472.514f, -256.2209f), new Vector2(472.514f, -251.2209f), new Vector2(472.514f, -247.2209f), new Vector2(472.514f, -244.2209f), new Vector2(472.514f, -241.2209f), new Vector2(472.514f, -239.2209f), new Vector2(472.514f, -237.2209f), new Vector2(472.514f, -235.2209f), new Vector2(472.514f, -233.2209f), new Vector2(286.514f, -232.2209f), new Vector2(257.514f, -232.2209f), new Vector2(239.514f, -229.2209f), new Vector2(222.514f, -223.2209f), new Vector2(203.514f, -212.2209f), new Vector2(194.514f, -205.2209f), new Vector2(179.514f, -189.2209f), new Vector2(-174.486f, 422.7791f), new Vector2(-207.486f, 479.7791f), new Vector2(-218.486f, 498.7791f), new Vector2(-224.486f, 508.7791f), new Vector2(-226.486f, 512.7791f), new Vector2(-228.486f, 515.7791f), new Vector2(-229.486f, 517.7791f), new Vector2(-544.486f, 517.7791f), new Vector2(-597.486f, 517.7791f), new Vector2(-617.486f, 517.7791f), new Vector2(-627.486f, 517.7791f), new Vector2(-633.486f, 517.7791f), new Vector2(-637.486f, 517.7791f), new Vector2(-640.486f, 517.7791f), new Vector2(-643.486f, 517.7791f), new Vector2(-645.486f, 517.7791f), new Vector2(-647.486f, 517.7791f), new Vector2(-649.486f, 517.7791f), new Vector2(-649.486f, 485.7791f), new Vector2(-649.486f, 479.7791f), new Vector2(-649.486f, 476.7791f), new Vector2(-486.486f, 475.7791f), new Vector2(-467.486f, 475.7791f), new Vector2(-455.486f, 474.7791f), new Vector2(-436.486f, 469.7791f), new Vector2(-416.486f, 459.7791f), new Vector2(-400.486f, 447.7791f), new Vector2(-387.486f, 433.7791f), new Vector2(-2.485962f, -232.2209f), new Vector2(23.51404f, -277.2209f), new Vector2(41.51404f, -302.2209f), new Vector2(52.51404f, -315.2209f), new Vector2(71.51404f, -334.2209f), new Vector2(89.51404f, -349.2209f), new Vector2(116.514f, -368.2209f), new Vector2(140.514f, -381.2209f), new Vector2(169.514f, -393.2209f), new Vector2(204.514f, -403.2209f), new Vector2(223.514f, -407.2209f), new Vector2(254.514f, -410.2209f), new Vector2(387.514f, -410.2209f), new Vector2(409.514f, -410.2209f), new Vector2(418.514f, -410.2209f), new Vector2(422.514f, -410.2209f), new Vector2(425.514f, -410.2209f), new Vector2(427.514f, -410.2209f), new Vector2(429.514f, -410.2209f), new Vector2(430.514f, -591.2209f)
            });
            // Starts and ends at (659, 425). It spans x 557 to 924 and y 425 to 889: a curved hook
            // with an inner and an outer edge and a cut-back tip near (557, 764).
            verts[(int) ImageType.Level7Bottom1] = new Vertices(new Vector2[] {new Vector2(659, 425), new Vector2(679, 425), new Vector2(703, 427), new Vector2(730, 432), new Vector2(759, 441), new Vector2(778, 449), new Vector2(799, 460), new Vector2(823, 476), new Vector2(841, 491),
                new Vector2(857, 507), new Vector2(875, 529), new Vector2(887, 547), new Vector2(898, 567), new Vector2(908, 590), new Vector2(915, 612), new Vector2(921, 640), new Vector2(924, 677), new Vector2(923, 702), new Vector2(920, 724), new Vector2(916, 743), new Vector2(905, 776),
                new Vector2(892, 803), new Vector2(876, 828), new Vector2(860, 848), new Vector2(842, 866), new Vector2(832, 875), new Vector2(818, 884), new Vector2(808, 888), new Vector2(798, 889), new Vector2(790, 888), new Vector2(780, 884), new Vector2(707, 813), new Vector2(698, 804), new Vector2(690, 799), new Vector2(682, 796), new Vector2(670, 795), new Vector2(661, 796), new Vector2(607, 815), new Vector2(594, 819), new Vector2(586, 819), new Vector2(580, 817), new Vector2(574, 812), new Vector2(563, 784), new Vector2(559, 772), new Vector2(557, 764), new Vector2(558, 756), new Vector2(561, 750), new Vector2(567, 745), new Vector2(625, 725), new Vector2(639, 719), new Vector2(652, 711), new Vector2(663, 700), new Vector2(669, 695), new Vector2(677, 691), new Vector2(687, 690), new Vector2(694, 691), new Vector2(702, 695), new Vector2(708, 701), new Vector2(717, 718), new Vector2(728, 733), new Vector2(742, 747), new Vector2(758, 759), new Vector2(775, 768), new Vector2(787, 772), new Vector2(799, 772), new Vector2(808, 770), new Vector2(818, 764),
                new Vector2(824, 758), new Vector2(831, 745), new Vector2(837, 728), new Vector2(842, 706), new Vector2(844, 684), new Vector2(843, 660), new Vector2(840, 642), new Vector2(835, 624), new Vector2(828, 607), new Vector2(821, 593), new Vector2(806, 571), new Vector2(787, 551), new Vector2(773, 539), new Vector2(751, 525), new Vector2(731, 516), new Vector2(708, 509), new Vector2(681, 505), new Vector2(660, 505), new Vector2(641, 507), new Vector2(605, 518), new Vector2(597, 518), new Vector2(590, 515), new Vector2(569, 481), new Vector2(561, 467), new Vector2(560, 459), new Vector2(561, 454), new Vector2(563, 450), new Vector2(570, 445), new Vector2(598, 435), new Vector2(629, 428), new Vector2(659, 425)
            });
        }

        /// <summary>
        /// Fills the generated collision shapes: aliases of earlier outlines, boxes from MakeBox
        /// and MakeGround, corner fillets and sectors from the curve builders, and boxes sized from
        /// textures. It reads Box178x178 and PlatformHorzCollide, so Load3 and the line that builds
        /// PlatformHorzCollide here must run before those reads.
        /// </summary>
        private static void Load9(Vertices[] verts) {
            // the pieces of the 178 grid, centred on their grid position
            verts[(int) ImageType.Platform_178_178_HorzCollide] = verts[(int) ImageType.Box178x178];
            // These three, like the line above, hold Box178x178's own object, so all five 178
            // platform types and Box178x178 to D share one outline.
            verts[(int) ImageType.Platform_178_178_HorzCollide_Cut] = verts[(int) ImageType.Box178x178];
            verts[(int) ImageType.Platform_178_178_VertCollide] = verts[(int) ImageType.Box178x178];
            verts[(int) ImageType.Platform_178_178_VertCollide_Cut] = verts[(int) ImageType.Box178x178];
            // World1Level2's middle row: the pieces at x 120, 320, 540.1 and 740.1 stand 200 apart from the left wall's face at x 20,
            // and the Block's ends (Length 245, stops at y 645 and 355) stop at y 400 and 600, the row's faces
            verts[(int) ImageType.BlockCollide] = MakeBox(200, 200);
            // the walls of the 178 grid's rooms (left, right, top, bottom), 712 long, their inner face on their position's line:
            // World3Level2's death balls, placed at y 920.3 and 148.6, rest on its floor at y 979 and its ceiling at y 89, and
            // World3Level5's key at (251.25, 959.77) on its floor at y 979, which reaches x 178, where its corner ends
            verts[(int) ImageType.spline178_collide] = MakeBox(178, 712, new Vector2(-89, 0));
            // Before the perspective offset this box spans x 0 to 178 and y -356 to 356. It
            // mirrors spline178_collide, whose -89 shift puts it at x -178 to 0.
            verts[(int) ImageType.spline178_4_collide] = MakeBox(178, 712, new Vector2(89, 0));
            // 712 wide and 178 tall. The -89 shift puts it at y -178 to 0, so its lower face lies
            // on the position's line.
            verts[(int) ImageType.spline178_2_collide] = MakeBox(712, 178, new Vector2(0, -89));
            // The +89 shift puts this one at y 0 to 178, so its upper face lies on the position's
            // line.
            verts[(int) ImageType.spline178_3_collide] = MakeBox(712, 178, new Vector2(0, 89));
            // Centred, with corners at ±200 and ±10.
            verts[(int) ImageType.Platform_400_20_Collide] = MakeBox(400, 20);
            verts[(int) ImageType.Platform_170_20_Collide] = MakeBox(170, 20);
            verts[(int) ImageType.PlatformHorzCollide] = MakeBox(360, 20);
            // Shares PlatformHorzCollide's object, which is why it comes after that line; swapped,
            // it would copy null.
            verts[(int) ImageType.PlatformHorzCust1Collide] = verts[(int) ImageType.PlatformHorzCollide];
            // The vertical platforms are all 20 wide and 360, 180 or 720 tall, each centred on its
            // position.
            verts[(int) ImageType.PlatformVertCollide] = MakeBox(20, 360);
            verts[(int) ImageType.PlatformVertShortCollide] = MakeBox(20, 180);
            verts[(int) ImageType.PlatformVertLongCollide] = MakeBox(20, 720);

            // blocks: as wide as a bar, as long as twice the Block's length
            verts[(int) ImageType.W1L2BlockCollide] = MakeBox(20, 490);
            // 20 by 216, centred, corners at ±10 and ±108.
            verts[(int) ImageType.BasementBlockBackground] = MakeBox(20, 216);
            // World4Level6's block slides along x in the 30.2 high slot that its huggers leave at y 1251.88..1282.08; it starts at x 688.015
            // (1088.985 in the dark worlds), where its end abuts the left permablock's face at x 413 (the right one's at x 1364)
            verts[(int) ImageType.W4LDBlockCollide] = MakeBox(550, 30);

            // the corners on the side of QuarterCircle1..4 (top right, bottom right, bottom left, top left) stand on a room's corner and
            // fill it outside a quarter circle of radius 178 centred 178 from it diagonally into the room: World2Level1's right wall face
            // (x 1103.6), its end (y 267) and floor top (y 445) are each 178 from its PlayerRetentionRegion's centre (925.6, 267), its left
            // wall face (x 142.4) and ceiling (y 178) 178 from (320.4, 356); World3Level2's, World3Level4's and World3Level5's corners are
            // 178 from their turning points ((267, 267), (801, 267), (1335, 267), ...) on their walls' inner faces, as are World1Level4's
            ImageType[] quarters = {ImageType.quarterCircle178_collide, ImageType.quarterCircle178_2_collide, ImageType.quarterCircle178_3_collide, ImageType.quarterCircle178_4_collide};
            // Listed in the same order as quarters, so index i pairs each square type with its
            // round counterpart.
            ImageType[] squareQuarters = {ImageType.quarterSqCircle_collide, ImageType.quarterSqCircle_2_collide, ImageType.quarterSqCircle_3_collide, ImageType.quarterSqCircle_4_collide};
            // Each pass builds one corner fillet, turning the same shape a quarter turn at a time.
            for (int i = 0; i < 4; i++) {
                // ((4 - i) % 4) gives 0, 3, 2, 1 for i 0 to 3, so offset takes 0, 3π/2, π and π/2
                // in turn.
                float offset = (float) Math.PI * ((4 - i) % 4) / 2;
                // mid points from the arc's centre out through the middle of its quarter sweep.
                // For i 0 it is π/4; for i 1 it is 7π/4.
                float mid = offset + (float) Math.PI / 4;
                // 251.73 is 178√2, so the arc's centre lies 178 from the origin along each axis.
                // For i 0, (cos π/4, -sin π/4) × -251.73 gives (-178, 178). MakeCorner's first
                // point then lands on (0, 0), and its arc runs from (0, 178) to (-178, 0). For i 1
                // the centre is (-178, -178), and the corner is again at the origin.
                verts[(int) quarters[i]] = MakeCorner(-251.73f * new Vector2((float) Math.Cos(mid), -(float) Math.Sin(mid)), offset, 178);
                // The square type gets the same object as the round one, so both types share one
                // fillet.
                verts[(int) squareQuarters[i]] = verts[(int) quarters[i]];
            }

            // half discs and three quarter half discs across a cell, on the side of TubeHalfCircle1/2 and SplineP75_1/2
            verts[(int) ImageType.halfCircle178_collide] = MakeSector(Vector2.Zero, (float) Math.PI, (float) Math.PI, 89);
            // Offset π/2 with a π sweep gives a half disc from (0, -89) round through (-89, 0) to
            // (0, 89), so the left half, after the perspective offset.
            verts[(int) ImageType.halfCircle178_2_collide] = MakeSector(Vector2.Zero, (float) Math.PI / 2, (float) Math.PI, 89);
            // Sweeps 3π/4 from 3π/2, so the sector starts straight down at (0, 89) and turns past
            // the right side toward the upper right.
            verts[(int) ImageType.semip75_178_collide] = MakeSector(Vector2.Zero, (float) Math.PI * 3 / 2, (float) Math.PI * 3 / 4, 89);
            // Sweeps 3π/4 from 0: from (89, 0) up past (0, -89) toward the upper left.
            verts[(int) ImageType.semip75_178_2_collide] = MakeSector(Vector2.Zero, 0, (float) Math.PI * 3 / 4, 89);

            verts[(int) ImageType.BlockCircleCollide] = RotationHelper.GetCircle(100, 12); // in the BlockCollide square at World1Level2's row's end
            // A second circle from RotationHelper.GetCircle, with 49.3 and 12 in place of
            // BlockCircleCollide's 100 and 12.
            verts[(int) ImageType.DeathBallOverlay] = RotationHelper.GetCircle(49.3f, 12);
            // Built with the perspective offset applied, like the sectors and corners.
            verts[(int) ImageType.HalfLoopCollide] = MakeHalfLoop();

            // the hub's ground: each piece's top reaches halfway to its neighbours, about 60 above its position
            ImageType[] grounds = {ImageType.HubWorldGround1, ImageType.HubWorldGround2, ImageType.HubWorldGround3, ImageType.HubWorldGround4,
                ImageType.HubWorldGround5, ImageType.HubWorldGround6, ImageType.HubWorldGround7, ImageType.HubWorldGround8};
            // Paired with grounds by index; both arrays hold 8 entries, and the loop runs over
            // grounds.Length.
            float[] groundWidths = {930, 915, 863, 793, 727, 608, 580, 191};
            for (int i = 0; i < grounds.Length; i++) {
                // Every piece is 120 tall. With width 930 the top edge is 930 long and the bottom
                // edge 930 + 2 × 207.85 = 1345.69 long. Re-centring on the centroid puts the top
                // about 63.65 above the position. A narrower piece sits higher: width 191 puts its
                // top about 70.42 above.
                verts[(int) grounds[i]] = MakeGround(groundWidths[i], 120);
            }

            // outlines traced from art that is not here: the frame of the image
            ImageType[] framed = {ImageType.Loop1Collide, ImageType.Loop2Collide, ImageType.PillarShortCollide, ImageType.W1L1PillarRightTopCollide,
                ImageType.FullLoopCollide, ImageType.FullLoopSmallCollide, ImageType.W1L7Custom1Collide, ImageType.W1L7Custom2Collide,
                ImageType.W2L3Custom1Collide, ImageType.W2L5LoopCollide, ImageType.W2L5TopCollide, ImageType.W2L5RightCollide, ImageType.HouseForeground,
                ImageType.W1L5Background2, ImageType.W2L7Background1, ImageType.W4L1Background1, ImageType.W4L6GlobalBackground,
                ImageType.W4L6MiddleBackground, ImageType.W4LABackground1, ImageType.W1L1Pillar1Collide, ImageType.W1L1PillarRightBottomCollide, ImageType.W3L1Piece1};
            for (int i = 0; i < framed.Length; i++) {
                // TextureStatic.Get must already return a texture for each of these types when
                // ObjectLoader runs, since its Width and Height are read at once.
                Microsoft.Xna.Framework.Graphics.Texture2D image = TextureStatic.Get(framed[i]);
                // A box the size of the whole image, centred on the origin, so it covers the
                // image's frame rather than its drawn shape.
                verts[(int) framed[i]] = MakeBox(image.Width, image.Height);
            }
        }

        /// <summary>
        /// Centred box with corners top-left, top-right, bottom-right, bottom-left (y down).
        /// MakeBox(200, 200) gives (-100, -100), (100, -100), (100, 100), (-100, 100).
        /// </summary>
        private static Vertices MakeBox(float width, float height) {
            return new Vertices(new Vector2[] {new Vector2(-width / 2, -height / 2), new Vector2(width / 2, -height / 2), new Vector2(width / 2, height / 2), new Vector2(-width / 2, height / 2)});
        }

        // Off its position, as MakeSector.
        private static Vertices MakeBox(float width, float height, Vector2 center) {
            Vertices p = MakeBox(width, height);
            // The offset is read once, at build time, and added to the caller's centre. A later
            // change in PerspectiveFinder's value does not move outlines already built.
            Vector2 v = center + PerspectiveFinder.GetOffsetVector();
            // Farseer's Translate adds v to every point in place; p is new here, so no other slot
            // is touched.
            p.Translate(ref v);
            return p;
        }

        // its ends slope down at 30 degrees, so that the player walks on from one piece of ground to the next
        private static Vertices MakeGround(float width, float height) {
            // tan 30° is 1/√3, so dropping height over a horizontal run of height × √3 gives a 30
            // degree slope. With height 120 the run is about 207.85.
            float run = height * (float) Math.Sqrt(3);
            // The top edge spans ±width/2 at y -height/2. The bottom edge reaches run further on
            // each side at y +height/2.
            Vertices p = new Vertices(new Vector2[] {new Vector2(-width / 2, -height / 2), new Vector2(width / 2, -height / 2), new Vector2(width / 2 + run, height / 2), new Vector2(-width / 2 - run, height / 2)});
            // The trapezoid is symmetric in x, so only y moves: its area centroid sits below the
            // box's middle, toward the wider bottom. Translating by minus the centroid puts that
            // point on the position. For width 930 the centroid is 3.65 below the middle, so the
            // top ends up at -63.65 and the bottom at 56.35.
            Vector2 center = -p.GetCentroid();
            p.Translate(ref center);
            return p;
        }

        /// <summary>
        /// Returns the stored instance itself, not a copy, so changing it in place changes every
        /// type that shares it. A type no loader filled gives null.
        /// </summary>
        public static Vertices GetVertices(ImageType imageType) { return verts[(int) imageType]; }

        #endregion

        #region Curves

        // A disc sector; off-centre outlines are moved by the perspective offset that Platform takes off them.
        private static Vertices MakeSector(Vector2 center, float offsetRadians, float totalRadians, float radius) {
            // Builds a pie shape: the centre point first, then the arc.
            List<Vector2> points = new List<Vector2>();

            // The centre comes first so the polygon closes from the arc's last point back through
            // it. With a π sweep the centre falls on the straight edge between the arc's ends.
            points.Add(center);
            // ccw false walks the arc from offset + total back to offset. For offset π, total π
            // and radius 89 the arc starts at (89, 0), passes (0, 89) and ends at (-89, 0).
            MakeCurve(points, center, offsetRadians, totalRadians, radius, DefaultCurveResolution, false);

            Vertices p = new Vertices(points.ToArray());
            // As in MakeBox with a centre, the offset is read once at build time and baked into
            // the points.
            Vector2 v = PerspectiveFinder.GetOffsetVector();
            p.Translate(ref v);
            return p;
        }

        // The solid between a corner and a quarter circle whose ends touch the corner's two sides; off-centre, as MakeSector.
        private static Vertices MakeCorner(Vector2 center, float offsetRadians, float radius) {
            // Builds a fillet: the corner point, then the quarter arc that bulges toward it.
            List<Vector2> points = new List<Vector2>();

            // The arc's start offset r(cos o, -sin o) plus its end offset r(-sin o, -cos o), at o
            // + π/2, gives r(cos o - sin o, -sin o - cos o). Adding that to the centre lands on
            // the corner where the tangents at both ends meet. For o 0, r 178 and centre (-178,
            // 178) that is (0, 0).
            points.Add(center + radius * new Vector2((float) Math.Cos(offsetRadians) - (float) Math.Sin(offsetRadians), -(float) Math.Sin(offsetRadians) - (float) Math.Cos(offsetRadians)));
            // ccw true runs from angle offset to offset + π/2. For o 0 that is from (0, 178) to
            // (-178, 0), so the outline goes corner, one side's touch point, arc, other side's
            // touch point, and closes at the corner.
            MakeCurve(points, center, offsetRadians, (float) Math.PI / 2, radius, DefaultCurveResolution, true);

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = PerspectiveFinder.GetOffsetVector();
            p.Translate(ref v);
            return p;
        }

        // The right half of a ring in the half scale coordinates of its 900 by 1800 image, whose middle is the level's origin for it.
        private static Vertices MakeHalfLoop() {
            List<Vector2> points = new List<Vector2>();

            // Around (0, 450) with radius 400, going ccw from 3π/2: it starts at (0, 850) on the
            // bottom, reaches (400, 450) on the right, and ends at (0, 50) on the top.
            MakeCurve(points, new Vector2(0, 450), (float) Math.PI * 3 / 2, (float) Math.PI, 400, DefaultCurveResolution, true); // inner
            // The outer arc runs the other way, from (0, 0) through (450, 450) to (0, 900). The
            // polygon then closes from (0, 900) to (0, 850) across the band's bottom end. Its 61
            // points against the inner arc's 31 keep its chords about as long.
            MakeCurve(points, new Vector2(0, 450), (float) Math.PI * 3 / 2, (float) Math.PI, 450, 60, false); // outer

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = PerspectiveFinder.GetOffsetVector();
            p.Translate(ref v);
            return p;
        }

        /// <summary>
        /// Appends resolution + 1 points of an arc to points. Each point is center + (radius cos θ,
        /// -radius sin θ), so θ π/2 gives negative y: up on a y-down screen, with angles growing
        /// counterclockwise as seen. ccw true walks θ from offsetRadians up to offsetRadians +
        /// totalRadians; false walks the same points in reverse. Builders chain two calls in
        /// opposite directions so that one list goes out along one arc and back along the other.
        /// </summary>
        private static void MakeCurve(List<Vector2> points, Vector2 center, float offsetRadians, float totalRadians, float radius, int resolution, bool ccw) {
            // The inclusive bound emits both ends. Resolution 30 over π/2 gives 31 points 3
            // degrees apart.
            for (int i = 0; i <= resolution; i++) {
                int j = i;
                if (!ccw) {
                    // Reversing the index rather than the angle step keeps the same points, listed
                    // from the far end.
                    j = resolution - i;
                }

                // Multiplying j by totalRadians before dividing keeps each angle computed from the
                // start rather than summed step by step, so there is no accumulated drift.
                float rad = offsetRadians + j * totalRadians / resolution;
                points.Add(center + new Vector2(radius * (float) Math.Cos(rad), -radius * (float) Math.Sin(rad)));
            }
        }

        /// <summary>
        /// Each MakeQuarterCircle call returns a new object. It is a quarter ring between radii 1
        /// and 2 on a unit grid, scaled to 178 and 356.
        /// </summary>
        public static Vertices MakeQuarterCircle1() {
            List<Vector2> points = new List<Vector2>();

            // Centre (0, 2) at the grid's bottom left. Reversed from π/2, the outer arc goes from
            // (0, 0) down to (2, 2).
            MakeCurve(points, new Vector2(0, 2), 0, (float) Math.PI / 2, 2, 60, false); // outer
            // The inner arc then runs from (1, 2) back up to (0, 1). Closing to (0, 0) finishes
            // the band, with 92 points in all.
            MakeCurve(points, new Vector2(0, 2), 0, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            Vertices p = new Vertices(points.ToArray());
            // Vector2(178) sets both components, so every coordinate is multiplied by 178 and the
            // band spans 0 to 356 on each axis.
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            // A fixed shift applied after scaling, so it is in final units and not grid units.
            Vector2 v3 = new Vector2(46, 85.2f);
            p.Translate(ref v3);

            return p;
        }

        /// <summary>
        /// Centre (0, 0) at the grid's top left: inner arc from (0, 1) to (1, 0), outer arc back
        /// from (2, 0) to (0, 2).
        /// </summary>
        public static Vertices MakeQuarterCircle2() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(0, 0), (float) Math.PI * 3 / 2, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(0, 0), (float) Math.PI * 3 / 2, (float) Math.PI / 2, 2, 60, false); // outer

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v2 = new Vector2(46, 85.2f);
            p.Translate(ref v2);
            return p;
        }

        /// <summary>
        /// Centre (2, 0) at the grid's top right: inner arc from (1, 0) to (2, 1), outer arc back
        /// from (2, 2) to (0, 0).
        /// </summary>
        public static Vertices MakeQuarterCircle3() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(2, 0), (float) Math.PI, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(2, 0), (float) Math.PI, (float) Math.PI / 2, 2, 60, false); // outer

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(46, 85.2f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// Centre (2, 2) at the grid's bottom right: outer arc from (0, 2) to (2, 0), then the
        /// inner arc from (2, 1) to (1, 2).
        /// </summary>
        public static Vertices MakeQuarterCircle4() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(2, 2), (float) Math.PI / 2, (float) Math.PI / 2, 2, 60, false); // outer
            MakeCurve(points, new Vector2(2, 2), (float) Math.PI / 2, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(46, 85.2f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// A 2 by 3 grid block with two quarter-circle bites out of its right side. The outline
        /// runs (0, 0), an arc about (2, 0) from (1, 0) to (2, 1), an arc about (2, 3) from (2, 2)
        /// to (1, 3), then (0, 3). After scaling it is 356 wide and 534 tall.
        /// </summary>
        private static Vertices MakeSpline1() {
            List<Vector2> points = new List<Vector2>();

            points.Add(new Vector2(0, 0));
            MakeCurve(points, new Vector2(2, 0), (float) Math.PI, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(2, 3), (float) Math.PI / 2, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            points.Add(new Vector2(0, 3));

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(47.75f, 87.55f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// 3 wide and 2 tall. From (0, 0) and (3, 0) it bites arcs about (3, 2), from (3, 1) to (2,
        /// 2), and about (0, 2), from (1, 2) to (0, 1), out of the bottom corners.
        /// </summary>
        private static Vertices MakeSpline2() {
            List<Vector2> points = new List<Vector2>();

            points.Add(new Vector2(0, 0));
            points.Add(new Vector2(3, 0));
            MakeCurve(points, new Vector2(3, 2), (float) Math.PI / 2, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(0, 2), 0, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(46.75f, 85.65f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// 3 wide and 2 tall, with bites out of the top corners: an arc about (0, 0) from (0, 1) to
        /// (1, 0), an arc about (3, 0) from (2, 0) to (3, 1), then straight down to (3, 2) and
        /// across to (0, 2).
        /// </summary>
        private static Vertices MakeSpline3() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(0, 0), (float) Math.PI * 3 / 2, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(3, 0), (float) Math.PI, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            points.Add(new Vector2(3, 2));
            points.Add(new Vector2(0, 2));

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(46.75f, 85.75f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// 2 wide and 3 tall, with bites out of the left corners: an arc about (0, 0) from (0, 1)
        /// to (1, 0), the right side from (2, 0) to (2, 3), then an arc about (0, 3) from (1, 3) to
        /// (0, 2).
        /// </summary>
        private static Vertices MakeSpline4() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(0, 0), (float) Math.PI * 3 / 2, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner
            points.Add(new Vector2(2, 0));
            points.Add(new Vector2(2, 3));
            MakeCurve(points, new Vector2(0, 3), 0, (float) Math.PI / 2, 1, DefaultCurveResolution, true); // inner

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(47.75f, 87.55f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// A half ring below the centre (2, 0). The inner arc runs (1, 0), (2, 1), (3, 0), and the
        /// outer returns (4, 0), (2, 2), (0, 0), so it is 712 wide and 356 tall after scaling.
        /// </summary>
        private static Vertices MakeHalfCircle1() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(2, 0), (float) Math.PI, (float) Math.PI, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(2, 0), (float) Math.PI, (float) Math.PI, 2, 60, false); // outer

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(46.5f, 86.95f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// A half ring left of the centre (2, 2). The inner arc runs (2, 1), (1, 2), (2, 3), and
        /// the outer returns (2, 4), (0, 2), (2, 0), so it is 356 wide and 712 tall after scaling.
        /// </summary>
        private static Vertices MakeHalfCircle2() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(2, 2), (float) Math.PI / 2, (float) Math.PI, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(2, 2), (float) Math.PI / 2, (float) Math.PI, 2, 60, false); // outer

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(49.65f, 89.65f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// A ring segment about (2, 2) sweeping 2.277655 radians ccw from angle 0. The inner arc
        /// starts at (3, 2) and the outer arc ends back at (4, 2), so the band's flat end lies on
        /// the centre's row. A later shift may be negative, as here, which puts part of the outline
        /// left of the origin.
        /// </summary>
        private static Vertices MakeSplineP75_2() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(2, 2), 0, 2.277655f, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(2, 2), 0, 2.277655f, 2, 60, false); // outer

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(-65.35f, 88.3f);
            p.Translate(ref v1);
            return p;
        }

        /// <summary>
        /// A ring segment about (0, 2) sweeping 2.2462387 radians from 3π/2. The inner arc starts
        /// straight below at (0, 3), and the outer arc ends at (0, 4), so the flat end lies on the
        /// centre's column.
        /// </summary>
        private static Vertices MakeSplineP75_1() {
            List<Vector2> points = new List<Vector2>();

            MakeCurve(points, new Vector2(0, 2), (float) Math.PI * 3 / 2, 2.2462387f, 1, DefaultCurveResolution, true); // inner
            MakeCurve(points, new Vector2(0, 2), (float) Math.PI * 3 / 2, 2.2462387f, 2, 60, false); // outer

            Vertices p = new Vertices(points.ToArray());
            Vector2 v = new Vector2(178);
            p.Scale(ref v);
            Vector2 v1 = new Vector2(49.4f, -23.35f);
            p.Translate(ref v1);
            return p;
        }

        #endregion
    }
}
