/*
 * Records game sounds as they happen and, while time is being backtracked, plays reversed versions
 * of them at a pitch band picked from the backtrack speed. RegisterSound puts each sound in a
 * linked list sorted by the backtrack time at which its reversed copy should start. It takes nodes
 * from a pool that Reset, CheckPurge and Update refill. Update must run every frame: it detects
 * the frame on which backtracking begins or ends, and starts reversed instances from the
 * latest-starting end of the list. When backtracking ends it drops rewound sounds and stops every
 * instance it started. Sound assets load through WorkQueue delegates queued by the constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;

namespace TheBridge.Audio
{
    class ReversedAudioManager
    {
        /// <summary>
        /// Target size of the node pool: Reset keeps at most this many nodes, and the constructor
        /// pre-fills half of it.
        /// </summary>
        private const int PrepopulationAmount = 1024;
        /// <summary>
        /// CheckPurge thins the queue only once it holds more than this many entries.
        /// </summary>
        private const int MaximumInstancesBeforePurge = 6400;

        /// <summary>
        /// Instances started during the current backtrack; Update stops and disposes them when
        /// backtracking ends, then empties the list.
        /// </summary>
        private readonly List<SoundEffectInstance> allSoundsPlayedInReverseInLastBacktrack;
        private readonly AudioManager audioManager;
        /// <summary>
        /// Flat table of loaded sounds: one block of 82 slots for the default versions followed by
        /// one block per entry in speeds, addressed through GetSoundSpeedIndex.
        /// </summary>
        private readonly SoundEffect[] lookup;
        /// <summary>
        /// Pending sounds ordered by BacktrackTimeToStart, smallest at First and largest at Last;
        /// Update relies on this order to stop its scans early.
        /// </summary>
        private readonly LinkedList<ReversedSoundData> soundQueue;
        /// <summary>
        /// Pool of detached nodes that RegisterSound reuses before allocating a new one.
        /// </summary>
        private readonly Stack<LinkedListNode<ReversedSoundData>> soundQueueGarbage;
        /// <summary>
        /// Backtracking state seen on the previous Update, used to detect the frame on which
        /// backtracking starts or stops.
        /// </summary>
        private bool timeBacktrackingPreviouslyActive;

        public ReversedAudioManager(AudioManager audioManager)
        {
            this.audioManager = audioManager;
            timeBacktrackingPreviouslyActive = false;
            soundQueue = new LinkedList<ReversedSoundData>();
            soundQueueGarbage = new Stack<LinkedListNode<ReversedSoundData>>(PrepopulationAmount);
            allSoundsPlayedInReverseInLastBacktrack = new List<SoundEffectInstance>(PrepopulationAmount);

            // 82 slots per block times 9 blocks (default plus 8 speeds) gives 738 entries; each
            // SpecialSoundType value must lie in 0..81 or slots of different blocks overlap.
            lookup = new SoundEffect[(82) * (1 + speeds.Length)];

            ClearBackwardsSoundIndexesInUse();

            // Each call queues the loading of the default file and all eight reversed variants for
            // one type; until that work runs the slots stay null.
            LoadSound(SpecialSoundType.DoorEnter, "DoorEnter");
            LoadSound(SpecialSoundType.Footstep, "Footstep");
            LoadSound(SpecialSoundType.TreeRustle1, "TreeRustle1");
            LoadSound(SpecialSoundType.TreeRustle2, "TreeRustle2");
            LoadSound(SpecialSoundType.TreeRustle3, "TreeRustle3");
            LoadSound(SpecialSoundType.TreeRustle4, "TreeRustle4");
            LoadSound(SpecialSoundType.TreeRustle5, "TreeRustle5");
            LoadSound(SpecialSoundType.AppleFall1, "AppleHit1");
            LoadSound(SpecialSoundType.AppleFall2, "AppleHit2");
            LoadSound(SpecialSoundType.AppleSnap, "AppleSnap");
            LoadSound(SpecialSoundType.Hypercube, "Hypercube");
            LoadSound(SpecialSoundType.HypercubeActivate, "HypercubeActivate");
            LoadSound(SpecialSoundType.FootstepGrass1, "WalkGrass1");
            LoadSound(SpecialSoundType.FootstepGrass2, "WalkGrass2");
            LoadSound(SpecialSoundType.FootstepGrass3, "WalkGrass3");
            LoadSound(SpecialSoundType.FootstepGrass4, "WalkGrass4");
            LoadSound(SpecialSoundType.FootstepGrass5, "WalkGrass5");
            LoadSound(SpecialSoundType.FootstepGrass6, "WalkGrass6");
            LoadSound(SpecialSoundType.FootstepGrass7, "WalkGrass7");
            LoadSound(SpecialSoundType.ShuffleGrass1, "ShuffleGrass1");
            LoadSound(SpecialSoundType.ShuffleGrass2, "ShuffleGrass2");
            LoadSound(SpecialSoundType.ShuffleGrass3, "ShuffleGrass3");
            LoadSound(SpecialSoundType.ShuffleGrass4, "ShuffleGrass4");
            LoadSound(SpecialSoundType.DoorLock, "Lock");
            LoadSound(SpecialSoundType.DoorUnlock, "Unlock");
            LoadSound(SpecialSoundType.LandGrass1, "LandGrass1");
            LoadSound(SpecialSoundType.LandGrass2, "LandGrass2");
            LoadSound(SpecialSoundType.Invert, "Invert");
            LoadSound(SpecialSoundType.Shuffle1, "Shuffle1");
            LoadSound(SpecialSoundType.Shuffle2, "Shuffle2");
            LoadSound(SpecialSoundType.Shuffle3, "Shuffle3");
            LoadSound(SpecialSoundType.Shuffle4, "Shuffle4");
            LoadSound(SpecialSoundType.Land1, "Land1");
            LoadSound(SpecialSoundType.Land2, "Land2");
            LoadSound(SpecialSoundType.ClothRustle1, "ClothRustle1");
            LoadSound(SpecialSoundType.ClothRustle2, "ClothRustle2");
            LoadSound(SpecialSoundType.ClothRustle3, "ClothRustle3");
            LoadSound(SpecialSoundType.ClothRustle4, "ClothRustle4");
            LoadSound(SpecialSoundType.ClothRustle5, "ClothRustle5");
            LoadSound(SpecialSoundType.Erase, "Erase");
            LoadSound(SpecialSoundType.ButtonPress, "ButtonPress");
            LoadSound(SpecialSoundType.ClockTick, "ClockTick");
            LoadSound(SpecialSoundType.BallRoll, "BallRoll");
            LoadSound(SpecialSoundType.BallRollGrass, "BallRollGrass");
            LoadSound(SpecialSoundType.WallMoving, "WallMoving");
            LoadSound(SpecialSoundType.WallStop1, "WallStop1");
            LoadSound(SpecialSoundType.WallStop2, "WallStop2");
            LoadSound(SpecialSoundType.WallStop3, "WallStop3");
            LoadSound(SpecialSoundType.KeyPickup, "PickupKey");
            LoadSound(SpecialSoundType.KeySlide, "KeySlide");
            LoadSound(SpecialSoundType.ClockChime, "ClockChime");
            LoadSound(SpecialSoundType.MenaceGrowl1, "menaceGrowl1");
            LoadSound(SpecialSoundType.EnterVeil, "EnterVeil");
            LoadSound(SpecialSoundType.ExitVeil, "ExitVeil");
            LoadSound(SpecialSoundType.Chain0, "Chain0");
            LoadSound(SpecialSoundType.Chain1, "Chain1");
            LoadSound(SpecialSoundType.Chain2, "Chain2");
            LoadSound(SpecialSoundType.Chain3, "Chain3");
            LoadSound(SpecialSoundType.Chain4, "Chain4");
            LoadSound(SpecialSoundType.ClockSqueak1, "clockSqueak1");
            LoadSound(SpecialSoundType.ClockSqueak2, "clockSqueak2");
            LoadSound(SpecialSoundType.PocketReachIn, "pocketReachIn");
            LoadSound(SpecialSoundType.PocketReachOut, "pocketReachOut");

            // Prepopulate.
            WorkQueue.Add(delegate
                            {
                                // Pushes 512 fresh nodes, half of PrepopulationAmount, so early
                                // RegisterSound calls can pop a node instead of allocating one.
                                for (var i = 0; i < PrepopulationAmount / 2; ++i)
                                    soundQueueGarbage.Push(new LinkedListNode<ReversedSoundData>(new ReversedSoundData()));
                            });
        }

        #region Pitch

        /// <summary>
        /// Reversed-asset folders, named by speed times 100; for example 150 selects the files
        /// under Sounds\reverse150. Values must stay ascending for the band search in
        /// GetSpeedIndexToUseFromBacktrackSpeed.
        /// </summary>
        private static readonly int[] speeds = new[] {125, 150, 175, 225, 275, 325, 400, 500};

        #endregion

        /// <summary>
        /// Clears the playing flag on every queued sound so each can be started in reverse again in
        /// a later backtrack.
        /// </summary>
        private void ClearBackwardsSoundIndexesInUse()
        {
            for (var node = soundQueue.Last; node != null; node = node.Previous)
            {
                if (node.Value.IsBeingPlayedBackwards)
                {
                    // ReversedSoundData is a struct, so the value is copied, changed and written
                    // back; changing only the copy would leave the node as it was.
                    var soundData = node.Value;
                    soundData.IsBeingPlayedBackwards = false;
                    node.Value = soundData;
                }
            }
        }

        /// <summary>
        /// Queues loading of one sound: the default version goes in the first block and each
        /// reversed version in the block for its speed, e.g. speed index 1 loads Sounds\reverse150
        /// plus the base name.
        /// </summary>
        private void LoadSound(SpecialSoundType specialSoundType, string baseSoundName)
        {
            WorkQueue.Add(delegate
                            {
                                lookup[GetSoundSpeedIndex(specialSoundType, -1)] =
                                    GameWorld.SharedContent.Load<SoundEffect>("Sounds\\default\\" + baseSoundName);

                                for (var i = 0; i < speeds.Length; ++i)
                                {
                                    var speed = speeds[i];
                                    lookup[GetSoundSpeedIndex(specialSoundType, i)] =
                                        GameWorld.SharedContent.Load<SoundEffect>("Sounds\\reverse" + speed + "\\" +
                                                                                    baseSoundName);
                                }
                            });
        }

        /// <summary>
        /// Maps a type and a speed position to a lookup slot; -1 means the default version. For a
        /// type with value 5, -1 gives 5 and speed index 2 gives 3 * 82 + 5 = 251.
        /// </summary>
        private static int GetSoundSpeedIndex(SpecialSoundType specialSoundType, int speedArrayIndex)
        {
            return (1 + speedArrayIndex) * 82 + (int) specialSoundType;
        }

        /// <summary>
        ///     Attempts to get the sound effect associated with the specified type.
        /// </summary>
        public SoundEffect TryGetValue(SpecialSoundType specialSoundType)
        {
            // Returns the default, non-reversed version; the slot is null while its load has not
            // run yet.
            return lookup[GetSoundSpeedIndex(specialSoundType, -1)];
        }

        /// <summary>
        /// Queues a sound to be played in reverse later: its reversed copy becomes due at the
        /// current BacktrackNow plus duration. For BacktrackNow 1000 and duration 300,
        /// BacktrackTimeToStart is 1300.
        /// </summary>
        public void RegisterSound(SpecialSoundType specialSoundType, long duration, float volume, float pitch, float pan)
        {
            LinkedListNode<ReversedSoundData> node;

            // Reuses a pooled node when one exists; an empty pool just costs an allocation.
            if (soundQueueGarbage.Count == 0)
                node = new LinkedListNode<ReversedSoundData>(new ReversedSoundData());
            else node = soundQueueGarbage.Pop();

            // A fresh struct replaces whatever the reused node held, and Reset clears
            // IsBeingPlayedBackwards.
            var soundData = new ReversedSoundData();
            soundData.Reset(specialSoundType, duration, GameClock.BacktrackNow + duration, volume, pitch, pan);
            node.Value = soundData;

            // Insertion sort to keep the lowest first.

            var noOneOwedThePositionOnTheList = false;

            // Walks from the latest start time backward and inserts after the first node that
            // starts no later than the new one, so equal start times stay in registration order.
            if (soundQueue.Count > 0)
                for (var lastNode = soundQueue.Last; lastNode != null; lastNode = lastNode.Previous)
                {
                    if (node.Value.BacktrackTimeToStart < lastNode.Value.BacktrackTimeToStart) continue;

                    soundQueue.AddAfter(lastNode, node);
                    noOneOwedThePositionOnTheList = true;
                    break;
                }

            // The queue is empty or every queued sound starts later, so this one goes first.
            if (!noOneOwedThePositionOnTheList)
                soundQueue.AddFirst(node);
        }

        /// <summary>
        /// Picks the reversed-asset block whose band contains the current backtrack speed. Speed
        /// 1.6 becomes 160, which lies in [150, 175), giving index 1; anything below 125 or at
        /// least 500 falls through to the last index, 7.
        /// </summary>
        private int GetSpeedIndexToUseFromBacktrackSpeed()
        {
            var bpm100 = (int) (TimeBacktracker.GetBacktrackSpeed()*100);
            for (var i = 0; i < speeds.Length - 1; ++i)
            {
                if (bpm100 >= speeds[i] && bpm100 < speeds[i + 1])
                {
                    return i;
                }
            }

            return speeds.Length - 1;
        }

        /// <summary>
        /// Empties the queue back into the pool, keeping at most PrepopulationAmount nodes and
        /// dropping the rest.
        /// </summary>
        public void Reset()
        {
            while (soundQueue.Count > 0)
            {
                // Last is pushed before RemoveLast detaches it, so the pool receives the very node
                // being removed.
                if (soundQueueGarbage.Count < PrepopulationAmount)
                    soundQueueGarbage.Push(soundQueue.Last);
                soundQueue.RemoveLast();
            }

            // Clear down the garbage pile so we don't keep memory around for ever.
            while (soundQueueGarbage.Count > PrepopulationAmount)
                soundQueueGarbage.Pop();
        }

        /// <summary>
        /// Runs only outside backtracking, and only when the queue exceeds
        /// MaximumInstancesBeforePurge and the pool is empty. Counting i from the Last end, it
        /// removes every fourth node strictly between 10% and 95% of the count, sparing the
        /// latest-starting 10% and the earliest 5%. With 8000 entries the bounds are 800 and 7600,
        /// so nodes at i = 804, 808, ..., 7596 go back to the pool, 1699 in all.
        /// </summary>
        private void CheckPurge()
        {
            if (TimeBacktracker.IsActive())
                return;

            // Handle out of control numbers of sounds queue'd somehow. 6,400 sounds queued?
            // No. Just no. This handles that, but if we want we can always increase the constants.
            if (soundQueue.Count > MaximumInstancesBeforePurge && soundQueueGarbage.Count == 0)
            {
                var lowerBound = (int) (0.1f*soundQueue.Count);
                var upperBound = (int) (0.95f*soundQueue.Count);

                var i = 0;

                LinkedListNode<ReversedSoundData> nextNode = null;

                for (var node = soundQueue.Last; node != null; node = nextNode)
                {
                    // The previous node is saved first because Remove detaches the current one.
                    nextNode = node.Previous;

                    if ((i > lowerBound) && (i < upperBound) && (i%4 == 0))
                    {
                        soundQueue.Remove(node);
                        soundQueueGarbage.Push(node);
                    }

                    ++i;
                }
            }
        }

        /// <summary>
        /// Called once per frame. While backtracking it starts due reversed sounds; on the first
        /// frame after backtracking ends it prunes the queue and stops what it started.
        /// </summary>
        public void Update()
        {
            // The purge check runs before both branches and returns at once while backtracking.
            CheckPurge();

            // If time is reversing, then let's get dynamic...
            if (TimeBacktracker.IsActive())
            {
                // Check if we just went into backtracking, if so, then kill all the sounds that we're in the middle of playing...
                if (!timeBacktrackingPreviouslyActive)
                {
                    LinkedListNode<ReversedSoundData> nextNode = null;

                    for (var node = soundQueue.Last; node != null; node = nextNode)
                    {
                        nextNode = node.Previous;

                        // Only on the first backtracking frame: drops, from the Last end, sounds
                        // whose start lies at least 50000 * 100 * 10 past BacktrackNow; the sorted
                        // order lets the loop stop at the first one that does not.
                        if (node.Value.BacktrackTimeToStart >= GameClock.BacktrackNow + 50000L*100L*10L)
                        {
                            soundQueue.Remove(node);
                            soundQueueGarbage.Push(node);
                        }
                        else
                            break;
                    }
                }

                // Start playing backwards any sounds whose backtrack start time has been reached.
                for (var node = soundQueue.Last; node != null; node = node.Previous)
                {
                    // A sound is due once its BacktrackTimeToStart is at or past BacktrackNow;
                    // because the list is sorted, the first node below that ends the scan.
                    if (node.Value.BacktrackTimeToStart >= GameClock.BacktrackNow)
                    {
                        // The flag makes each sound start only once per backtrack, even though
                        // this scan repeats every frame.
                        if (!node.Value.IsBeingPlayedBackwards)
                        {
                            // Uses the block for the present backtrack speed and scales volume by
                            // the audio manager's bridge multiplier; a null result is not tracked,
                            // but the sound is still marked as played.
                            var result = audioManager.CreateSoundInstance(true, lookup[GetSoundSpeedIndex(node.Value.SpecialSoundType, GetSpeedIndexToUseFromBacktrackSpeed())],
                                node.Value.Volume*audioManager.OnBridgeDynamicSoundMuliplier(), node.Value.Pitch, node.Value.Pan);

                            if (result != null)
                                allSoundsPlayedInReverseInLastBacktrack.Add(result.Value.SoundEffectInstance);

                            var soundData = node.Value;
                            soundData.IsBeingPlayedBackwards = true;
                            node.Value = soundData;
                        }
                    }
                    else
                        break;
                }

                timeBacktrackingPreviouslyActive = true;
            }
            else
            {
                // If you just stopped time backtracking...
                if (timeBacktrackingPreviouslyActive)
                {
                    // ...Remove any that aren't in the specified backtrack ranges.
                    LinkedListNode<ReversedSoundData> nextNode = null;

                    // Start minus duration equals BacktrackNow at registration, so this removes
                    // every sound registered at or after the point the backtrack stopped at. With
                    // start 1300 and duration 300 the sound goes if BacktrackNow is now 1000 or
                    // less. The whole list is scanned with no early exit.
                    for (var node = soundQueue.Last; node != null; node = nextNode)
                    {
                        nextNode = node.Previous;

                        // The backtrack time is inclusive to the duration.
                        if (node.Value.BacktrackTimeToStart - node.Value.Duration >= GameClock.BacktrackNow)
                        {
                            soundQueue.Remove(node);
                            soundQueueGarbage.Push(node);
                        }
                    }

                    // Finally, reset any sounds that are currently being played back in reverse, and stop them and kill them.
                    ClearBackwardsSoundIndexesInUse();

                    // Stops and disposes each instance still alive; null entries and instances
                    // already disposed are skipped.
                    for (var i = 0; i < allSoundsPlayedInReverseInLastBacktrack.Count; ++i)
                    {
                        if ((allSoundsPlayedInReverseInLastBacktrack[i] != null) &&
                            !allSoundsPlayedInReverseInLastBacktrack[i].IsDisposed)
                        {
                            allSoundsPlayedInReverseInLastBacktrack[i].Stop();
                            allSoundsPlayedInReverseInLastBacktrack[i].Dispose();
                            allSoundsPlayedInReverseInLastBacktrack[i] = null;
                        }
                    }

                    allSoundsPlayedInReverseInLastBacktrack.Clear();
                }

                timeBacktrackingPreviouslyActive = false;
            }
        }
    }

    /// <summary>
    /// Entry of the reversed-sound queue; as a value type, every change must be written back into
    /// its node.
    /// </summary>
    internal struct ReversedSoundData
    {
        public long BacktrackTimeToStart;
        public long Duration;
        public float Pan;
        public float Pitch;
        public SpecialSoundType SpecialSoundType;
        public float Volume;
        public bool IsBeingPlayedBackwards;

        /// <summary>
        /// Overwrites every field and clears IsBeingPlayedBackwards so a reused entry starts
        /// unplayed.
        /// </summary>
        public void Reset(SpecialSoundType specialSoundType, long duration, long  backtrackTimeToStart, float volume, float pitch, float pan)
        {
            SpecialSoundType = specialSoundType;
            Duration = duration;
            BacktrackTimeToStart = backtrackTimeToStart;
            Volume = volume;
            Pitch = pitch;
            Pan = pan;
            IsBeingPlayedBackwards = false;
        }
    }
}
