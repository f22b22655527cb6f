/*
 * Moves a pool of seven cloud sprites rightward across the hub sky. CloudCollection seeds four
 * clouds at start, then spawns one into a free slot on a randomized timer. Cloud.Update moves each
 * active cloud at TimeBacktracker's speed and reverses it while backtracking. When a slot is
 * reused for a cloud that had left past the right edge, that cloud is recorded on a stack; during
 * backtracking the entries are popped in reverse order to put it back. Draw passes the camera and
 * offset values to each cloud, which picks a bridge or hub image.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.Rendering;

namespace TheBridge.Levels.Hub
{
    class Cloud
    {
        public Cloud (float layerDepth)
        {
            this.layerDepth = layerDepth;
            position = new Vector2 (-100000000.0f, -100000000.0f);
            isReady = true;
            speed = 0.0f;
        }

        readonly float layerDepth;
        ImageType image;
        /// <summary>
        /// False while the cloud is in flight; Go only starts a ready cloud, and Update and Draw
        /// skip ready ones.
        /// </summary>
        public bool isReady;
        public Vector2 position;
        float scale;
        float speed;

        public void Go (Vector2 initial, float speed, int imageIndex, float scale)
        {
            if (IsReady ())
            {
                isReady = false;
                this.speed = speed;
                position = new Vector2 (initial.X, initial.Y);
                this.scale = scale;

                // Indices 0–5 map to their own image; 6 or any other value falls back to Cloud6.
                switch (imageIndex)
                {
                    case 0:
                        image = ImageType.Cloud0;
                        break;
                    case 1:
                        image = ImageType.Cloud1;
                        break;
                    case 2:
                        image = ImageType.Cloud2;
                        break;
                    case 3:
                        image = ImageType.Cloud3;
                        break;
                    case 4:
                        image = ImageType.Cloud4;
                        break;
                    case 5:
                        image = ImageType.Cloud5;
                        break;
                    default:
                        image = ImageType.Cloud6;
                        break;
                }
            }
        }

        public bool IsReady ()
        {
            return isReady;
        }

        public void Update ()
        {
            if (!IsReady ())
            {
                // GetBacktrackSpeed scales the step and backtracking reverses its sign, so a
                // rewind retraces the path.
                position.X += speed * TimeBacktracker.GetBacktrackSpeed () * (TimeBacktracker.IsActive () ? -1 : 1);

                // Moving past 3420 or below −1500 frees the slot; spawning at exactly −1500 does
                // not trigger it.
                if (position.X > 3420 || position.X < -1500)
                {
                    isReady = true;
                }
            }
        }

        public ImageType GetCloudImage ()
        {
            // The stored image only selects one of seven cloud shapes; the drawn variant depends
            // on whether the player is on the bridge.
            switch (image)
            {
                case ImageType.Cloud0:
                    return HubWorld.IsPlayerOnTheBridge () ? ImageType.HubCloud0ShrouduWide : ImageType.HubCloud0u;

                case ImageType.Cloud1:
                    return HubWorld.IsPlayerOnTheBridge () ? ImageType.HubCloud1ShrouduWide : ImageType.HubCloud1u;

                case ImageType.Cloud2:
                    return HubWorld.IsPlayerOnTheBridge () ? ImageType.HubCloud2ShrouduWide : ImageType.HubCloud2u;

                case ImageType.Cloud3:
                    return HubWorld.IsPlayerOnTheBridge () ? ImageType.HubCloud3ShrouduWide : ImageType.HubCloud3u;

                case ImageType.Cloud4:
                    return HubWorld.IsPlayerOnTheBridge () ? ImageType.HubCloud4ShrouduWide : ImageType.HubCloud4u;

                case ImageType.Cloud5:
                    return HubWorld.IsPlayerOnTheBridge () ? ImageType.HubCloud5ShrouduWide : ImageType.HubCloud5u;
            }

            return HubWorld.IsPlayerOnTheBridge () ? ImageType.HubCloud6ShrouduWide : ImageType.HubCloud6u;
        }

        public void Draw (Vector2 cameraCenter, float drawOffsetX, float drawOffsetY, float scale, Vector2 literalOffset)
        {
            if (!IsReady ())
            {
                Vector2 screenCoordinates = cameraCenter;

                screenCoordinates.X += (drawOffsetX + position.X) * scale;
                // Layer depth splits the pool. Depths of 0.0013 or more sit 50 screen units lower,
                // because 50 / scale is multiplied by scale again, and draw at half opacity.
                // Shallower clouds draw at 0.75 opacity.
                screenCoordinates.Y += (drawOffsetY + position.Y + (layerDepth < 0.0013f ? 0.0f : 50.0f / scale)) * scale;

                ImageType textureType = GetCloudImage ();

                Drawer.Draw (TextureStatic.Get (textureType), screenCoordinates + literalOffset, TextureStatic.GetClipRectangle (textureType), (layerDepth < 0.0013f ? Color.White * 0.75f : Color.White * 0.5f), 0.0f, TextureStatic.GetOrigin (textureType), this.scale * scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, layerDepth);
            }
        }
    }

    class CloudCollection
    {
        public CloudCollection ()
        {
            clouds = new Cloud[7];

            for (int i = 0; i < clouds.Length; ++i)
            {
                // Slots 0, 2, 4 and 6 get depths 0.0016–0.0022, and slots 1, 3 and 5 get
                // 0.0002–0.0006; Cloud.Draw uses the depth to pick the offset and opacity.
                clouds[i] = new Cloud (0.0001f * (i + 1) + ((i % 2 == 0) ? 0.0015f : 0.0f));
            }

            random = new Random ();
            nextCloudTime = GameClock.BacktrackNow;
            hasMadeInitialClouds = false;
            cloudTimeAndIndexBacktrackStack = new Stack<LongIntV2> ();
        }

        readonly Cloud[] clouds;
        readonly Random random;
        bool hasMadeInitialClouds;
        long nextCloudTime;
        /// <summary>
        /// Each entry holds the spawn time, slot and position of a cloud that had left past the
        /// right edge when its slot was reused.
        /// </summary>
        Stack<LongIntV2> cloudTimeAndIndexBacktrackStack;

        public void Update ()
        {
            if (!hasMadeInitialClouds)
            {
                hasMadeInitialClouds = true;

                // Seeds slots 0–3 at x = −600, 300, 1200 and 2100, with heights from −375 to −275
                // and scales from 1.75 to 2.25.
                for (int i = 0; i < 4; ++i)
                {
                    float initialHeight = (float) random.NextDouble () * 100 - 375;
                    float scale = 2.0f * (1.0f + 0.25f * (float) (random.NextDouble() - 0.5f));
                    float initialX = -1500 + (i + 1) * 900;

                    // The base speed (20 + 40·scale) / 120 ranges from 0.75 to about 0.917 and is
                    // multiplied by 3420 / (3420 − x). For example, x = −600 gives 3420 / 4020 ≈
                    // 0.85.
                    clouds[i].Go (new Vector2 (initialX, initialHeight), 3420.0f / (3420.0f - initialX) * (20 + scale * 40) / 120.0f, i, scale);
                }
            }

            // At most one entry is restored per Update, once the rewound clock falls before its
            // recorded time. The cloud reappears at its exit point and, moving in reverse, drifts
            // back into view.
            if (TimeBacktracker.IsActive () && cloudTimeAndIndexBacktrackStack.Count > 0 && GameClock.BacktrackNow < cloudTimeAndIndexBacktrackStack.Peek ().Item1)
            {
                LongIntV2 longIndexVector = cloudTimeAndIndexBacktrackStack.Pop ();

                clouds[longIndexVector.Item2].position = longIndexVector.Item3;
                clouds[longIndexVector.Item2].isReady = false;
            }

            for (int i = 0; i < clouds.Length; ++i)
            {
                clouds[i].Update ();
            }

            if (!TimeBacktracker.IsActive () && nextCloudTime <= GameClock.BacktrackNow)
            {
                for (int i = 0; i < clouds.Length; ++i)
                {
                    if (clouds[i].IsReady ())
                    {
                        // Only clouds that left past the right edge are recorded; one that left on
                        // the left is not.
                        if (clouds[i].position.X > 3420.0f)
                        {
                            cloudTimeAndIndexBacktrackStack.Push (new LongIntV2 (GameClock.BacktrackNow, i, clouds[i].position));
                        }

                        float initialHeight = (float) random.NextDouble () * 100 - 375;
                        float scale = 2.0f * (1.0f + 0.25f * (float) (random.NextDouble () - 0.5f));

                        // Slot i always uses cloud image i, so slot 6 is the only one drawn with
                        // Cloud6.
                        clouds[i].Go (new Vector2 (-1500.0f, initialHeight), (20 + scale * 40) / 120.0f, i, scale);
                        // The next spawn comes 71,400,000 to about 271,400,000 units later, and
                        // break limits spawning to one cloud per due time. If no slot is free, the
                        // time is not advanced and the check repeats next Update.
                        nextCloudTime = GameClock.BacktrackNow + (long) ((35700000 + random.Next (100000000)) * 2.0f);
                        break;
                    }
                }
            }
        }

        public void Draw (Vector2 cameraCenter, float drawOffsetX, float drawOffsetY, float scale, Vector2 literalOffset)
        {
            for (int i = 0; i < clouds.Length; ++i)
            {
                clouds[i].Draw (cameraCenter, drawOffsetX, drawOffsetY, scale, literalOffset);
            }
        }

        /// <summary>
        /// Item1 is the BacktrackNow time, Item2 the slot index and Item3 the cloud position.
        /// </summary>
        class LongIntV2
        {
            public LongIntV2 (long item1, int item2, Vector2 item3)
            {
                Item1 = item1;
                Item2 = item2;
                Item3 = item3;
            }

            public long Item1;
            public int Item2;
            public Vector2 Item3;
        }
    }
}
