/*
 * Checks the game's mathematics helpers against hand-set clock times and known values: tfloat and
 * tVector2 transitions, RotationHelper's angle convention, AngleRange arcs, ContainingArea regions
 * and the GaussianSmoothing fade. The transition and fade tests write GameClock.Now or
 * GameClock.DTNow directly and call Update after each change, so each asserted value depends only
 * on the ticks set just before it.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using Xunit;

namespace TheBridge.Tests
{
    // These tests set GameClock's times by hand, so they run alone.
    [CollectionDefinition("Mathematics on the game clock", DisableParallelization = true)]
    public class MathematicsClockCollection
    {
    }

    [Collection("Mathematics on the game clock")]
    public class MathematicsTests
    {
        /// <summary>
        /// Clock times are in ticks, so one second is 10,000,000 of them and Second / 2 is half a
        /// second.
        /// </summary>
        const long Second = TimeSpan.TicksPerSecond;

        /// <summary>
        /// Going from 0 to 10 over two seconds, half a second in is a quarter of the way: linear
        /// gives 10 × 0.25 = 2.5, and the cubic case expects 10 × (3·0.25² − 2·0.25³) = 1.5625.
        /// Both pass 5 at one second and must land exactly on 10, no longer transitioning, at two.
        /// </summary>
        [Theory]
        [InlineData(false, 2.5f)]
        [InlineData(true, 1.5625f)]
        public void GameTimeTransitionReachesItsTargetInTime(bool cubic, float valueAtAQuarter)
        {
            GameClock.Now = 0;
            var t = new tfloat(0);
            t.GoTo(10, 2, false, cubic ? TransitionType.Cubic : TransitionType.Linear);

            GameClock.Now = Second / 2;
            t.Update();
            Assert.Equal(valueAtAQuarter, t.Value, 3);
            Assert.True(t.IsTransitioning);

            GameClock.Now = Second;
            t.Update();
            Assert.Equal(5f, t.Value, 3);

            GameClock.Now = 2 * Second;
            t.Update();
            Assert.Equal(10f, t.Value);
            Assert.False(t.IsTransitioning);
        }

        [Fact]
        public void RealTimeVectorTransitionRunsOnTheRealClockOnly()
        {
            // The true passed to GoTo puts this transition on DTNow, so ten seconds added to Now
            // leave it at zero. Half a second on DTNow brings it to (50, −20), half of (100, −40),
            // since the cubic curve is also at half at its midpoint.
            GameClock.DTNow = 1000 * Second;
            GameClock.Now = 0;
            var v = new tVector2(0, 0);
            v.GoTo(100, -40, 1, true, TransitionType.Cubic);

            GameClock.Now = 10 * Second;
            v.Update();
            Assert.Equal(Vector2.Zero, v.Value);

            GameClock.DTNow += Second / 2;
            v.Update();
            Assert.Equal(50f, v.Value.X, 3);
            Assert.Equal(-20f, v.Value.Y, 3);

            GameClock.DTNow += Second / 2;
            v.Update();
            Assert.Equal(new Vector2(100, -40), v.Value);
            Assert.False(v.IsTransitioning);
        }

        [Fact]
        public void RewindingTheLaunchTimeResumesAFinishedTransitionMidway()
        {
            GameClock.Now = 0;
            var t = new tfloat(0);
            t.GoTo(1, 4, false, TransitionType.Linear);
            GameClock.Now = 5 * Second;
            t.Update();
            Assert.False(t.IsTransitioning);

            // As HypercubeBacktrackStateManager restores a state recorded halfway.
            t.Previous = 0;
            t.Target = 1;
            // Setting Previous, Target and LaunchTime by hand, with the launch two seconds before
            // now, puts the finished four-second transition 2/4 of the way again, so Update gives
            // 0.5 without a new GoTo.
            t.LaunchTime = GameClock.Now - 2 * Second;
            t.Update();
            Assert.Equal(0.5f, t.Value, 3);
            Assert.Equal(0.5f, t.GetPercentageDone(), 3);
        }

        [Fact]
        public void AnglesFollowTheGameConventionAndXnaRotations()
        {
            // (−1, 0) is angle 0, (0, −1) is π/2, (1, 0) is π and (0, 1) is 3π/2; the length 500
            // shows that only the direction counts.
            Assert.Equal(MathHelper.Pi * 1.5f, RotationHelper.Vector2ToAngle(0, 500), 4);
            Assert.Equal(0f, RotationHelper.Vector2ToAngle(-1, 0), 4);
            Assert.Equal(MathHelper.PiOver2, RotationHelper.Vector2ToAngle(0, -1), 4);
            Assert.Equal(MathHelper.Pi, RotationHelper.Vector2ToAngle(1, 0), 4);

            var gravity = new Vector2(0.6f, 0.8f);
            for (float rotation = -3f; rotation <= 3f; rotation += 0.5f)
            {
                // (0.6, 0.8) has length 1, so turning its angle plus the rotation back into a
                // vector must equal rotating it with Matrix.CreateRotationZ, for each rotation
                // from −3 to 3 in steps of 0.5.
                Vector2 turned = RotationHelper.AngleToVector2(RotationHelper.Vector2ToAngle(gravity.X, gravity.Y) + rotation);
                Vector2 expected = Vector2.Transform(gravity, Matrix.CreateRotationZ(rotation));
                Assert.Equal(expected.X, turned.X, 4);
                Assert.Equal(expected.Y, turned.Y, 4);
            }

            var down = new Vector2(0, 1);
            Assert.Equal(new Vector2(-1, 0), RotationHelper.GetOrthogonal(ref down));
            Assert.True(RotationHelper.IsOnRight(new Vector2(10, 0), Vector2.Zero, down));
            Assert.False(RotationHelper.IsOnRight(new Vector2(10, 0), Vector2.Zero, -down));
        }

        [Fact]
        public void AngleDifferencesAreTheShortWayRound()
        {
            // 0.1 and 2π − 0.1 are 0.2 apart across zero, not 2π − 0.2 the long way; opposite
            // directions give π, and (−3, 0) shows the vector form ignores length.
            Assert.Equal(0.2f, RotationHelper.AngleDifference(0.1f, MathHelper.TwoPi - 0.1f), 4);
            Assert.Equal(MathHelper.Pi, RotationHelper.AngleDifference(0f, MathHelper.Pi), 4);
            Assert.Equal(MathHelper.PiOver2, RotationHelper.AngleDifference(new Vector2(0, 1), new Vector2(-3, 0)), 4);
            Assert.Equal(MathHelper.Pi, RotationHelper.AngleDifference(new Vector2(0, 1), new Vector2(0, -1)), 4);
        }

        [Fact]
        public void AngleRangesHoldTheirArcsAcrossTwoPi()
        {
            var lowerHalf = new AngleRange();
            lowerHalf.Add(MathHelper.Pi, 0);
            Assert.True(lowerHalf.IsInRange(MathHelper.Pi * 1.5f));
            Assert.False(lowerHalf.IsInRange(MathHelper.PiOver2));

            var leftHalf = new AngleRange();
            leftHalf.Add(MathHelper.Pi * 1.5f, MathHelper.PiOver2);
            Assert.True(leftHalf.IsInRange(0.1f));
            Assert.True(leftHalf.IsInRange(MathHelper.TwoPi - 0.1f));
            Assert.False(leftHalf.IsInRange(MathHelper.Pi));

            var twoArcs = new AngleRange();
            // Arc bounds may lie outside 0 to 2π: 7.2257 is about 0.94 past 2π, so 6.27 falls in
            // the second arc, 0.5 and 1.0 in the first, and 3 in neither.
            twoArcs.Add(-0.04f, 1.09f);
            twoArcs.Add(5.34f, 7.2257f);
            Assert.True(twoArcs.IsInRange(6.27f));
            Assert.True(twoArcs.IsInRange(0.5f));
            Assert.True(twoArcs.IsInRange(1.0f));
            Assert.False(twoArcs.IsInRange(3f));
        }

        [Fact]
        public void ContainingAreasContainTheirRegionsAndPickPointsInThemInTurn()
        {
            // (100, 25) on the rectangle's edge counts as inside; (510, 510) is about 14 from the
            // circle's centre and (515, 515) about 21, beyond its radius of 20.
            var area = new ContainingArea(new RectangleArea(0, 0, 100, 50));
            area.Add(new CircleArea(new Vector2(500, 500), 20));
            Assert.True(area.Contains(new Vector2(100, 25)));
            Assert.True(area.Contains(new Vector2(510, 510)));
            Assert.False(area.Contains(new Vector2(50, 51)));
            Assert.False(area.Contains(new Vector2(515, 515)));
            Assert.False(new ContainingArea().Contains(Vector2.Zero));
            Assert.True(new ContainingArea(new InfiniteArea()).Contains(new Vector2(-1e9f, 1e9f)));

            var random = new Random(1);
            var point = new Vector2();
            for (int i = 0; i < 20; i++)
            {
                // With the index passed in, RandomPoint alternates regions: even i gives a point
                // in the rectangle, odd i one in the circle; seed 1 repeats the same points on
                // every run.
                area.RandomPoint(ref point, random, i);
                Assert.True(i % 2 == 0 ? point.Y <= 50 : point.X >= 480);
                Assert.True(area.Contains(ref point));
            }
        }

        [Fact]
        public void TheScreenFadeIsDarkestHalfwayAndClearWhenDone()
        {
            GameClock.DTNow = 1000 * Second;
            // The fade runs on DTNow: after SetFadeOut(0.75), GetDarkness reads 255 at the start,
            // 0 at the halfway mark 0.75 s in, and 255 again once done at 1.5 s.
            GaussianSmoothing.SetFadeOut(0.75f);
            GaussianSmoothing.Update();
            Assert.False(GaussianSmoothing.IsHalfway());
            Assert.Equal(255, GaussianSmoothing.GetDarkness());

            GameClock.DTNow += Second * 3 / 4;
            GaussianSmoothing.Update();
            Assert.True(GaussianSmoothing.IsHalfway());
            Assert.False(GaussianSmoothing.IsDone());
            Assert.Equal(0, GaussianSmoothing.GetDarkness());

            GaussianSmoothing.IgnoreUntilDone = true;
            GameClock.DTNow += Second * 3 / 4;
            GaussianSmoothing.Update();
            Assert.True(GaussianSmoothing.IsDone());
            // The Update that finishes the fade must clear IgnoreUntilDone.
            Assert.False(GaussianSmoothing.IgnoreUntilDone);
            Assert.Equal(255, GaussianSmoothing.GetDarkness());
        }
    }
}
