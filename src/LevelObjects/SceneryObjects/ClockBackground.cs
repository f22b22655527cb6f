/*
 * Draws a two-handed clock whose hand angles come from the backtrackable game clock scaled by
 * speed, and sounds chimes when the minute hand completes a turn. Update and Draw both settle a
 * pending reset first, so whichever runs after Reset re-anchors the clock time. Update then
 * detects the wrap, paces the chimes and records or restores state through the backtrack state
 * manager. With dark worlds enabled, the hands stay frozen at their start angles until Start is
 * called, then move on from that pose. lastRecordedTme, written at the end of every Update, is
 * what lets a reset keep the hands where they were.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.SceneryObjects
{
	internal class ClockBackground : LevelObject
	{
		private const float MinuteStartOffset = (float) Math.PI;
		private const float HourStartOffset = (float) (Math.PI * 5.0 / 4.0);

		private readonly ClockBackgroundBacktrackStateManager previousStates;
		public readonly float speed;
		public Vector2 Center;
		public int clockTicksRemaining;
		private bool hasTriedToPlayFirstChime;
		private bool isResetting;
		private long lastRecordedTme;
		public long nextClockTick;
		private float previousMinutesHandAngle;
		private long timeOffset;
		private float hourAngleOffset;
		private float minuteAngleOffset;
		private bool hasStarted;

		public ClockBackground(Level level, Vector2 center, float speed, float layerDepth) : base(level, layerDepth)
		{
			Center = center;
			this.speed = speed;

			// 423.3*speed is truncated to a whole number before the 1e7 factor, so with speed 1
			// the clock starts 4.23e9 ticks in, which puts the minute hand about 0.74 rad round.
			timeOffset = (long) (423.3f * this.speed) * 10000000;
			lastRecordedTme = GameClock.BacktrackNow;
			isResetting = false;
			nextClockTick = 0L;
			clockTicksRemaining = 0;
			// 100 is above any reduced angle, so the first Update already passes the "previous
			// angle past 3π/2" half of the wrap test.
			previousMinutesHandAngle = 100;
			hasTriedToPlayFirstChime = false;

			hourAngleOffset = HourStartOffset;
			minuteAngleOffset = MinuteStartOffset;
			hasStarted = false;
			previousStates = new ClockBackgroundBacktrackStateManager(this);
		}

		public void Start()
		{
			if (!hasStarted)
			{
				hasStarted = true;
				// With hasStarted true and the offsets holding the negated start angles,
				// GetHoursAngle returns raw - HourStartOffset; negating that stores
				// HourStartOffset - raw, so at this moment the hands read exactly their frozen
				// start angles and turn on from there.
				hourAngleOffset = -HourStartOffset;
				minuteAngleOffset = -MinuteStartOffset;

				hourAngleOffset = -GetHoursAngle();
				minuteAngleOffset = -GetMinutesAngle();
			}
		}

		private long GetCurrentTicks()
		{
			return (long) (GameClock.BacktrackNow*speed) + timeOffset;
		}

		public float GetHoursAngle()
		{
			if (GameWorld.EnableDarkWorlds)
			{
				if (!hasStarted)
				{
					return HourStartOffset;
				}
				// 4.32e11 is twelve times the minute hand's 3.6e10, so the hour hand makes one
				// turn per twelve minute-hand turns.
				return MathHelper.TwoPi*(GetCurrentTicks()/4.32e11f) + hourAngleOffset;
			}
			return MathHelper.TwoPi*(GetCurrentTicks()/4.32e11f);
		}

		public float GetMinutesAngle()
		{
			if (GameWorld.EnableDarkWorlds)
			{
				if (!hasStarted)
				{
					return MinuteStartOffset;
				}
				return MathHelper.TwoPi*(GetCurrentTicks()/3.6e10f) + minuteAngleOffset;
			}
			return MathHelper.TwoPi*(GetCurrentTicks()/3.6e10f);
		}

		private void ResolveReset()
		{
			isResetting = false;
			// Adding the clock difference times speed makes GetCurrentTicks return the value it
			// had at lastRecordedTme, so the hands keep their last angle however far the clock has
			// jumped.
			timeOffset += (long) ((lastRecordedTme - GameClock.BacktrackNow)*speed);
		}

		public override void Reset()
		{
			base.Reset();

			// Resolution waits for the next Update or Draw; history is cleared so backtracking
			// cannot restore states from before the reset.
			isResetting = true;
			previousStates.Clear();
			// With the offsets zeroed and hasStarted false, dark worlds show the start angles
			// again until Start is called.
			hourAngleOffset = 0;
			minuteAngleOffset = 0;
			hasStarted = false;
		}

		private int GetHour()
		{
			float hourHandAngle = GetHoursAngle()%MathHelper.TwoPi;

			float[] angles = new float[12];
			for (int i = 0; i < angles.Length; i++)
				angles[i] = Math.Abs((float) (Math.PI/6.0)*(1 + i)%MathHelper.TwoPi - hourHandAngle);
			int closestHour = 0;
			float closestHourAngle = float.MaxValue;

			for (int i = 0; i < angles.Length; i++)
			{
				if (angles[i] < closestHourAngle)
				{
					closestHourAngle = angles[i];
					closestHour = i;
				}
			}

			return closestHour + 1;
		}

		public override void Update()
		{
			base.Update();

			if (isResetting)
			{
				ResolveReset();
			}

			float minutesHandAngle = GetMinutesAngle()%MathHelper.TwoPi;

			if (!TimeBacktracker.IsActive() && previousMinutesHandAngle > MathHelper.Pi + MathHelper.PiOver2 && minutesHandAngle < MathHelper.PiOver2)
				//minute hand has just finished its cycle and started counting up.
			{
				if (GameWorld.EnableDarkWorlds)
				{
					// Dark worlds strike once; otherwise the count is the hour nearest the hour
					// hand, and nextClockTick 0 lets the first strike play at once.
					clockTicksRemaining = 1;
				}
				else
				{
					clockTicksRemaining = GetHour();
				}
				nextClockTick = 0;
			}
			previousMinutesHandAngle = minutesHandAngle;

			if (!TimeBacktracker.IsActive())
			{
				if (clockTicksRemaining > 0)
				{
					// The first nonzero count is dropped without sound; with the initial 100, a
					// clock first seen with its minute hand in the first quarter does not strike
					// on arrival.
					if (!hasTriedToPlayFirstChime)
					{
						hasTriedToPlayFirstChime = true;
						clockTicksRemaining = 0;
					}
					else if (GameClock.BacktrackNow >= nextClockTick)
					{
						clockTicksRemaining -= 1;
						// Further strikes of the same hour are spaced 1.2e7 backtrack-clock units
						// apart.
						nextClockTick = GameClock.BacktrackNow + (long) 1.2e7;
						GameWorld.audioManager.PlaySound(true, SoundType.ClockChime, 0.25f);
					}
				}
				// Each forward frame pushes a snapshot and each backtracking frame pops one, so
				// rewinding replays recorded states in reverse order.
				previousStates.Push();
			}
			else
			{
				previousStates.PopAndSet();
			}

			// Recorded after the state handling so ResolveReset measures the jump from the last
			// completed frame.
			lastRecordedTme = GameClock.BacktrackNow;
		}

		public override void Draw()
		{
			base.Draw();

			// Draw can run before Update after a reset, so it settles the reset too rather than
			// drawing the hands at the jumped time.
			if (isResetting)
			{
				ResolveReset();
			}

			Drawer.Draw(TextureStatic.Get(ImageType.ClockHourHand), Center, TextureStatic.GetClipRectangle(ImageType.ClockHourHand, 0),
				Color.White, GetHoursAngle(), TextureStatic.GetOrigin(ImageType.ClockHourHand, 0),
				1.0f, SpriteEffects.None, LayerDepth);
			// Drawn 0.002 deeper than the hour hand so the two hands never share a depth.
			Drawer.Draw(TextureStatic.Get(ImageType.ClockMinuteHand), Center, TextureStatic.GetClipRectangle(ImageType.ClockMinuteHand, 0),
				Color.White, GetMinutesAngle(), TextureStatic.GetOrigin(ImageType.ClockMinuteHand, 0),
				1.0f, SpriteEffects.None, LayerDepth + 0.002f);
		}
	}
}
