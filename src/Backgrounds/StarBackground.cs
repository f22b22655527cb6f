/*
 * Runs a twinkling star field. Reset schedules 450 stars at random screen positions with staggered
 * start times. Update moves due stars from the waiting queue into the active list and recycles
 * finished ones into the queue with a later time. Draw renders the active stars, faded by the
 * player's height. The queue stays ordered by start time because each recycled star takes its time
 * from the ever-growing nextShineTime.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.Backgrounds
{
    internal class StarBackground
    {
        /// <summary>
        /// Exclusive upper bound, in GameClock units, of the random gap added between consecutively
        /// scheduled stars.
        /// </summary>
        private const int RandomTicksCapBetweenBlinks = 900000;
        private readonly List<StarShiner> activeStars;
        private readonly Random random;
        private readonly Queue<StarShiner> waitingStars;
        private long nextShineTime;

        public StarBackground()
        {
            random = new Random();
            activeStars = new List<StarShiner>();
            waitingStars = new Queue<StarShiner>();
        }

        public void Reset()
        {
            activeStars.Clear();
            waitingStars.Clear();
            nextShineTime = 0;
            for (int i = 0; i < 450; i++)
            {
                // Positions are shifted by Drawer.Center into screen-centered coordinates, and
                // scale lies in [0.6, 1.0).
                waitingStars.Enqueue(new StarShiner(new Vector2(random.Next(1920), random.Next(1080)) - Drawer.Center, nextShineTime, (float)random.NextDouble() * .4f + .6f));
                nextShineTime += random.Next(RandomTicksCapBetweenBlinks);
            }
        }

        public void Update()
        {
            while (waitingStars.Count > 0)
            {
                StarShiner star = waitingStars.Peek();
                // Only the head is checked, and the loop stops at the first star that is not yet
                // due, since every later one starts no earlier.
                if (GameClock.Now >= star.startTime)
                {
                    // Restamping with the current time makes the star's pulse begin now, even if
                    // it was scheduled earlier.
                    star.startTime = GameClock.Now;
                    activeStars.Add(waitingStars.Dequeue());
                }
                else break;
            }

            // Walking backwards keeps RemoveAt from shifting an unvisited entry into the current
            // slot.
            for (int i = activeStars.Count - 1; i >= 0; i--)
            {
                if (!activeStars[i].Update())
                {
                    nextShineTime += random.Next(RandomTicksCapBetweenBlinks);
                    activeStars[i].startTime = nextShineTime;
                    waitingStars.Enqueue(activeStars[i]);
                    activeStars.RemoveAt(i);
                }
            }
        }

        public void Draw()
        {
            // Nothing is drawn while more than 50 stars are active at once.
            if (activeStars.Count > 50) return;
            // Opacity falls linearly as the player's Y grows. It is about 0.96 at Y = 0, zero from
            // about Y = 3280, and full below about Y = -133.
            float transparency = 1f - MathHelper.Clamp(
                0.00029295444f * GameWorld.player.body.Position.Y + 0.03910942f, 0, 1);
            for (int i = 0; i < activeStars.Count; i++)
            {
                activeStars[i].Draw(transparency);
            }
        }
    }
}
