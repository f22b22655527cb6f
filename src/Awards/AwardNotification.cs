/*
 * Shows a single award pop-up. Start captures the award's localized strings and slides a vertical
 * offset from 300 to 125. IterateMotion holds it there, then slides it to 299, and Finished
 * reports when that exit slide has settled. Update must be called every frame to advance the
 * tfloat, and Draw reads its current value to place the background, icon and two text lines. Reset
 * returns the instance to idle, and Start will not accept another award until that happens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.Awards
{
    internal class AwardNotification
    {
        /// <summary>
        /// 300 ms in TimeSpan ticks, matching the .3-second GoTo transitions used for both the
        /// entry and exit slides.
        /// </summary>
        private const long MoveTime = 300 * TimeSpan.TicksPerMillisecond;
        /// <summary>
        /// 450 * 100000 ticks is 4.5 seconds, the rest between the end of the entry slide and the
        /// start of the exit slide.
        /// </summary>
        private const long HoldTime = 450 * 100000L;
        private static Vector2 iconOrigin;
        /// <summary>
        /// Static, so all instances share it and each constructor rewrites it. Index 0 is the start
        /// offset, 1 the resting offset and 2 the exit offset.
        /// </summary>
        private static float[] targets;
        public AwardType awardType;
        /// <summary>
        /// Reset parks this at half of long.MaxValue, so doneTime - MoveTime stays a huge positive
        /// value and the exit check stays false until Start stores a real time.
        /// </summary>
        private long doneTime;
        public Vector2 drawPosition;
        private bool hasStarted;
        private bool hasStartedEnding;
        public tfloat offset;
        private string achievementUnlockedString = string.Empty;
        private string descriptionString = string.Empty;
        private string nameString = string.Empty;

        public AwardNotification()
        {
            targets = new[] { 300f, 125f , 299f};
            offset = new tfloat(targets[0]);
            Reset();
            iconOrigin = new Vector2(790, 0);
            drawPosition = new Vector2(960, 900);
        }

        public bool Finished
        {
            // True while idle, so a never-started notification counts as finished. Otherwise it
            // becomes true once the exit slide has begun and its transition has settled.
            get { return !hasStarted || (!offset.IsTransitioning && hasStartedEnding); }
        }

        public void Reset()
        {
            offset.Set(targets[0]);
            doneTime = long.MaxValue / 2;
            hasStarted = false;
            hasStartedEnding = false;
        }

        public void Start(AwardType awardType)
        {
            // Calls made while a notification is showing are ignored, so Reset must run before
            // another award can be shown.
            if (!hasStarted)
            {
                // Example: started at T, doneTime is T + 0.6 s + 4.5 s = T + 5.1 s. The exit slide
                // therefore begins at T + 4.8 s and ends near T + 5.1 s.
                doneTime = GameClock.DTNow + MoveTime * 2 + HoldTime;
                offset.GoTo(targets[1], .3f, true, TransitionType.Cubic);
                hasStarted = true;
                hasStartedEnding = false;

                this.awardType = awardType;
                achievementUnlockedString = StringManager.GetString(Phrase.AchievementUnlocked);
                // Award lookups subtract one from the enum value, so awardType must be at least 1
                // and no larger than the Awards count.
                descriptionString = StringManager.GetString(AwardManager.Awards[(int)this.awardType - 1].displayDescription);
                nameString = StringManager.GetString(AwardManager.Awards[(int)this.awardType - 1].displayName);
            }
        }

        public void Update()
        {
            IterateMotion();
        }

        private void IterateMotion()
        {
            // Advanced on every call, even when idle or finished, so the value Draw reads stays
            // current.
            offset.Update();
            if (Finished || !hasStarted)
            {
                return;
            }
            // Fires once, MoveTime before doneTime, which gives the exit slide exactly MoveTime to
            // finish by doneTime.
            if (GameClock.DTNow >= doneTime - MoveTime && !hasStartedEnding)
            {
                offset.GoTo(targets[2], .3f, true, TransitionType.Cubic);
                hasStartedEnding = true;
            }
        }

        public void Draw()
        {
            // This local hides the field. X is fixed at 1150 and Y follows the tween, so with
            // drawPosition (960, 900) the resting draw point is (2110, 1025).
            var offset = new Vector2(1150, this.offset.Value);
            if (hasStarted)
            {
                // The background's layer depth sits just below the 1f used by the icon and text,
                // which separates them in depth ordering.
                Drawer.Draw(TextureStatic.Get(ImageType.AwardBackground), drawPosition + offset,
                    TextureStatic.GetClipRectangle(ImageType.AwardBackground, 0), Color.White, 0,
                    TextureStatic.GetOrigin(ImageType.AwardBackground, 0), .9f * 1f, SpriteEffects.None, 1f - .00001f);

                Drawer.Draw(TextureStatic.Get(ImageType.AwardIcon, AwardManager.Awards[(int)awardType - 1].displayImageIndex),
                    drawPosition + offset,
                    TextureStatic.GetClipRectangle(ImageType.AwardIcon,
                        AwardManager.Awards[(int)awardType - 1].displayImageIndex), Color.White, 0,
                    iconOrigin + TextureStatic.GetOrigin(ImageType.AwardIcon,
                        AwardManager.Awards[(int)awardType - 1].displayImageIndex), .9f, SpriteEffects.None, 1f);

                // The effective scale of the first text line is .9 * .18 = .162.
                float scale = 0.18f;

                // The horizontal origin is (790 + 2500) / 4 = 822.5, which places the text left of
                // the draw point. The vertical origin is half the measured height plus 20.
                Drawer.DrawStringBold(achievementUnlockedString,
                    drawPosition + offset + new Vector2(-115, 0),
                    Color.White, 0,
                    new Vector2((iconOrigin.X + 2500f) / 4f, (Drawer.fontBold.MeasureString(nameString) / 2f).Y + 35f - 15f),
                    Vector2.One * .9f * scale, SpriteEffects.None, 1f);

                // Russian uses a smaller scale (.9 * .2 = .18 against .9 * .215 = .1935) and a
                // leftward shift of 150 instead of 110.
                scale = StringManager.CurrentLanguageIndex == (int)Language.Russian ? 0.2f : 0.215f;

                Drawer.DrawStringBold(nameString,
                    drawPosition + offset + new Vector2(StringManager.CurrentLanguageIndex == (int)Language.Russian ? -150 : -110, 0),
                    Color.White, 0,
                    new Vector2((iconOrigin.X + 2000f) / 4f, (Drawer.fontBold.MeasureString(descriptionString) / 2f).Y - 35f - 15f),
                    Vector2.One * .9f * scale, SpriteEffects.None, 1f);
            }
        }

        /// <summary>
        /// Variant for callers that position the notification themselves. The given offset replaces
        /// the tween, the icon and text are tinted by color, every element is faded by
        /// globalTransparency, and drawIcon can leave the icon out. It draws the award name and
        /// description.
        /// </summary>
        public void Draw(Vector2 offset, Color color, float globalTransparency, bool drawIcon)
        {
            if (hasStarted)
            {
                // The background is faded but not tinted, because it multiplies White rather than
                // color.
                Drawer.Draw(TextureStatic.Get(ImageType.AwardBackground), drawPosition + offset,
                    TextureStatic.GetClipRectangle(ImageType.AwardBackground, 0), Color.White * globalTransparency, 0,
                    TextureStatic.GetOrigin(ImageType.AwardBackground, 0), .9f * 1f, SpriteEffects.None, 1f - .00001f);
                if (drawIcon)
                {
                    Drawer.Draw(TextureStatic.Get(ImageType.AwardIcon, AwardManager.Awards[(int)awardType - 1].displayImageIndex),
                        drawPosition + offset,
                        TextureStatic.GetClipRectangle(ImageType.AwardIcon,
                            AwardManager.Awards[(int)awardType - 1].displayImageIndex), color * globalTransparency, 0,
                        iconOrigin + TextureStatic.GetOrigin(ImageType.AwardIcon,
                            AwardManager.Awards[(int)awardType - 1].displayImageIndex), .9f, SpriteEffects.None, 1f);
                }

                float scale = 0.18f;

                Drawer.DrawStringBold(nameString,
                    drawPosition + offset + new Vector2(-115, 0),
                    color * globalTransparency, 0,
                    new Vector2((iconOrigin.X + 2500f) / 4f, (Drawer.fontBold.MeasureString(nameString) / 2f).Y + 35f - 15f),
                    Vector2.One * .9f * scale, SpriteEffects.None, 1f);

                scale = StringManager.CurrentLanguageIndex == (int)Language.Russian ? 0.2f : 0.215f;

                Drawer.DrawStringBold(descriptionString,
                    drawPosition + offset + new Vector2(StringManager.CurrentLanguageIndex == (int)Language.Russian ? -150 : -110, 0),
                    color * globalTransparency, 0,
                    new Vector2((iconOrigin.X + 2000f) / 4f, (Drawer.font.MeasureString(descriptionString) / 2f).Y - 35f - 15f),
                    Vector2.One * .9f * scale, SpriteEffects.None, 1f);
            }
        }
    }
}
