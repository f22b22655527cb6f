/*
 * Loads and frees one group of hub images as a unit, using its own ContentManager so that freeing
 * it disposes only what this group loaded. DoUnloadOrLoadCheck applies the group's flags in a
 * fixed order and, when a load should start, marks the group pending and returns true. Load then
 * fills TextureStatic's shared texture arrays. Unload disposes the group's textures, but while a
 * load is pending it only queues the request, and Load gives up at its next image. Reset reopens
 * loading after the latches the checks set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TheBridge.GameElements;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;

namespace TheBridge.Levels.Hub
{
    class HubContentCollection
    {
        /// <summary>
        /// Separate manager that shares the shared content's services and root folder; unloading it
        /// leaves assets loaded by other managers alone.
        /// </summary>
        public readonly ContentManager Content;
        private readonly List<ImageType> Names;

        readonly bool usePlayerPositionAsCameraPosition;

        public ContainingArea Area;

        public bool HasLoaded;

        //Mainly for backdrops which are backgrounds main backdrop parts which aren't presently displayed,
        //either because they no longer fit the background, because they are no longer valid, or simply
        //to conserve memory. They can be reloaded at any point.
        public bool OnlyLoadWhenMirrored;
        public bool OnlyUnloadWhenEnableFakeTree;
        public bool IsSpecialPlayerDrawnInverted;

        public bool IsSpecialAfterWorld3;

        public bool UnloadWhenPlayerNotAsleep;

        public bool DontLoadWhenNotStartingAsleep; //i.e. the player isn't in the sleeping or wakingup state.

        public bool ForceLoadedWhenEndingScreenShows;

        public bool IsSpecialHubUI;

        public bool isPending;
        /// <summary>
        /// allowLoad latches false and blocks loading until Reset; hasSlept records that the player
        /// was seen sleeping inside Area.
        /// </summary>
        bool allowLoad, hasSlept;

        /// <summary>
        /// Unload request made while a load was pending; Load or the next Unload consumes it.
        /// </summary>
        bool hasQueuedUnload;

        public static bool GameDrawSpinner = true;

        public HubContentCollection() : this(false)
        {
        }

        public HubContentCollection(bool onlyLoadWhenMirrored) : this(onlyLoadWhenMirrored, false)
        {
        }

        public HubContentCollection(bool onlyLoadWhenMirrored, bool onlyUnloadWhenEnableFakeTree)
            : this(onlyLoadWhenMirrored, onlyUnloadWhenEnableFakeTree, false)
        {
        }

        public HubContentCollection(bool onlyLoadWhenMirrored, bool onlyUnloadWhenEnableFakeTree, bool usePlayerPositionAsCameraPosition)
        {
            this.usePlayerPositionAsCameraPosition = usePlayerPositionAsCameraPosition;

            OnlyLoadWhenMirrored = onlyLoadWhenMirrored;
            Area = new ContainingArea();

            Content = new ContentManager(GameWorld.SharedContent.ServiceProvider, GameWorld.SharedContent.RootDirectory);

            HasLoaded = false;
            Names = new List<ImageType>();
            isPending = false;
            OnlyUnloadWhenEnableFakeTree = onlyUnloadWhenEnableFakeTree;
            UnloadWhenPlayerNotAsleep = false;
            IsSpecialPlayerDrawnInverted = false;
            DontLoadWhenNotStartingAsleep = false;
            ForceLoadedWhenEndingScreenShows = false;
            IsSpecialAfterWorld3 = false;
            IsSpecialHubUI = false;

            hasQueuedUnload = false;

            Reset();
        }

        public void Reset()
        {
            allowLoad = true;
            hasSlept = false;
        }

        public void Add(ImageType image)
        {
            if(!Names.Contains(image))
                Names.Add(image);
        }

        public bool DoUnloadOrLoadCheck(ref Vector2 cameraPosition, bool specialCaseForEndingScreen)
        {
            // The ending screen overrides every other rule: groups marked for it load once, and
            // all others unload.
            if(specialCaseForEndingScreen) {
                if(ForceLoadedWhenEndingScreenShows) {
                    if(!isPending && !HasLoaded) {
                        isPending = true;
                        return true;
                    }
                }
                else {
                    Unload();
                }

                return false;
            }

            // The hub UI group follows only BumperAndThumbstickDisplay, ignoring Area and
            // allowLoad.
            if(IsSpecialHubUI) {
                if(BumperAndThumbstickDisplay.NoLongerNeedsToBeLoaded()) {
                    Unload();
                    allowLoad = false;
                }
                else if(!isPending && !HasLoaded) {
                    isPending = true;
                    return true;
                }

                return false;
            }

            if(IsSpecialAfterWorld3 && !LevelManager.HasBeatenWorld(3, GameWorld.EnableDarkWorlds)) {
                Unload();
                return false;
            }

            // Any check that finds the player past these opening states latches loading off, so
            // the group loads only if the hub starts with the player arriving or asleep; the
            // fall-through at the end then unloads it.
            if(DontLoadWhenNotStartingAsleep && allowLoad && GameWorld.player != null &&
                GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Intro &&
                GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WaitingToBeDrawn &&
                GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Sleeping &&
                GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WakingUp) {
                allowLoad = false;
            }

            if(HasLoaded && UnloadWhenPlayerNotAsleep && GameWorld.player != null && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Intro
                && (GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WaitingToBeDrawn)) {
                Vector2 pos = usePlayerPositionAsCameraPosition && GameWorld.player != null && GameWorld.player.body != null ? GameWorld.player.body.Position : cameraPosition;
                if (Area.Contains(ref pos)) {
                    // Sleeping or WakingUp inside Area marks hasSlept; the first later check in
                    // any other state latches loading off and unloads. BeingDrawn marks and
                    // unloads in the same call.
                    if (GameWorld.player.state == LevelObjects.Mechanics.Enums.PlayerState.Sleeping || GameWorld.player.state == LevelObjects.Mechanics.Enums.PlayerState.WakingUp ||
                        GameWorld.player.state == LevelObjects.Mechanics.Enums.PlayerState.BeingDrawn)
                        hasSlept = true;

                    if (hasSlept && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Sleeping && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WakingUp) {
                        allowLoad = false;
                        Unload();
                        return false;
                    }
                }
            }

            // Once loaded, an inverted group is dropped as soon as the player is past the
            // drawing-in states.
            if(HasLoaded && IsSpecialPlayerDrawnInverted && GameWorld.player != null && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Intro
                && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WaitingToBeDrawn && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.BeingDrawn) {
                allowLoad = false;
                Unload();
                return false;
            }

            // Inverted groups may load only in the after-world-4 hub configuration, and a queued
            // unload blocks a new load until it is carried out.
            if(allowLoad && !hasQueuedUnload &&
                (!IsSpecialPlayerDrawnInverted || GameWorld.player != null && GameWorld.player.level != null && GameWorld.player.level.levelTitle == Levels.Enums.LevelTitle.HubWorldConfigurationAfterWorld4)) {
                Vector2 pos = usePlayerPositionAsCameraPosition && GameWorld.player != null && GameWorld.player.body != null ? GameWorld.player.body.Position : cameraPosition;
                if (Area.Contains(ref pos)) {
                    // Inside Area but needing mirroring without dark worlds falls through to the
                    // unload below.
                    if(!OnlyLoadWhenMirrored || GameWorld.EnableDarkWorlds) {
                        // True is returned only once per load; already loaded or pending returns
                        // false.
                        if(!HasLoaded && !isPending) {
                            isPending = true;
                            return true;
                        }
                        else return false;
                    }
                }
            }

            HubWorld hub = null;
             // Groups set to unload only with the fake tree stay loaded while the hub has it
             // disabled, and inverted ones also need the player being drawn; everything else that
             // reaches here unloads.
             if(OnlyUnloadWhenEnableFakeTree && GameWorld.player != null && GameWorld.player.level != null && (hub = GameWorld.player.level.LevelAsHubWorld) != null && !hub
                .enableFakeTree &&
                (!IsSpecialPlayerDrawnInverted || GameWorld.player == null || GameWorld.player.state == LevelObjects.Mechanics.Enums.PlayerState.BeingDrawn || GameWorld.player.state == LevelObjects.Mechanics.Enums.PlayerState.WaitingToBeDrawn)) {
                //just don't unload
            }
            else Unload();

            return false;
        }

        public bool Load(bool isThreaded)
        {
            if(!HasLoaded) {
                for(int i = 0; i < Names.Count; ++i) {
                    // Checked before each image, so a queued unload stops the pass, clears the
                    // flags as if nothing had loaded, and returns true.
                    if (hasQueuedUnload) {
                        isPending = false;
                        HasLoaded = false;
                        hasQueuedUnload = false;
                        return true;
                    }
                    ImageType name = Names[i];
                    try {
                        int image = (int)name;
                        // Animated images load the sheet of their first frame; a sheet already
                        // present and not disposed, whichever manager loaded it, is not reloaded.
                        if(TextureStatic.Sprites[image] != null) {
                            int sheet = (int)TextureStatic.Sprites[image][0].SpriteSheet;
                            // Content.Unload disposes textures, so disposed entries left in the
                            // shared arrays are loaded again here.
                            if(TextureStatic.SpriteSheetImages[sheet] == null || TextureStatic.SpriteSheetImages[sheet].IsDisposed)
                                TextureStatic.SpriteSheetImages[sheet] =
                                    Content.Load<Texture2D>(TextureStatic
                                    .NonSharedInfo[sheet].FilePath);
                        }
                        else if(!string.IsNullOrEmpty(TextureStatic.GetImageLocation(name)))
                            if(TextureStatic.SingleImages[image] == null || TextureStatic.SingleImages[image].IsDisposed) {
                                TextureStatic.SingleImages[image] = 
                                    Content.Load<Texture2D>(TextureStatic.GetImageLocation(name));
                                TextureStatic.AddOrigin(name);
                            }
                    }
                    catch(Exception ex) {
                        // A failed image stops the pass and returns false with HasLoaded still
                        // false.
                        GameWorld.DebugException(ex);
                        return false;
                    }
                }

                HasLoaded = true;

                isPending = false;
            }

            return true;
        }

        public void Unload()
        {
            // Already queued: if the load finished anyway, clear the queue and unload now;
            // otherwise the running load will act on it.
            if (hasQueuedUnload) {
                if (HasLoaded)
                    hasQueuedUnload = false;
                else return;
            }

            // A load in progress is not unloaded under it; the request is queued for Load to
            // honour.
            if(isPending) {
                hasQueuedUnload = true;
                return;
            }

            if(HasLoaded && Content != null) {
                try {
                    // Disposes every texture this manager loaded; on an exception the flags stay
                    // set, so a later Unload tries again.
                    Content.Unload();
                    HasLoaded = false;
                    isPending = false;
                }
                catch(Exception ex) {
                    GameWorld.DebugException(ex);
                }
            }
        }
    }
}
