/*
 * Draws a clock's hour and minute hands at Center. The minute hand is a damped physics body
 * swinging under gravity in a private Farseer world; the hour hand follows a scripted twitch
 * driven by the backtrack clock. Each Update copies the level's gravity into the private world,
 * steps it and saves the hand's state. While time is backtracking, Update restores saved states
 * instead. Update also plays a tick once per hour-hand cycle, a chime when the minute hand crosses
 * zero, and a squeak when it starts moving. Reset sets a flag that the next Update or Draw
 * resolves.
 */
#region Using Statements

using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Rendering;
using FarseerPhysics.Factories;
using TheBridge.Mathematics;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.Clock;

#endregion

namespace TheBridge.LevelObjects.SceneryObjects
{
    internal class BrokenClockBackground : LevelObject
    {
        private readonly Body minuteHandBody;
        private readonly World personalPhysicsSimulator;
        private readonly BrokenClockHandBacktrackStateManager previousBrokenHandStates;
        private readonly float speed;
        public Vector2 Center;
        private bool isResetting;
        private float lastAngleTicks;
        private long lastAngularVelcoityLowTime;
        private bool lastAngularVelocityWasLow;
        private long lastRecordedTme;
        private bool previousRotationWasLeftOfZero;
        private long timeOffset;

        public BrokenClockBackground(Level level, Vector2 center, float speed, float layerDepth)
            : base(level, layerDepth)
        {
            Center = center;
            this.speed = speed;
            timeOffset = GameClock.DTNow;
            lastRecordedTme = GameClock.BacktrackNow;
            isResetting = false;

            // Seven identical gravity entries; Update only overwrites entry 0, from the level's
            // entry 0.
            personalPhysicsSimulator = new World(
                new[] {new Vector2(0, 500.0f), new Vector2(0, 500.0f),
                    new Vector2(0, 500.0f), new Vector2(0, 500.0f),
                    new Vector2(0, 500.0f), new Vector2(0, 500.0f),
                    new Vector2(0, 500.0f)});

            minuteHandBody = BodyFactory.CreateBody(personalPhysicsSimulator, GravityPlane.Normal);
            // A 5 by 20 rectangle of density 100, joined by a fixed revolute joint at local (2.5,
            // 0) to a far-off world point. Only its rotation is used, and Draw always places it at
            // Center.
            var fixture = FixtureFactory.CreateRectangle(5.0f, 20.0f, 100.0f, Vector2.Zero, minuteHandBody,
                GravityPlane.Normal);
            fixture.Friction = 0.9f;
            minuteHandBody.FixtureList.Add(fixture);
            minuteHandBody.IsStatic = false;
            // Heavy angular damping stops the hand swinging for long after gravity changes.
            minuteHandBody.AngularDamping = 20.0f;
            minuteHandBody.LinearDamping = 0.9f;
            JointFactory.CreateFixedRevoluteJoint(personalPhysicsSimulator, minuteHandBody, new Vector2(2.5f, 0),
                new Vector2(100000.0f, 100000.0f));
            minuteHandBody.Rotation = 2763.0422f;

            previousBrokenHandStates = new BrokenClockHandBacktrackStateManager(minuteHandBody);
            lastAngleTicks = (GetCurrentTicks()/600000000.0f)%1.0f;

            // Runs 25 steps of 1/6 s before the first frame, so the hand has already moved on from
            // the raw initial rotation.
            for (var i = 0; i < 25; i++)
                personalPhysicsSimulator.Step(1.0f/6.0f);
        }

        private long GetCurrentTicks()
        {
            return (long) (GameClock.BacktrackNow*speed);
        }

        private float GetMinutesAngle()
        {
            return minuteHandBody.Rotation + MathHelper.Pi + MathHelper.PiOver2;
        }

        private float GetHoursAngle()
        {
            // factor is the fraction through a 600000000-tick cycle. factor^8*(1-factor) peaks at
            // factor 8/9 with about 0.0433, so multiplying by 23.092058 scales the peak to about
            // 1. The hand rests at 3π/4, turns back by up to 2π/180 radians late in each cycle,
            // then returns as factor nears 1.
            var factor = (GetCurrentTicks()/600000000.0f)%1.0f;
            var power = factor*factor;
            power *= power;
            power *= power;
            power = power*(1.0f - factor)*23.092058f;
            return MathHelper.PiOver2 + MathHelper.PiOver4 - power*(1.0f/180.0f)*MathHelper.TwoPi;
        }

        /// <summary>
        /// Shifts timeOffset by the speed-scaled gap between the backtrack time last recorded by
        /// Update and now. It then clears the flag, so it runs once per Reset.
        /// </summary>
        private void ResolveReset()
        {
            isResetting = false;
            timeOffset += (long) ((lastRecordedTme - GameClock.BacktrackNow)*speed);
        }

        public override void Reset()
        {
            base.Reset();
            previousBrokenHandStates.Clear();
            // Resolved at the start of the next Update or Draw, whichever comes first.
            isResetting = true;
            lastAngularVelocityWasLow = true;
            previousRotationWasLeftOfZero = false;
        }

        public override void Update()
        {
            base.Update();
            if (isResetting)
                ResolveReset();

            TryPlayZeroChime();
            TryPlaySqueakSound();
            lastRecordedTme = GameClock.BacktrackNow;

            // The phase is shifted by half a cycle. The tick plays when it rises past 0.6 from at
            // or below it, for example 0.59 to 0.61. The wrap from near 1 back to 0 never triggers
            // it, because lastAngleTicks is then above 0.6.
            var t = 0.5f;
            var tInTicks = GetCurrentTicks()/600000000.0f;
            tInTicks += t;
            tInTicks %= 1.0f;
            if (!TimeBacktracker.IsActive() && tInTicks > t + 0.1f && lastAngleTicks <= t + 0.1f)
                GameWorld.audioManager.PlaySound(true, SoundType.ClockTick, 0.045f);
            lastAngleTicks = tInTicks;
            // While backtracking, the hand replays saved states and no physics runs; otherwise one
            // 1/60 s step is taken and the new state is saved.
            if (TimeBacktracker.IsActive())
            {
                previousBrokenHandStates.PopAndSet();
            }
            else
            {
                personalPhysicsSimulator.Gravity[0] = level.physicsSimulator.Gravity[0];
                // Waking the body each step keeps the simulator from leaving it asleep when level
                // gravity changes.
                minuteHandBody.Awake = true;
                personalPhysicsSimulator.Step(1.0f/60.0f);
                previousBrokenHandStates.Push();
            }
        }

        private void TryPlayZeroChime()
        {
            // Normalises rotation + π into [0, 2π) and mirrors it, so angle lies in (0, 2π]. A
            // crossing counts when angle was last seen in (3π/2, 2π] and is now in (0.05, π/2).
            // Passing through (π, 3π/2] clears the flag, and values in (0, π] leave it unchanged.
            var angle = minuteHandBody.Rotation + MathHelper.Pi;
            angle %= MathHelper.TwoPi;
            if (angle < 0.0f)
                angle += MathHelper.TwoPi;
            angle = MathHelper.TwoPi - angle;
            var crossedZero = angle > 0.05f && angle < MathHelper.PiOver2 && previousRotationWasLeftOfZero;

            if (angle > MathHelper.Pi + MathHelper.PiOver2 && angle <= MathHelper.TwoPi)
                previousRotationWasLeftOfZero = true;
            else if (angle > MathHelper.Pi && angle <= MathHelper.Pi + MathHelper.PiOver2)
                previousRotationWasLeftOfZero = false;
            if (crossedZero)
            {
                previousRotationWasLeftOfZero = false;
                // The chime is skipped during the first 20000000 clock units and around
                // backtracking, but the crossing is still used up.
                if (GameClock.Now < 20000000 ||
                    TimeBacktracker.IsActive() || TimeBacktracker.JustGotDone())
                    return;
                GameWorld.audioManager.PlaySound(true, SoundType.ClockChime, 0.6f);
            }
        }

        private void TryPlaySqueakSound()
        {
            // A squeak needs the hand to have been nearly still (below 0.1) and then exceed 0.5
            // within 5000000 clock units of that still moment. It plays once per such start, and
            // the sign of the velocity picks the forward or reverse sound.
            var angularVelocityAbs = Math.Abs(minuteHandBody.AngularVelocity);
            var angularVelocityIsHigh = angularVelocityAbs > 0.5f;
            if (angularVelocityAbs < 0.1f)
            {
                lastAngularVelocityWasLow = true;
                lastAngularVelcoityLowTime = GameClock.Now;
            }
            if (lastAngularVelocityWasLow && angularVelocityIsHigh &&
                GameClock.Now - lastAngularVelcoityLowTime < 5000000)
            {
                lastAngularVelocityWasLow = false;
                if (GameClock.Now < 20000000 ||
                    TimeBacktracker.IsActive() || TimeBacktracker.JustGotDone())
                    return;
                GameWorld.audioManager.PlaySound(false,
                    minuteHandBody.AngularVelocity > 0.0f
                        ? SoundType.ClockSqueak
                        : SoundType.ClockSqueakReverse, 0.6f);
            }
        }

        public override void Draw()
        {
            base.Draw();
            // Resolving here as well covers a Draw that comes before the next Update after Reset.
            if (isResetting)
                ResolveReset();
            var hourHandLayerDepth = LayerDepth;
            Drawer.Draw(TextureStatic.Get(ImageType.ClockHourHand), Center, TextureStatic.GetClipRectangle(ImageType.ClockHourHand, 0), Color.White,
                GetHoursAngle(), TextureStatic.GetOrigin(ImageType.ClockHourHand, 0), 1.0f, SpriteEffects.None,
                hourHandLayerDepth);
            // The minute hand is drawn one tiny depth step above the hour hand.
            Drawer.Draw(TextureStatic.Get(ImageType.ClockMinuteHand), Center, TextureStatic.GetClipRectangle(ImageType.ClockMinuteHand, 0),
                Color.White,
                GetMinutesAngle(), TextureStatic.GetOrigin(ImageType.ClockMinuteHand, 0), 1.0f, SpriteEffects.None,
                LayerDepth + 0.000001f);
        }
    }
}
