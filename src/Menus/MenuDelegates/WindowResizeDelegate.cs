/*
 * Applies a display mode and back-buffer size chosen in a menu, then tells the renderer once if
 * anything changed. Run is rate-limited through a shared static timestamp. On entering full screen
 * it stores the windowed size in a static point. It then uses the largest full-screen resolution
 * the renderer reports, or falls back to a table scan. On leaving full screen it restores the
 * stored size or an explicitly given one. A separate step resizes the window when it stays
 * windowed but the requested size differs from the current one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Rendering;

namespace TheBridge.Menus.MenuDelegates
{
    class WindowResizeDelegate : IMenuDelegate
    {
        /// <summary>
        /// Shared by every instance and settable from outside. While it is zero, runs are never
        /// delayed and the field stays zero. Once it is non-zero, each run that gets through pushes
        /// it 3000000 GameClock.DTNow units ahead, and earlier runs return without doing anything.
        /// </summary>
        public static long NextWindowResizeDelegateAllowedRun = 0;

        /// <summary>
        /// Target mode. Width and height of zero mean "no explicit size", and the size steps below
        /// are then skipped.
        /// </summary>
        private readonly bool fullscreen;

        private readonly int height;

        private readonly int width;
        /// <summary>
        /// Static so the windowed size saved when entering full screen survives until a later
        /// instance leaves full screen. Point.Zero means nothing has been saved yet.
        /// </summary>
        private static Point resolutionBeforeFullScreen = Point.Zero;
        
        public WindowResizeDelegate(bool fullscreen, int width, int height)
        {
            this.fullscreen = fullscreen;
            this.width = width;
            this.height = height;
        }

        public void Run()
        {
            //can't resize too often. 
            if(GameClock.DTNow < NextWindowResizeDelegateAllowedRun)
            {
                return;
            }
            if(NextWindowResizeDelegateAllowedRun != 0)
                NextWindowResizeDelegateAllowedRun = GameClock.DTNow + 3000000L;
            
            var resolutionChange = false;
            if(fullscreen != GameWorld.graphicsManager.IsFullScreen)
            {
                if(fullscreen)
                {
                    // The current preferred size is captured before it is overwritten, so leaving
                    // full screen can restore it.
                    resolutionBeforeFullScreen.X = GameWorld.graphicsManager.PreferredBackBufferWidth;
                    resolutionBeforeFullScreen.Y = GameWorld.graphicsManager.PreferredBackBufferHeight;
                    var fullScreenSize = Drawer.GetLargestPossibleResolutionForFullScreen();
                    // Point.Zero from the renderer means no size was found. The resolution table
                    // is then scanned from last entry to first, and the first entry that fits
                    // within the current screen bounds in both dimensions is taken. If none fits,
                    // the back buffer size is left as it was.
                    if(fullScreenSize.Equals(Point.Zero))
                    {
                        for(var i = Drawer.Resolutions.Length - 1; i>= 0; i --)
                        {
                            if(Drawer.Resolutions[i].X <= Drawer.CurrentScreenBounds.X && Drawer.Resolutions[i].Y <= Drawer.CurrentScreenBounds.Y)
                            {
                                GameWorld.graphicsManager.PreferredBackBufferWidth = Drawer.Resolutions[i].X;
                                GameWorld.graphicsManager.PreferredBackBufferHeight = Drawer.Resolutions[i].Y;
                                break;
                            }
                        }
                    }
                    else
                    {
                        GameWorld.graphicsManager.PreferredBackBufferWidth = fullScreenSize.X;
                        GameWorld.graphicsManager.PreferredBackBufferHeight = fullScreenSize.Y;
                    }
                }
                else 
                {
                    // An explicit size replaces the saved one, so it also becomes the size
                    // restored on any later exit from full screen.
                    if(width != 0 && height != 0)
                    {
                        resolutionBeforeFullScreen.X = width;
                        resolutionBeforeFullScreen.Y = height;
                    }
                    // With no saved and no explicit size, the preferred size is left unchanged and
                    // only the full-screen flag flips.
                    if(!resolutionBeforeFullScreen.Equals(Point.Zero))
                    {
                        GameWorld.graphicsManager.PreferredBackBufferWidth = resolutionBeforeFullScreen.X;
                        GameWorld.graphicsManager.PreferredBackBufferHeight = resolutionBeforeFullScreen.Y;
                    }
                }
                resolutionChange = true;
                // The flag is set after the preferred size, so both are in place when the renderer
                // is notified.
                GameWorld.graphicsManager.IsFullScreen = fullscreen;

            }
            // Right after leaving full screen with an explicit size, the preferred size already
            // equals width and height, so this block finds nothing to change. It only acts on a
            // pure windowed resize.
            if(!fullscreen && width != 0 && height != 0)
            {
                if(width != GameWorld.graphicsManager.PreferredBackBufferWidth || height != GameWorld.graphicsManager.PreferredBackBufferHeight)
                {
                    resolutionChange = true;
                    GameWorld.graphicsManager.PreferredBackBufferWidth = width;
                    GameWorld.graphicsManager.PreferredBackBufferHeight = height;

                }
            }

            // The renderer is notified at most once per run, even when both the mode and the size
            // changed.
            if(resolutionChange)
            {
                Drawer.OnGraphicsChange();
            }
        }
    }
}
