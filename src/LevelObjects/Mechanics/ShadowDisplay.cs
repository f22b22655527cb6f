/*
 * Builds and draws a soft shadow for one DynamicBody. It casts rays from points spread across the
 * body through a physics world and stamps a shadow sprite along the hit points. Two background
 * tasks share a 64-slot registry of displays, and each task owns its own static clone of the
 * level's physics world. About every 50 ms each task runs ComputeDrawSpots on every registered
 * display that is neither claimed nor in synchronous mode. ComputeDrawSpots fills renderBuffer and
 * Draw replays it once per draw offset, so the drawn shadow can trail the computation by a cycle.
 * Displays flagged isApple, or put in synchronous mode by TemporarilyDrawSync, compute inside Draw
 * on the level's own world. StopThread and ResumeThread form a counted pause around rebuilds of
 * the shared static state.
 */
using System;
using System.Xml.Serialization;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.Levels;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheBridge.LevelObjects.Mechanics
{
    /// <summary>
    /// A display does no work until Draw is called. ComputeDrawSpots returns early while
    /// hasDrawBeenCalled is false, so the first Draw only replays the buffer the constructor
    /// terminated at entry 0.
    /// </summary>
    class ShadowDisplay
    {
        /// <summary>
        /// Per-stamp scratch vectors shared by every ComputeDrawSpots call on this instance. The
        /// claim under inUseLock in ShadowFinderThread stops the two background tasks from working
        /// on the same slot together.
        /// </summary>
        private Vector2 tempV2pos;
        private Vector2 tempV2rot;

		/// <summary>
		/// Squared limit of 200 units from the body centre. A traced point beyond it fades out and
		/// is pinned to its previous position.
		/// </summary>
		private readonly float MaxDistanceSqaured;
		/// <summary>
		/// Count of rays spread across the body's width and cast along the body's average vector;
		/// they feed sides 2 and 3, the dropped shadow.
		/// </summary>
		private readonly int NumberOfHorizontalPoints;
		/// <summary>
		/// Count of rays spread between halfHeightTop and halfHeightBottom and cast along
		/// LightDirection; they feed sides 0 and 1.
		/// </summary>
		private readonly int NumberOfVerticalPoints;
		private readonly DynamicBody body;
		private readonly Key bodyAsKey;
		private readonly Player bodyAsPlayer;
		private readonly bool bodyIsBall;
		private readonly Rectangle? clip;
		private readonly bool isApple;
		private readonly float normalAverageHalfHeightBottom;
		private readonly float normalAverageHalfHeightTop;
		private readonly Vector2 origin;
		/// <summary>
		/// All traced points, with the vertical ones first (indices 0 to NumberOfVerticalPoints-1)
		/// and the horizontal ones after. DivideLeftAndRight copies references into
		/// leftRightHorizontalPoints, so a change made through a side array changes the same point
		/// here.
		/// </summary>
		private readonly ShadowPoint[] points;
		/// <summary>
		/// Reused point for the cast from superTop that lifts the layer depth of the two points
		/// ranked nearest f.
		/// </summary>
		private readonly ShadowPoint reverseCast;
		private readonly float shadowWidth;
		/// <summary>
		/// When true, only sides 0 and 1 are traced and drawn: no horizontal rays, no horizontal
		/// split, and one depth-correction pass.
		/// </summary>
		private readonly bool skipDropedShadow;
		private readonly Texture2D texture;
		/// <summary>
		/// Added to every stamp through reverseCastDir.
		/// </summary>
		public Vector2 AppliedOffset;
		/// <summary>
		/// Unit vector (0.5, 0.8660254) set in the constructor. Shadow rays run 300 units along it,
		/// and blocker probes run 400 units against it.
		/// </summary>
		public Vector2 LightDirection;
		public float Scale;
		/// <summary>
		/// Starts at 0 for a Player and 1 otherwise; ComputeDrawSpots calls Update on it every
		/// cycle and multiplies its Value into every stamp's alpha.
		/// </summary>
		public tfloat Transparency;
		public float TransparencyOverride;
        /// <summary>
        /// Reused one-element array so Draw(Vector2) can forward to Draw(Vector2[]) without
        /// allocating each frame.
        /// </summary>
        private readonly Vector2[] tempSingleArray = new Vector2[1];
		/// <summary>
		/// Reused stamp colour; ComputeDrawSpots sets all four channels to the same computed byte
		/// before storing it.
		/// </summary>
		private Color tempColor = new Color(1f, 1f, 1f, 1f);

        public ShadowDisplay(DynamicBody body, float normalAverageHalfHeightTop, float normalAverageHalfHeightBottom, float shadowWidth, float shadowScale)
        {
            // Constructing any display empties the shared clones and the registry. The next Draw
            // of each async display then re-clones the level world and registers itself again.
            ClearStatics();
            hasDrawBeenCalled = false;
            // Holds at most 128 stamps. Marking entry 0 as Terminate makes Draw stop at once until
            // a compute fills the buffer.
            renderBuffer = new RenderingData[128];
            renderBuffer[0].Terminate = true;

            // Only the first construction starts the two tasks, with indices 0 and 1; each task
            // uses the physicsSimulators slot with its own index.
            if (!HasInitiallizedThread)
            {
                WorkQueue.CreateAsyncTask(ShadowFinderThread, false, 0);
                WorkQueue.CreateAsyncTask(ShadowFinderThread, false, 1);
                HasInitiallizedThread = true;
            }

            LightDirection = new Vector2(0.5f, 0.8660254f);

            // A non-zero width of 18 or less marks the body as isApple. Such a body gets 32 rather
            // than 64 base vertical points, a straight-down axis, and always computes
            // synchronously in Draw.
            isApple = shadowWidth != 0 && shadowWidth <= 18;
            // Point density scales with total half-height: a top plus bottom of 105 gives density
            // 1.
            var shadowPointDensity = normalAverageHalfHeightTop + normalAverageHalfHeightBottom;
            shadowPointDensity /= 105f;

            // Example: density 1, shadowScale 1, not isApple and not a Key gives 64 × 1 × 0.65 =
            // 41.6, truncated to 41 vertical points.
            NumberOfVerticalPoints = (int)(((isApple || (body as Key) != null) ? 32 : 64) * shadowPointDensity * 0.65f * shadowScale);
            var shadowWidthDensity = shadowWidth / 50f;
            // Example: a shadowWidth of 50 gives 12 × 1 = 12 horizontal points; a shadowWidth of 0
            // gives none.
            NumberOfHorizontalPoints = (int)(12 * shadowWidthDensity);

            this.shadowWidth = shadowWidth;
            MaxDistanceSqaured = 200 * 200;
            pointSimplificationTransparencyMultiplier = 1f;

            // Outside hub and hallway levels both point counts are halved by integer division (41
            // becomes 20, 12 becomes 6), and stamp alpha is multiplied by 1.414 in
            // ComputeDrawSpots.
            if (body.level != null && !LevelTitleHelper.IsHubOrHallway(body.level.levelTitle))
            {
                pointSimplificationTransparencyMultiplier = 1.414f;
                NumberOfVerticalPoints /= 2;
                NumberOfHorizontalPoints /= 2;
            }

            TransparencyOverride = 1.0f;
            Scale = 1.0f;
            AppliedOffset = Vector2.Zero;
            timesToDrawSync = 0;

            if (body as Player != null)
            {
                Transparency = new tfloat(0f);
            }
            else
            {
                Transparency = new tfloat(1f);
            }

            this.body = body;
            this.normalAverageHalfHeightTop = normalAverageHalfHeightTop;
            this.normalAverageHalfHeightBottom = normalAverageHalfHeightBottom;
            // The vertical and horizontal rays share one array, in that order, which
            // ComputeDrawSpots and DivideLeftAndRight index into by offset.
            points = new ShadowPoint[NumberOfVerticalPoints + NumberOfHorizontalPoints];
            reverseCast = new ShadowPoint();
            // Slots 0 and 1 receive the two halves of the vertical run, and slots 2 and 3 the two
            // halves of the horizontal run. Each slot is sized to the full run because a split can
            // put every point on one side.
            leftRightHorizontalPoints = new FixedArray4<ShadowPoint[]>();
            leftRightHorizontalPoints[0] = new ShadowPoint[NumberOfVerticalPoints];
            leftRightHorizontalPoints[1] = new ShadowPoint[NumberOfVerticalPoints];
            leftRightHorizontalPoints[2] = new ShadowPoint[NumberOfHorizontalPoints];
            leftRightHorizontalPoints[3] = new ShadowPoint[NumberOfHorizontalPoints];

            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new ShadowPoint();
            }

            // Per-side alpha weights for sides 0 to 3. ComputeDrawSpots overwrites slots 0 and 1
            // every cycle, and overwrites slots 2 and 3 only when the dropped shadow is traced.
            leftRightHLeftHRightPointsTransparencies = new FixedArray4<float>();
            leftRightHLeftHRightPointsTransparencies[0] = 0.25f; leftRightHLeftHRightPointsTransparencies[1] = 0.25f;
            leftRightHLeftHRightPointsTransparencies[2] = 1.0f; leftRightHLeftHRightPointsTransparencies[3] = 1.0f;
            bodyAsKey = this.body as Key;
            bodyAsPlayer = this.body as Player;
            bodyIsBall = this.body is Platforms.Death.DeathBall;
            // isApple bodies, DeathBall bodies and Keys use only the vertical shadow.
            skipDropedShadow = isApple || bodyIsBall || bodyAsKey != null;
            texture = TextureStatic.Get(ImageType.PlayerShadow);
            clip = TextureStatic.GetClipRectangle(ImageType.PlayerShadow, 0);
            origin = TextureStatic.GetOrigin(ImageType.PlayerShadow, 0);
        }

        /// <summary>
        /// Set once the two background tasks exist; ResumeThread only marks tasks as running when
        /// this is true.
        /// </summary>
        private static bool HasInitiallizedThread = false;
        /// <summary>
        /// Registry scanned by the background tasks and indexed by the body's DynamicBodyIndex.
        /// Draw fills it, and ClearStatics empties it.
        /// </summary>
        private static ShadowDisplay[] allShadowDisplays = new ShadowDisplay[64];
        /// <summary>
        /// Per-slot claim flags, set under inUseLock, so each registered display is computed by at
        /// most one background task at a time.
        /// </summary>
        private static bool[] shadowDisplaysInUse = new bool[64];
        private static object inUseLock = new object();
        /// <summary>
        /// One static clone of the level world per background task, built by ClonePhysicsSimulator
        /// and cleared by ClearStatics.
        /// </summary>
        private static World[] physicsSimulators = new World[2];
        /// <summary>
        /// Per task, the last Block body found in the real world and its clone in the shadow world.
        /// ComputeDrawSpots copies the real position onto the clone each cycle.
        /// </summary>
        private static Body[] realWorldBlockReferences = new Body[2];
        private static Body[] shadowWorldBlockReferences = new Body[2];

        /// <summary>
        /// Nesting count of StopThread calls not yet matched by ResumeThread; tasks idle while it
        /// is above zero.
        /// </summary>
        private static int ThreadWaitCalls = 0;
        /// <summary>
        /// Each task sets its flag while it is working and clears it while idling, and StopThread
        /// waits on these flags.
        /// </summary>
        private static bool[] IsThreadRunning = new bool[2];
        public static bool SleepSecondShadowThread = false;

        /// <summary>
        /// True if either background task reports that it is working.
        /// </summary>
        private static bool HasRunningThread()
        {
            for(int i = 0; i < IsThreadRunning.Length; i++)
            {
                if(IsThreadRunning[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raises the pause count, then polls every 10 ms until both tasks report idle. If the
        /// tasks were never started, both flags are false and this returns at once.
        /// </summary>
        public static void StopThread()
        {
            ThreadWaitCalls++;
            while (HasRunningThread())
            {
                WorkQueue.ThreadSleep(10);
            }
        }

        /// <summary>
        /// Lowers the pause count. When the count reaches zero or below, it resets the count to 0
        /// and, if the tasks exist, marks them as running, so a later StopThread waits for them to
        /// acknowledge the pause again.
        /// </summary>
        public static void ResumeThread()
        {
            ThreadWaitCalls--;
            if(ThreadWaitCalls <= 0)
            {
                if (HasInitiallizedThread)
                {
                    for (int i = 0; i < IsThreadRunning.Length; i++)
                    {
                        IsThreadRunning[i] = true;
                    }
                }
                ThreadWaitCalls = 0;
            }
        }

        /// <summary>
        /// Background loop for one task index, which runs until the game exits. Each pass waits
        /// while paused, paces itself to about 50 ms, then computes every registered display that
        /// is free, not in synchronous mode, and whose task has a world clone.
        /// </summary>
        private static void ShadowFinderThread(object input)
        {
            int threadIndex = (int)input;
            long lastTimeCycled = DateTime.UtcNow.Ticks;

            while (!GameWorld.HasExitedGame)
            {
                // While paused, the task reports itself idle every 50 ms, which is what StopThread
                // waits for, and it returns immediately if the game exits.
                while (ThreadWaitCalls > 0)
                {
                    IsThreadRunning[threadIndex] = false;
                    WorkQueue.ThreadSleep(50);

                    if (GameWorld.HasExitedGame)
                    {
                        return;
                    }
                }
                IsThreadRunning[threadIndex] = true;

                long currentTime = DateTime.UtcNow.Ticks;
                // This is the time left until 50 ms have passed since the previous pass. Example:
                // a pass started 20 ms ago leaves 30, so the task sleeps 30 ms; after 70 ms the
                // value is -20 and the task does not sleep.
                long msSinceLastCycle = (((50L * TimeSpan.TicksPerMillisecond) - (currentTime - lastTimeCycled)) / TimeSpan.TicksPerMillisecond);

                if(msSinceLastCycle > 0)
                {
                    WorkQueue.ThreadSleep((int)msSinceLastCycle);
                }
                lastTimeCycled = currentTime;

                for (int i = 0; i < allShadowDisplays.Length; i++)
                {
                    var shadowDisplay = allShadowDisplays[i];

                    // Displays with timesToDrawSync above zero are computed by their own Draw
                    // instead, so the tasks leave them alone.
                    if (shadowDisplay != null && physicsSimulators[threadIndex] != null && shadowDisplay.timesToDrawSync <= 0)
                    {
                        var shadowDisplayInUse = false;
                        // The claim is checked and set under the lock, so if both tasks reach the
                        // same slot only one of them computes it.
                        lock (inUseLock)
                        {
                            if (shadowDisplaysInUse[i])
                            {
                                shadowDisplayInUse = true;
                            }
                            else
                            {
                                shadowDisplaysInUse[i] = true;
                            }
                        }

                        if (shadowDisplayInUse)
                        {
                            continue;
                        }

                        // The task passes its own clone and block references, so the two tasks
                        // never step through the same World.
                        shadowDisplay.ComputeDrawSpots(physicsSimulators[threadIndex],
                            realWorldBlockReferences[threadIndex], shadowWorldBlockReferences[threadIndex]);
                        shadowDisplaysInUse[i] = false;
                    }
                }
            }

            IsThreadRunning[threadIndex] = false;
        }

        /// <summary>
        /// Pauses the tasks, drops both world clones, their block references and every registry
        /// entry, then resumes. The next async Draw rebuilds the clones.
        /// </summary>
        public static void ClearStatics()
        {
            StopThread();

            for (int i = 0; i < physicsSimulators.Length; i++)
            {
                physicsSimulators[i] = null;
                realWorldBlockReferences[i] = null;
                shadowWorldBlockReferences[i] = null;
            }

            for(int i = 0; i < allShadowDisplays.Length; i++)
            {
                allShadowDisplays[i] = null;
            }

            ResumeThread();
        }

        /// <summary>
        /// Casts from start to end and records the nearest accepted hit in shadowPoint. It returns
        /// true if any hit was accepted, and it sets the point's LayerDepth to the hit depth, or to
        /// -1 when no depth applies.
        /// </summary>
        private bool GetRayCast(World physicsSimulator, ShadowPoint shadowPoint, Vector2 start, Vector2 end)
        {
            // Set first so that a miss leaves the point at the ray's far end; its normal and angle
            // then keep the values from the previous cycle.
            shadowPoint.Position = end;
            RaycastCallbackData callbackData = new RaycastCallbackData();
            // Sentinel value: if it survives the cast, no hit supplied an override and
            // layerDepthOverride keeps its current value.
            callbackData.activeCallbackLayerDepthOverride = -5674.592f;
            callbackData.activeCallbackBestDepth = -1f;
            callbackData.activeCallbackShadowPoint = shadowPoint;
            callbackData.activeCallbackBody = body;
            // Hits are compared by ray fraction, so the best value starts above any fraction.
            callbackData.activeCallbackBestValue = float.MaxValue;
            physicsSimulator.RayCast(ref callbackData,
                start, end);

            callbackData.activeCallbackShadowPoint = null;
            callbackData.activeCallbackBody = null;

            if (callbackData.activeCallbackLayerDepthOverride != -5674.592f)
            {
                layerDepthOverride = callbackData.activeCallbackLayerDepthOverride;
            }

            shadowPoint.LayerDepth = callbackData.activeCallbackBestDepth;

            return callbackData.activeCallbackBooleanToReturn;
        }

        /// <summary>
        /// Ray callback for shadow traces. It accepts a hit on a PhysicalBody that is static or not
        /// SkipShadowIfDynamic, that the caster's first fixture does not filter out (unless the
        /// caster IsInInsidePartOfPRR), that is not IsShadowIgnored, and that lies nearer than any
        /// hit so far.
        /// </summary>
        public static float StandardRaycastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction, ref RaycastCallbackData callbackData)
        {
            PhysicalBody outObj;
            outObj = fixture.Body.UserData as PhysicalBody;
            if (outObj != null)
            {
                if (fixture.Body.BodyType == BodyType.Static || !outObj.SkipShadowIfDynamic)
                {
                    if (!callbackData.activeCallbackBody.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(fixture) || (callbackData.activeCallbackBody.IsInInsidePartOfPRR && !outObj.SkipShadowIfDynamic))
                    {
                        // Keeping the smallest fraction selects the hit nearest the ray start,
                        // whatever order fixtures are reported in.
                        if (!outObj.IsShadowIgnored && fraction < callbackData.activeCallbackBestValue)
                        {
                            callbackData.activeCallbackBooleanToReturn = true;
                            callbackData.activeCallbackBestValue = fraction;
                            callbackData.activeCallbackShadowPoint.Position = point;
                            callbackData.activeCallbackShadowPoint.Normal = normal;

                            // For these bodies the best depth ends at -1, so only the override,
                            // which GetRayCast copies into layerDepthOverride, carries the body's
                            // depth, and only when
                            // UseThisLayerDepthForShadowsIfNoOtherPlatformFound is set.
                            if (outObj.DisregardShadowLayerDepthCalculation)
                            {
                                if (outObj.UseThisLayerDepthForShadowsIfNoOtherPlatformFound)
                                {
                                    callbackData.activeCallbackLayerDepthOverride = outObj.LayerDepth;
                                    callbackData.activeCallbackBestDepth = outObj.LayerDepth;
                                }
                                callbackData.activeCallbackBestDepth = -1f;
                            }
                            else if (!outObj.SkipShadowIfDynamic)
                            {
                                callbackData.activeCallbackBestDepth = (fixture.Body.UserData as PhysicalBody).LayerDepth;
                            }
                            else if (outObj.collidableFriends != null)
                            {
                                callbackData.activeCallbackBestDepth = -1f;
                                if (outObj.collidableFriends.Count > 0 
                                    && outObj.collidableFriends[0].body.FixtureList.Count > 0 
                                    && callbackData.activeCallbackBody.body.FixtureList.Count > 0 
                                    && !callbackData.activeCallbackBody.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(outObj.collidableFriends[0].body.FixtureList[0]))
                                {
                                    callbackData.activeCallbackBestDepth = (fixture.Body.UserData as PhysicalBody).LayerDepth;
                                }
                            }
                        }
                    }
                }
            }

            // In Farseer a return of -1 means ignore this fixture and continue, so every fixture
            // on the ray is visited and the nearest is chosen through activeCallbackBestValue.
            return -1.0f;
        }

        /// <summary>
        /// Casts 400 units from start toward the light and returns the squared distance to the
        /// nearest qualifying static blocker, or float.MaxValue when nothing is recorded.
        /// </summary>
        private float GetClosestOppositeDistanceSquared(World physicsSimulator, Vector2 start)
        {
            RaycastCallbackData callbackData = new RaycastCallbackData();
            callbackData.raycastCallbackType = 1;
            callbackData.activeCallbackBestValue = float.MaxValue;
            callbackData.activeCallbackBody = body;
            callbackData.activeCallbackStart = start;
            physicsSimulator.RayCast(ref callbackData,
                start, start - 400 * LightDirection);
            callbackData.activeCallbackBody = null;
            return callbackData.activeCallbackBestValue;
        }

        /// <summary>
        /// Records the smallest squared distance from the cast start to a static fixture that the
        /// caster does not filter out, that is not in collision group -2, and whose PhysicalBody is
        /// not NeverUseAsShadowBlocker; it returns -1 so every fixture is visited.
        /// </summary>
        public static float ClosestOppositeDistanceSquaredCallback(Fixture fixture, Vector2 point, ref RaycastCallbackData callbackData)
        {
            if (fixture.Body.BodyType == BodyType.Static && !callbackData.activeCallbackBody.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(fixture) 
                && fixture.CollisionFilter.CollisionGroup != -2)
            {
                PhysicalBody outObj;
                outObj = fixture.Body.UserData as PhysicalBody;
                if (outObj != null && !outObj.NeverUseAsShadowBlocker)
                {
                    float distanceSquared = (point - callbackData.activeCallbackStart).LengthSquared();
                    if (distanceSquared < callbackData.activeCallbackBestValue)
                    {
                        callbackData.activeCallbackBestValue = distanceSquared;
                    }
                }
            }

            return -1.0f;
        }

        /// <summary>
        /// Splits points[lowerIndex .. lowerIndex+arraylength) at the point nearest the body centre
        /// into two runs that both start at that point and walk outward. Example: lowerIndex 0,
        /// length 5 and nearest index 2 give side zIndex = points 2,1,0 and side zIndex+1 = points
        /// 2,3,4, each of length 3.
        /// </summary>
        private void DivideLeftAndRight(int lowerIndex, int arraylength, int zIndex)
        {
            float closestLengthSquared = float.MaxValue;
            int pointIndex = lowerIndex;
            int upperIndex = lowerIndex + arraylength;

            for (int i = lowerIndex; i < upperIndex; i++)
            {
                var lengthSquared = (points[i].Position - body.body.Position).LengthSquared();
                if (lengthSquared < closestLengthSquared)
                {
                    closestLengthSquared = lengthSquared;
                    pointIndex = i;
                }
            }

            leftRightHLeftHRightPointsLength[zIndex] = pointIndex + 1 - lowerIndex;
            leftRightHLeftHRightPointsLength[zIndex + 1] = arraylength - pointIndex + lowerIndex; //The closest point one is added to the end array too

            for (int i = lowerIndex; i <= pointIndex; i++)
            {
                leftRightHorizontalPoints[zIndex][pointIndex - i] = points[i];
            }

            for (int i = pointIndex; i < upperIndex; i++)
            {
                leftRightHorizontalPoints[zIndex + 1][i - pointIndex] = points[i];
            }
        }

		/// <summary>
		/// Returns false when the point lies inside any of the body's shadow-ignore regions. An
		/// empty index hash skips the list walk.
		/// </summary>
		private bool CanDrawAtWorldPoint(ref Vector2 point)
		{
			if (body.ShadowIgnoreRegionIndexHash.Count == 0)
			{
				return true;
			}

			for (var currentNode = body.ShadowIgnoreRegions.First; currentNode != null; currentNode = currentNode.Next)
			{
				if (currentNode.Value.IsInsideRegion(ref point))
				{
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// Reset to -1 at the start of each compute and changed only when a cast reports an
        /// override. It is the fallback depth for segments with no nearby depth.
        /// </summary>
        private float layerDepthOverride;
        /// <summary>
        /// Used length of each of the four side arrays, as set by DivideLeftAndRight.
        /// </summary>
        private FixedArray4<int> leftRightHLeftHRightPointsLength;
        private FixedArray4<float> leftRightHLeftHRightPointsTransparencies;
        private FixedArray4<ShadowPoint[]> leftRightHorizontalPoints;
        /// <summary>
        /// While above zero, Draw computes synchronously and counts it down, and the background
        /// tasks skip this display.
        /// </summary>
        private int timesToDrawSync;
        private float pointSimplificationTransparencyMultiplier;
        /// <summary>
        /// Written by ComputeDrawSpots and read by Draw; the first entry with Terminate set ends
        /// the list.
        /// </summary>
        private RenderingData[] renderBuffer;
        private bool hasDrawBeenCalled;

		/// <summary>
		/// Copies the world into both task slots. Each clone gets every static enabled body plus
		/// every Block body except DeathBall, with cloned shapes, collision filters and fixture
		/// ids. Slots that already hold a World are appended to, so the two calls in Draw merge
		/// both source worlds into the same clones.
		/// </summary>
		private static void ClonePhysicsSimulator(World world)
        {
            if(world == null || world.BodyList == null)
            {
                return;
            }

            // An empty body list triggers one 1/60 s step and a second check; if the list is still
            // empty, nothing is cloned and the tasks are not paused.
            if (world.BodyList.Count == 0)
            {
                world.Step(1 / 60f);
            }

            if (world.BodyList.Count == 0)
            {
                return;
            }

            // The tasks are paused while their worlds are built; the matching ResumeThread comes
            // after the collection below.
            StopThread();

            for (int physicsSimulatorIndex = 0; physicsSimulatorIndex < physicsSimulators.Length; physicsSimulatorIndex++)
            {
                if (physicsSimulators[physicsSimulatorIndex] == null)
                {
                    // Gravity is copied element by element, so the clone gets its own array with
                    // the same values.
                    Vector2[] gravity = new Vector2[world.Gravity.Length];
                    for (int i = 0; i < gravity.Length; i++)
                    {
                        gravity[i] = world.Gravity[i];
                    }
                    physicsSimulators[physicsSimulatorIndex] = new World(gravity);
                }

                for (int b = 0; b < world.BodyList.Count; b++)
                {
                    var body = world.BodyList[b];

                    bool addThis = body.IsStatic && body.Enabled;
                    bool isBlock = false;
                    // Block bodies are cloned even when not static, and the last one found becomes
                    // the block reference for this slot.
                    if (body.UserData is Block && !(body.UserData is Platforms.Death.DeathBall))
                    {
                        realWorldBlockReferences[physicsSimulatorIndex] = body;
                        addThis = true;
                        isBlock = true;
                    }

                    if (addThis)
                    {
                        var b2 = new Body(physicsSimulators[physicsSimulatorIndex], body.UserData, body.gravityPlane);
                        b2.Position = body.Position;
                        b2.Rotation = body.Rotation;
                        // Every clone is static; a moving Block is tracked by copying its position
                        // each compute rather than by simulation.
                        b2.IsStatic = true;

                        for (int i = 0; i < body.FixtureList.Count; i++)
                        {
                            var f = body.FixtureList[i];
                            var c = b2.CreateFixture(f.Shape.Clone());
                            c.CollisionFilter = f.CollisionFilter;
                            c.FixtureId = f.FixtureId;
                        }

                        if (isBlock)
                        {
                            b2.AlwaysCalculateValuesWhenSet = true;
                            shadowWorldBlockReferences[physicsSimulatorIndex] = b2;
                        }
                    }
                }

                // A single tiny step is run after adding the bodies, before any task casts rays
                // into the clone.
                physicsSimulators[physicsSimulatorIndex].Step(1 / 1000f);
            }

            GC.Collect();

            ResumeThread();
        }

        /// <summary>
        /// Traces the shadow for one cycle and refills renderBuffer. It casts the vertical rays
        /// and, unless skipped, the horizontal ones, splits each run at the point nearest the body,
        /// lifts depths near the body, smooths each side, and lays sprite stamps along every side
        /// with alpha falling off by distance.
        /// </summary>
        private void ComputeDrawSpots(World physicsSimulator, Body realWorldBlockReference, Body shadowWorldBlockReference)
        {
            int renderBufferIndex = 0;
            // Nothing is computed for a body with zero half-heights, before the first Draw, or
            // without a world; the buffer keeps its previous contents.
            if ((normalAverageHalfHeightBottom == 0f && normalAverageHalfHeightTop == 0f) || !hasDrawBeenCalled || physicsSimulator == null)
            {
                return;
            }

            // The clone of the moving Block follows the real one; the synchronous path passes null
            // references and skips this.
            if(realWorldBlockReference != null)
            {
                shadowWorldBlockReference.Position = realWorldBlockReference.Position;
            }

            Vector2 halfHeightCentre = body.body.Position;
            layerDepthOverride = -1f;
            Vector2 averageVector;
            // The orientation axis comes from the Key's rotation, is straight down (0,1) for
            // isApple, and otherwise is the body's normalised AverageVector.
            if (bodyAsKey != null)
            {
                averageVector = RotationHelper.AngleToVector2(bodyAsKey.body.Rotation);
                averageVector.Normalize();
            }
            else if (isApple)
            {
                averageVector = new Vector2(0, 1);
            }
            else
            {
                averageVector = body.AverageVector;
                averageVector.Normalize();
            }

            // reverseCastDir is one offset added to every stamp: the orientation scaled by
            // positionalOffset for a Player (a unit vector otherwise), moved 6 units back toward
            // the light, plus AppliedOffset.
            Vector2 reverseCastDir = averageVector;
            Vector2 orientationVector = averageVector;
            
            if (bodyAsPlayer != null)
            {
                reverseCastDir *= bodyAsPlayer.positionalOffset;
            }

            reverseCastDir -= 6 * LightDirection;
            reverseCastDir += AppliedOffset;
            // The animated values are advanced once per compute, so their pace follows how often
            // this runs.
            Transparency.Update();
            for (int i = 0; i < points.Length; i++)
            {
                points[i].Update();
            }

            Vector2 orthogonalVector = RotationHelper.GetOrthogonal(ref averageVector);
            bool orientation = MathUtils.VectorAngle(ref averageVector, ref LightDirection) > 0;
            Vector2 halfHeightTop, halfHeightBottom;
            // The segment that the vertical rays start from runs across the light direction for a
            // DeathBall, across the orientation for a Key, and along the orientation for other
            // bodies; halfHeightTop lies normalAverageHalfHeightBottom units ahead of the centre.
            if (bodyIsBall)
            {
                Vector2 shadowPointSpreadVector = RotationHelper.GetOrthogonal(ref LightDirection);
                halfHeightTop = halfHeightCentre + normalAverageHalfHeightBottom * shadowPointSpreadVector;
                halfHeightBottom = halfHeightCentre - normalAverageHalfHeightTop * shadowPointSpreadVector;
            }
            else if (bodyAsKey != null)
            {
                halfHeightTop = halfHeightCentre + normalAverageHalfHeightBottom * orthogonalVector;
                halfHeightBottom = halfHeightCentre - normalAverageHalfHeightTop * orthogonalVector;
            }
            else
            {
                halfHeightTop = halfHeightCentre + normalAverageHalfHeightBottom * averageVector;
                halfHeightBottom = halfHeightCentre - normalAverageHalfHeightTop * averageVector;
            }

            // Midpoint of the segment; it is the start of one blocker probe and of the
            // depth-correcting reverse cast.
            Vector2 superTop = (halfHeightBottom + halfHeightTop) * 0.5f;
            var distanceToClosestOpposite = Math.Min(GetClosestOppositeDistanceSquared(physicsSimulator, superTop), //Current body orientation
                Math.Min(GetClosestOppositeDistanceSquared(physicsSimulator, halfHeightTop), //Top body half orientation
                GetClosestOppositeDistanceSquared(physicsSimulator, halfHeightBottom))); //Bottom body half orientation

            // A blocker toward the light dims the shadow. Under 30 units the scalar is 0; between
            // 30 and 70 it rises linearly, so 50 units gives (50 − 30) × 0.025 = 0.5; at 70 or
            // more it stays 1.
            var distanceScalar = 1f;
            if (distanceToClosestOpposite < 70 * 70)
            {
                if (distanceToClosestOpposite < 30 * 30)
                {
                    distanceScalar = 0f;
                }
                else
                {
                    distanceScalar = ((float)Math.Sqrt(distanceToClosestOpposite) - 30) * 0.025f;
                }
            }


            // Rays start at evenly spaced points from halfHeightTop to halfHeightBottom and run
            // 300 units along the light; a hit stores the surface angle taken from the normal.
            for (int i = 0; i < NumberOfVerticalPoints; i++)
            {
                ShadowPoint p = points[i];
                var point1 = Vector2.Lerp(halfHeightTop, halfHeightBottom, i / (float)(NumberOfVerticalPoints - 1));
                var point2 = point1 + 300 * LightDirection;
                
                if (GetRayCast(physicsSimulator, p, point1, point2))
                {
                    p.Angle = RotationHelper.Vector2ToAngle(p.Normal.X, p.Normal.Y);
                }
            }

            // For isApple the vertical sides get weight 1, and for DeathBall and Key they get 0.5.
            if (skipDropedShadow)
            {
                leftRightHLeftHRightPointsTransparencies[0] = leftRightHLeftHRightPointsTransparencies[1] = isApple ? 1f : 0.5f;
            }
            else
            {
                // The weight follows the angle between orientation and light: at 90° acos gives
                // π/2, then 0.5, then 1 after doubling, so the weight is 0.5; an orientation
                // aligned with the light gives 0.
                Vector2.Dot(ref averageVector, ref LightDirection, out var dot);
                dot = ((float)Math.Acos(dot)) / MathHelper.Pi;
                leftRightHLeftHRightPointsTransparencies[0] = leftRightHLeftHRightPointsTransparencies[1] = 0.5f * MathHelper.Clamp(dot * 2f, 0f, 1f);
            }

            if (!skipDropedShadow)
            {
                // The horizontal rays start across the body's width, perpendicular to its
                // orientation, and run 300 units along the orientation.
                Vector2 horizontalLeftEnd = halfHeightCentre - (shadowWidth * 0.5f) * orthogonalVector,
                            horizontalRightEnd = halfHeightCentre + (shadowWidth * 0.5f) * orthogonalVector;

                for (int i = NumberOfVerticalPoints; i < points.Length; i++)
                {
                    ShadowPoint p = points[i];
                    var point1 = Vector2.Lerp(horizontalLeftEnd, horizontalRightEnd, ((float)(i - NumberOfVerticalPoints)) / (NumberOfHorizontalPoints - 1));
                    var point2 = point1 + 300 * averageVector;

                    if (GetRayCast(physicsSimulator, p, point1, point2))
                    {
                        p.Angle = RotationHelper.Vector2ToAngle(p.Normal.X, p.Normal.Y);
                    }
                }

                // The dropped-shadow weight falls as the vertical weight rises: a vertical weight
                // of 0.5 gives 1 − 0.4 = 0.6, and 0 gives 1.
                leftRightHLeftHRightPointsTransparencies[2] = leftRightHLeftHRightPointsTransparencies[3] = 1f - leftRightHLeftHRightPointsTransparencies[0] * 0.8f;
            }

            // Maps the blocker scalar from 0..1 into 0.5..1, so a close blocker halves alpha
            // rather than hiding the shadow.
            distanceScalar = distanceScalar * 0.5f + 0.5f;
            var transparency = Transparency.Value * distanceScalar * TransparencyOverride * pointSimplificationTransparencyMultiplier;

            // The split must follow the ray casts, because it ranks points by their hit positions.
            DivideLeftAndRight(0, NumberOfVerticalPoints, 0);

            if (!skipDropedShadow)
            {
                DivideLeftAndRight(NumberOfVerticalPoints, NumberOfHorizontalPoints, 2);
            }

            // f is a point 300 units from the world origin, at the orientation angle turned by
            // 7π/8 or π/8 depending on which side of the orientation the light falls. The passes
            // below rank points by squared distance to it.
            Vector2 f = RotationHelper.AngleToVector2(RotationHelper.Vector2ToAngle(orientationVector.X, orientationVector.Y) + (orientation ? 7 : 1) * MathHelper.PiOver4 * 0.5f) * 300;
            for (int z = 0; z < (skipDropedShadow ? 1 : 2); z++)
            {
                ShadowPoint closest = null;
                float closestDistanceSquared = float.MaxValue;
                ShadowPoint secondClosest = null;
                float secondClosestDistanceSquared = float.MaxValue;
                int horizontalsStartIndex;

                if (z == 0)
                {
                    horizontalsStartIndex = 0;
                }
                else
                {
                    horizontalsStartIndex = 2;
                }

                // Pass 0 searches sides 0 and 1, and pass 1 searches sides 2 and 3. Only points
                // within 100 units of halfHeightTop are ranked.
                for (int i2 = horizontalsStartIndex; i2 < (z == 0 ? 2 : 4); i2++)
                {
                    ShadowPoint[] sideArray = leftRightHorizontalPoints[i2];
                    int sideArrayLength = leftRightHLeftHRightPointsLength[i2];
                    for (int i = 0; i < sideArrayLength; i++)
                    {
                        ShadowPoint point = sideArray[i];
                        var distanceVector = point.Position - halfHeightTop;

                        if (distanceVector.LengthSquared() < 100 * 100)
                        {
                            var comparisonVector = point.Position - f;
                            var lengthSquared = comparisonVector.LengthSquared();

                            if (lengthSquared < closestDistanceSquared)
                            {
                                secondClosestDistanceSquared = closestDistanceSquared;
                                secondClosest = closest;
                                closestDistanceSquared = lengthSquared;
                                closest = point;
                            }
                            else if (lengthSquared < secondClosestDistanceSquared && lengthSquared != closestDistanceSquared)
                            {
                                secondClosestDistanceSquared = lengthSquared;
                                secondClosest = point;
                            }
                        }
                    }
                }

                // The probe aims 35 units past the closest point, away from the second closest,
                // and is cast from superTop to twice that offset. A hit lifts both points to
                // 0.0001 above the probe's depth, unless the closest point already sits higher.
                if (closest != null && secondClosest != null)
                {
                    var projectionVector = closest.Position - secondClosest.Position;
                    if (projectionVector.LengthSquared() > 0)
                    {
                        projectionVector.Normalize();
                        projectionVector *= 35;
                    }

                    var pointingAt = closest.Position + projectionVector;
                    projectionVector = pointingAt - superTop;
                    if (GetRayCast(physicsSimulator, reverseCast, superTop,
                        superTop + 2*projectionVector))
                    {
                        closest.LayerDepth = Math.Max(closest.LayerDepth, reverseCast.LayerDepth + 0.0001f);
                        secondClosest.LayerDepth = closest.LayerDepth;
                    }
                }
            }

            for (int i2 = 0; i2 < (skipDropedShadow ? 2 : 4); i2++)
            {
                // Each side's alpha magnitude is scaled by 230.7692 for vertical sides and 150 for
                // dropped sides, times the combined transparency.
                var distanceScale = i2 < 2 ? 230.7692f : 150f;

                var transparencyChangeMagnitude = distanceScale * transparency;
                var sideArrayLength = leftRightHLeftHRightPointsLength[i2];
                // Smoothing and stamping need at least three points, so shorter sides are skipped.
                if (sideArrayLength <= 2)
                {
                    continue;
                }
                var sideArray = leftRightHorizontalPoints[i2];


                // An interior point whose angle differs from either neighbour by more than the two
                // neighbours differ from each other is moved to their midpoint, along with its
                // normal. Its stored angle is kept, and later points compare against already
                // smoothed earlier ones.
                for (int i = 1; i < sideArrayLength - 1; i++)
                {
                    var angleDifPrevNext = RotationHelper.AngleDifference(sideArray[i - 1].Angle, sideArray[i + 1].Angle);
                    var angleDif1 = RotationHelper.AngleDifference(sideArray[i - 1].Angle, sideArray[i].Angle);
                    var angleDif2 = RotationHelper.AngleDifference(sideArray[i].Angle, sideArray[i + 1].Angle);
                    if ((angleDif1 > angleDifPrevNext || angleDif2 > angleDifPrevNext))
                    {
                        sideArray[i].Position = Vector2.Lerp(sideArray[i - 1].Position,
                            sideArray[i + 1].Position, 0.5f);
                        sideArray[i].Normal = Vector2.Lerp(sideArray[i - 1].Normal,
                            sideArray[i + 1].Normal, 0.5f);
                    }
                }

                // If the first point's angle differs from the second by at least 1.5550884
                // radians, the first point takes the second point's normal.
                if (RotationHelper.AngleDifference(sideArray[0].Angle, sideArray[1].Angle) >=
                    1.5550884f)
                {
                    sideArray[0].Normal = sideArray[1].Normal;
                }


                // layerDepthAddition drops by 0.0000001 per stamp across the whole side, so stamps
                // on one side never share a depth. subLerpingError carries rounding between
                // segments.
                var layerDepthAddition = 0f;
                var subLerpingError = 0f;
                for (int v = 0; v < sideArrayLength - 1; v++)
                {
                    var bestDepth = -1f;
                    // A segment's depth is the highest LayerDepth among all traced points within
                    // √3000, about 54.8 units, of its start. Without one it falls back to
                    // layerDepthOverride, which is -1 unless a cast set it.
                    for (int g = 0; g < points.Length; g++)
                    {
                        var testPoint = points[g];
                        if (testPoint.LayerDepth > bestDepth)
                        {
                            var comparisonVector = testPoint.Position - sideArray[v].Position;
                            if (comparisonVector.LengthSquared() < 3000f)
                            {
                                bestDepth = testPoint.LayerDepth;
                            }
                        }
                    }

                    if (bestDepth < 0)
                    {
                        bestDepth = layerDepthOverride;
                    }

                    bestDepth += 0.0001f;
                    float roundedRightHandLength;

                    roundedRightHandLength =
                        (sideArray[v + 1].Position - halfHeightCentre).LengthSquared();
                    // If a segment's end lies beyond 200 units, the point fades toward 0 (the
                    // start point at rate 0.25 on the first segment, the end point at 0.4
                    // otherwise). It is then pinned to its previous position; without one, any
                    // later segment ends the side.
                    if (roundedRightHandLength > MaxDistanceSqaured)
                    {
                        if (v == 0)
                        {
                            sideArray[v].RelativeTransparency.GoTo(0f, 0.25f);
                            sideArray[v].RelativeTransparency.GoTo(0f, 0.25f);
                        }
                        else
                        {
                            sideArray[v + 1].RelativeTransparency.GoTo(0f, 0.4f);
                        }

                        if (sideArray[v + 1].PreviousPosition.X != -100000000f)
                        {
                            if (v > 0)
                            {
                                var previousLookingDir = sideArray[v].PreviousPosition - sideArray[v - 1].PreviousPosition;
                                var thisLookingDir = sideArray[v + 1].PreviousPosition - sideArray[v].PreviousPosition;
                                var dirChange = MathUtils.VectorAngle(ref previousLookingDir, ref thisLookingDir);
                                // When the smaller of the direction change between consecutive
                                // previous positions and π minus it exceeds π/4, the side stops
                                // here.
                                if (Math.Min(MathHelper.Pi - dirChange, MathUtils.VectorAngle(ref previousLookingDir, ref thisLookingDir)) > MathHelper.PiOver4)
                                {
                                    break;
                                }
                            }

                            // A previous position more than 200 units off is replaced by the
                            // current one before the point is pinned to it.
                            if ((sideArray[v + 1].Position - sideArray[v + 1].PreviousPosition).LengthSquared() > 200*200)
                            {
                                sideArray[v + 1].PreviousPosition = sideArray[v + 1].Position;
                            }
                            sideArray[v + 1].Position = sideArray[v + 1].PreviousPosition;
                        }
                        else if (v > 0) break;
                    }
                    else
                    {
                        // Points in range fade back toward full relative alpha at rate 0.25.
                        sideArray[v + 1].RelativeTransparency.GoTo(1f, 0.25f);
                    }

                    var lengthV = sideArray[v].Position - sideArray[v + 1].Position;
                    var length = lengthV.Length();
                    // Stamps are spaced about every 2 units, at least one per segment. Rounding
                    // error carries over with Math.Round's half-to-even rule: two 5-unit segments
                    // give 2.5 → 2 (error 0.5), then 3.0 → 3.
                    var exactAmountToDraw = (Math.Max(1, length * 0.5f)) + subLerpingError;
                    var amountToDraw = (int) Math.Round(exactAmountToDraw);

                    subLerpingError = exactAmountToDraw - amountToDraw;
                    

                    // Key bodies stretch distance falloff with segment length (at least 0.2) and
                    // draw stamps 1.3 times larger.
                    var secondaryLengthModifier = bodyAsKey == null ? 1f : Math.Max(0.2f, length*0.2f);
                    var secondaryDistanceModifier = bodyAsKey == null ? 1f : 1.3f;
                    var exitDraw = false;
                    // The per-segment alpha caps the 1.55/length and length factors at 1. Example:
                    // length 3, transparency 1 and side weight 0.5 give 230.77 × 0.5 × 0.5167 × 1
                    // ≈ 59.6.
                    var transparencyAmount = transparencyChangeMagnitude * leftRightHLeftHRightPointsTransparencies[i2] * (length == 0 || isApple || (bodyAsKey != null && length <= 1) ? 1f : Math.Min(1, 1.55f / length)) * ((bodyAsKey != null && length <= 1) ? 1f : Math.Min(1, length));

                    for (int lerper = 0; lerper < amountToDraw; lerper++)
                    {
                        tempV2pos = Vector2.Lerp(sideArray[v].Position,
                            sideArray[v + 1].Position, lerper / (float)amountToDraw);
                        // Each stamp is pushed further along the light by 12% of its distance from
                        // halfHeightTop, so the shadow stretches away from the body.
                        tempV2pos += 0.12f * (tempV2pos - halfHeightTop).Length() * LightDirection;

                        tempV2rot = Vector2.Lerp(sideArray[v].Normal,
                            sideArray[v + 1].Normal, lerper / (float)amountToDraw);


                        // Falloff is 2500 over squared distance from the centre, clamped to 1:
                        // full within 50 units, 0.25 at 100 units.
                        var inverse = 2500f/(tempV2pos - halfHeightCentre).LengthSquared() * secondaryLengthModifier;
                        var transparencyForIndex = MathHelper.Clamp(inverse, 0f, 1f);
                        // Only side 3 reshapes its falloff as t² + t²(1−t)(2−t); for t = 0.25 this
                        // gives 0.0625 + 0.0820 ≈ 0.145.
                        if (i2 > 2)
                        {
                            var transparencySquared = transparencyForIndex * transparencyForIndex;
                            var anotherTransparency = 1f - transparencyForIndex;
                            transparencyForIndex = transparencySquared * (anotherTransparency + 1) * anotherTransparency +
                                                   transparencySquared;
                        }
                        
                        // Once falloff drops below 0.0005 the rest of the side is abandoned, since
                        // further stamps lie further away.
                        if (transparencyForIndex < 0.0005f)
                        {
                            exitDraw = true;
                            break;
                        }

                        var relativeTransparency = MathHelper.Lerp(sideArray[v].RelativeTransparency.Value, sideArray[v + 1].RelativeTransparency.Value, lerper / (float)amountToDraw);
                        var drawAngle = RotationHelper.Vector2ToAngle(tempV2rot.X, tempV2rot.Y) + MathHelper.PiOver2;

						// The alpha byte is stored in all four channels, so colour and alpha scale
						// together.
						var actualTransparency = (byte)Math.Round(transparencyAmount * relativeTransparency * transparencyForIndex);

						if (actualTransparency > 0)
						{
							tempColor.A = tempColor.B = tempColor.G = tempColor.R = actualTransparency;

							var drawSpot = tempV2pos + body.drawOffset + reverseCastDir;
							// Stamp size grows from 0.2 near the body to 0.5 far away. A Player's
							// stamps are never below 0.375, and a DeathBall's stamps near the
							// centre grow up to 1 + 3 × 0.4 = 2.2 times.
							var scale = Scale * (0.2f + (1f - transparencyForIndex) * 0.3f) * secondaryDistanceModifier;

							if (bodyAsPlayer != null)
							{
								scale = Math.Max(scale, 0.5f * 0.75f);
							}
							else if (bodyIsBall)
							{
								var distanceSquared = (halfHeightCentre - tempV2pos).LengthSquared();
								scale *= (1 + (3f * MathHelper.Clamp(((8000f - distanceSquared) / 20000f), 0f, 1f)));
							}

							// Stamps beyond the 128th are dropped.
							if (renderBufferIndex < renderBuffer.Length)
							{
								renderBuffer[renderBufferIndex].Terminate = false;
								renderBuffer[renderBufferIndex].DrawSpot = drawSpot;
								// Even entries are stored relative to the body centre at compute
								// time, and Draw adds the body's current position, so half the
								// stamps follow the body between computes while odd ones stay
								// fixed in the world.
								if (renderBufferIndex % 2 == 0)
								{
									renderBuffer[renderBufferIndex].DrawnRelative = true;
									renderBuffer[renderBufferIndex].DrawSpot -= halfHeightCentre;
								}
								else
								{
									renderBuffer[renderBufferIndex].DrawnRelative = false;
								}

								renderBuffer[renderBufferIndex].Color = tempColor;
								renderBuffer[renderBufferIndex].Angle = drawAngle;
								renderBuffer[renderBufferIndex].Scale = scale;
								renderBuffer[renderBufferIndex].LayerDepth = bestDepth + layerDepthAddition;

								renderBufferIndex++;
							}
						}

        					// This for loop enforces no z fighting, error of 0.0000001f because otherwise we're dealing with far larger numbers
                        layerDepthAddition -= 0.0000001f;
                    }


                    // A faded-out segment ends the whole side, not only this segment.
                    if (exitDraw)
                    {
                        break;
                    }
                }
            }

            // A full buffer gets no terminator; Draw then stops at the array's end.
            if (renderBufferIndex < renderBuffer.Length)
            {
                renderBuffer[renderBufferIndex].Terminate = true;
            }
        }

		/// <summary>
		/// The next three Draw calls compute on the level's own world, and the background tasks
		/// skip this display until the count runs out.
		/// </summary>
		public void TemporarilyDrawSync()
        {
            timesToDrawSync = 3;
        }

		public void Draw(Vector2 drawOffset)
		{
			tempSingleArray[0] = drawOffset;

			Draw(tempSingleArray);
		}

        /// <summary>
        /// Replays the latest stamps once per draw offset. Async displays first make sure the world
        /// clones exist and that they are registered; isApple and synchronous displays recompute
        /// here first.
        /// </summary>
        public void Draw(Vector2[] drawOffsets)
        {
            // A frame skipped for poor performance also leaves hasDrawBeenCalled unchanged.
            if (GameWorld.IsRunningVeryPoorly())
            {
                return;
            }

            if (!isApple && this.timesToDrawSync == 0)
            {
                // A missing clone in slot 0 means the clones were cleared, so the alternate world
                // (if any) and then the level world are copied into both slots.
                if ((physicsSimulators[0] == null ))
                {
                    var levelBase = GameWorld.player.level.LevelAsLevelBase;
                    if (levelBase != null && levelBase.alternatePhysicsSimulator != null)
                    {
                        ClonePhysicsSimulator(levelBase.alternatePhysicsSimulator);
                    }

                    ClonePhysicsSimulator(this.body.level.physicsSimulator);
                }

                // Registration uses the body's DynamicBodyIndex as the slot, which must fall
                // within the 64-entry registry.
                if (allShadowDisplays[this.body.DynamicBodyIndex] == null)
                {
                    allShadowDisplays[this.body.DynamicBodyIndex] = this;
                }
            }
            else
            {
                // The synchronous path needs the body's own level world and draws nothing from it
                // without one.
                if (body.level == null || body.level.physicsSimulator == null)
                {
                    return;
                }

                this.ComputeDrawSpots(body.level.physicsSimulator, null, null);

                if (this.timesToDrawSync > 0)
                {
                    this.timesToDrawSync--;
                }
            }

            for (int renderBufferIndex = 0; renderBufferIndex < renderBuffer.Length; renderBufferIndex++)
            {
                var renderDataAtIndex = renderBuffer[renderBufferIndex];
                if (renderDataAtIndex.Terminate)
                {
                    break;
                }

                for (int drawOffsetIndex = 0; drawOffsetIndex < drawOffsets.Length; drawOffsetIndex++)
                {
                    var drawOffset = drawOffsets[drawOffsetIndex];
                    var drawSpot = renderDataAtIndex.DrawSpot + drawOffset;
                    // Relative entries take the body's current position, so they move with the
                    // body even if the buffer is a cycle old.
                    if (renderDataAtIndex.DrawnRelative)
                    {
                        drawSpot += body.body.Position;
                    }

                    if (CanDrawAtWorldPoint(ref drawSpot))
                    {
                        Drawer.Draw(texture,
                            drawSpot,
                            clip, renderDataAtIndex.Color,
                            renderDataAtIndex.Angle,
                            origin, renderDataAtIndex.Scale,
                            SpriteEffects.None,
                            renderDataAtIndex.LayerDepth);
                    }
                }
            }

            // Set after the first successful Draw so that ComputeDrawSpots starts working from the
            // next call on.
            hasDrawBeenCalled = true;
        }

        /// <summary>
        /// One stored stamp. It is a value type, so ComputeDrawSpots writes fields in place through
        /// the array, and Draw reads a copy.
        /// </summary>
        private struct RenderingData
        {
            public bool Terminate;
            public Vector2 DrawSpot;
            public bool DrawnRelative;
            public Color Color;
            public float Angle;
            public float Scale;
            public float LayerDepth;
        }
    }
}
