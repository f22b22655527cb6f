/*
 * Draws a tree and runs its falling leaves, keeping Leaf objects in three pools: activeLeafs are
 * moved and drawn, finishedleafs hold leaves that ended their fall so backtracking can return
 * them, and deadLeafs hold objects to recycle. On its first Update the tree pre-runs the leaf
 * simulation so leaves are already in the air. Every Update then restores finished leaves whose
 * removal time has been rewound, steps and culls active leaves, spawns new ones at leafFallRate,
 * and plays a rustle when a fast body moves through the spawn area. The drift direction comes from
 * the camera rotation and is reversed while backtracking.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.SceneryObjects
{
	internal class GameTree : SingleImageScenery
	{
		/// <summary>
		/// When false, every leaf update calls ResetTicker, which puts the leaf in proximity mode.
		/// </summary>
		private readonly bool collideLeavesWithStuff;
		private readonly Stack<Leaf> deadLeafs;
		/// <summary>
		/// Ordered by removal time with the latest on top, which Update relies on to stop at the
		/// first leaf that stays finished.
		/// </summary>
		private readonly Stack<Leaf> finishedleafs;
		private readonly long leafFallRate;
		private readonly ImageType treeBase;
		public bool KillReversedLeaves;

		public bool SaveFinishedLeafStatesWhenDoingInitialIteration;
		public List<Leaf> activeLeafs;
		public bool hasDoneInitialLeafIteration;
		private bool isDoingInitialIteration;
		private long lastLeafSpawnTime;
		private int nextLeafDropSpot;
		private long nextRustleTime;
		protected bool onlyDropLeavesWhenClose;
		protected ContainingArea spawnArea;

		public GameTree(Level level, float layerDepth, ImageType treeTop, ImageType treeBase, Vector2 worldPosition,
			long leafFallRate, ContainingArea spawnRegion, bool collideLeavesWithStuff)
			: base(level, layerDepth + 0.5f, treeTop, worldPosition, 0, 1)
		{
			// FramesBetweenBoundingBoxChecks is static, so this value is shared by the leaves of
			// every tree.
			Leaf.FramesBetweenBoundingBoxChecks = 150;
			KillReversedLeaves = false;
			SaveFinishedLeafStatesWhenDoingInitialIteration = false;
			onlyDropLeavesWhenClose = true;
			this.collideLeavesWithStuff = collideLeavesWithStuff;
			this.treeBase = treeBase;
			nextRustleTime = 0;
			nextLeafDropSpot = 0;
			this.leafFallRate = leafFallRate;
			spawnArea = spawnRegion;
			// Starting one interval ahead means the first leaf spawns only after two intervals
			// have passed.
			lastLeafSpawnTime = GameClock.Now + this.leafFallRate;
			activeLeafs = new List<Leaf>(200);
			finishedleafs = new Stack<Leaf>(1000);
			deadLeafs = new Stack<Leaf>(1000);
			isDoingInitialIteration = false;
		}

		public override void Reset()
		{
			base.Reset();

			nextRustleTime = 0;
			lastLeafSpawnTime = GameClock.Now + leafFallRate;

			// Every leaf object goes to the dead pool for reuse, and the pre-run is forced to
			// happen again on the next Update.
			while (activeLeafs.Count > 0)
			{
				deadLeafs.Push(activeLeafs[activeLeafs.Count - 1]);
				activeLeafs.RemoveAt(activeLeafs.Count - 1);
			}
			while (finishedleafs.Count > 0)
			{
				deadLeafs.Push(finishedleafs.Pop());
			}

			hasDoneInitialLeafIteration = false;
		}

		public void DoInitialLeafIteration()
		{
			// Unless finished states are saved, leaves that end their fall during the pre-run are
			// dropped instead of becoming restorable.
			isDoingInitialIteration = !SaveFinishedLeafStatesWhenDoingInitialIteration;
			// Each pass moves leaves by stepsPerUpdate normal steps at once, e.g. a fall rate of
			// 5e6 gives 50.
			int stepsPerUpdate = (int) (leafFallRate*1e-5f);

			// Each pass covers many frames of movement, so checks run every third pass instead of
			// every 150th update.
			Leaf.FramesBetweenBoundingBoxChecks = 3;

			long nowTime = GameClock.BacktrackNow;
			// Without saving, every pre-run leaf gets CreationTime -3e8, so the creation-time cull
			// keeps it once the clock is back at a later time.
			GameClock.BacktrackNow = (long) -3e8;
			for (int i = (SaveFinishedLeafStatesWhenDoingInitialIteration ? 300000 : 300) - 1; i >= 0; i--)
			{
				// Forcing the last spawn far into the past lets the spawn-interval test pass on
				// each pass, subject to the 200-leaf and camera-distance limits.
				lastLeafSpawnTime = (long) -1e10;
				DoLeafUpdateAddAndRemoval(stepsPerUpdate);
				if (SaveFinishedLeafStatesWhenDoingInitialIteration)
				{
					// In saving mode the clock advances 166667 per frame of movement, so creation
					// and removal times spread up to the real time, and the loop stops once it
					// passes it.
					GameClock.BacktrackNow += 166667*stepsPerUpdate;
					if (GameClock.BacktrackNow > nowTime)
						break;
				}
			}
			GameClock.BacktrackNow = nowTime;

			Leaf.FramesBetweenBoundingBoxChecks = 150;
			isDoingInitialIteration = false;
			hasDoneInitialLeafIteration = true;
		}

		public override void Update()
		{
			if (!hasDoneInitialLeafIteration)
				DoInitialLeafIteration();

			base.Update();

			while (finishedleafs.Count > 0)
			{
				// A leaf removed at or after the rewound time had not yet finished by then, so it
				// falls again with RemovedTime cleared.
				if (finishedleafs.Peek().RemovedTime >= GameClock.BacktrackNow)
				{
					Leaf l = finishedleafs.Pop();
					l.RemovedTime = -1;
					activeLeafs.Add(l);
				}
				else
					break;
			}

			DoLeafUpdateAddAndRemoval();

			for (int i = 0; i < level.DynamicBodies.Count; i++)
			{
				DynamicBody db = level.DynamicBodies[i];
				float mag = db.body.LinearVelocity.Length();
				// One cooldown of 6750000 DTNow units covers all bodies, and it restarts even when
				// the volume comes out 0.
				if (nextRustleTime <= GameClock.DTNow && spawnArea.Contains(db.body.Position) && mag > 30)
				{
					// Loudness ramps from 0 at speed 30 to full at 130, e.g. speed 80 gives half
					// the camera's relative volume.
					float volume = level.camera.GetRelativeVolume(ref Position)*MathHelper.Clamp((mag - 30)*0.01f, 0, 1);
					if (volume > 0)
					{
						GameWorld.audioManager.PlaySound(false, SoundType.TreeRustle, volume,
							0, level.camera.GetHorizontalPan(ref Position));
					}
					nextRustleTime = GameClock.DTNow + 6750000;
				}
			}
		}

		private void DoLeafUpdateAddAndRemoval()
		{
			DoLeafUpdateAddAndRemoval(1);
		}

		private void DoLeafUpdateAddAndRemoval(float velocityMultiplier)
		{
			// Swapping X and Y and scaling by -500 turns the camera rotation into the drift
			// vector; while backtracking it is scaled by the negative backtrack speed so leaves
			// move back along their path.
			Vector2 rotation = level.camera.Rotation;
			float temp = rotation.X;
			rotation.X = rotation.Y*-500;
			rotation.Y = temp*-500;
			rotation *= TimeBacktracker.IsActive() ? -TimeBacktracker.GetBacktrackSpeed() : 1;
			// The leaf angle follows the drift direction with the backtrack sign flip undone, or
			// 3π/2 when X is 0, plus π/4.
			float angleOffset = (rotation.X == 0 ? MathHelper.TwoPi*(3/4f) :
				RotationHelper.Vector2ToAngle(rotation.X*(TimeBacktracker.IsActive() ? -1 : 1),
					rotation.Y*(TimeBacktracker.IsActive() ? -1 : 1))) + MathHelper.Pi*(1/4f);
			// Iterating from the end keeps indices valid while RemoveAt drops the current leaf.
			for (int i = activeLeafs.Count - 1; i >= 0; i--)
			{
				activeLeafs[i].Update(ref level, ref rotation, angleOffset, null, velocityMultiplier, null);
				if (!collideLeavesWithStuff)
				{
					activeLeafs[i].ResetTicker();
				}

				if (activeLeafs[i].HasFinishedDropping)
				{
					if (!isDoingInitialIteration)
						finishedleafs.Push(activeLeafs[i]);
					activeLeafs.RemoveAt(i);
					continue;
				}
				// A leaf survives if created at or before now, unless KillReversedLeaves is set
				// and, while backtracking, it is within about 15.8 units (squared 250) of its
				// start; others, such as leaves created after a rewound time, are recycled.
				if (activeLeafs[i].CreationTime <= GameClock.BacktrackNow && !(KillReversedLeaves && TimeBacktracker.IsActive() &&
				                                                               (activeLeafs[i].Position -
				                                                                activeLeafs[i].InitialPosition)
					                                                               .LengthSquared() < 250))
					continue;
				deadLeafs.Push(activeLeafs[i]);
				activeLeafs.RemoveAt(i);
			}
			if (!TimeBacktracker.IsActive() && lastLeafSpawnTime + leafFallRate < GameClock.Now && activeLeafs.Count < 200)
			{
				lastLeafSpawnTime = GameClock.Now;
				// The spawn time is updated even when the camera is over 2000 units away (squared
				// 4e6), so a skipped spawn still waits a full interval.
				if (!onlyDropLeavesWhenClose ||
				    (level.camera.Position - Position).LengthSquared() < 4e6f)
				{
					// Each leaf gets a random depth up to 0.002 under the tree top, a drop speed
					// from 0.2 to 0.4, and one of frames 0 to 10.
					float layerDepth = LayerDepth - 0.002f*(float) level.random.NextDouble();
					Vector2 position = new Vector2();
					// nextLeafDropSpot grows with every spawn and is passed to the area's point
					// selection.
					spawnArea.RandomPoint(ref position, level.random, nextLeafDropSpot++);
					if (deadLeafs.Count > 0)
					{
						Leaf l = deadLeafs.Pop();
						l.Reset(layerDepth, position, 0.2f + 0.2f*(float) level.random.NextDouble(),
							level.random.Next(11));
						activeLeafs.Add(l);
					}
					else
					{
						activeLeafs.Add(new Leaf(layerDepth, position, 0.2f + 0.2f*(float) level.random.NextDouble(),
							level.random.Next(11)));
					}
				}
			}
		}

		public override void Draw()
		{
			base.Draw();

			Drawer.Draw(TextureStatic.Get(treeBase), Position, TextureStatic.GetClipRectangle(treeBase, 0),
				Color.White, Rotation, TextureStatic.GetOrigin(treeBase, 0),
				1.0f, SpriteEffects.None, LayerDepth - 0.501f);
			for (int i = 0; i < activeLeafs.Count; i++)
			{
				activeLeafs[i].Draw();
			}
		}
	}
}
