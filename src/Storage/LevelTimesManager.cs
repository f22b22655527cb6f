/*
 * Keeps a start and end time record for each registered level, in a normal and a mirrored variant,
 * and converts that progress, together with picked-up wisps and won awards, to and from a save
 * string or a byte buffer. Load must run first. It allocates the per-title arrays and registers
 * titles once per variant, and the registration order kept in orderedIndicators is the field order
 * of both save formats. Gameplay stamps times through SetStartTimeAsNow and SetEndTimeAsNow.
 * HasBeatenLevel, HasVisitedLevel and HasCompletedWorld read those records, and HasCompletedWorld
 * caches true results per world and variant. Loading merges into the current state, and wisps and
 * awards are only ever switched on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TheBridge.Awards;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.WispManagement;

namespace TheBridge.Storage
{
	internal static class LevelTimesManager
	{
		/// <summary>
		/// Allocates the eight completion slots on first use (worlds 1 to 4 normal, then worlds 1
		/// to 4 mirrored). It then sets every slot to false so HasCompletedWorld recomputes from
		/// the level records.
		/// </summary>
		public static void ClearCache()
		{
			if (LevelTimesManager.completedWorldCache == null)
			{
				LevelTimesManager.completedWorldCache = new bool[8];
			}
			bool[] array = LevelTimesManager.completedWorldCache;
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = false;
			}
		}

		public static void Load()
		{
			// The cache must exist before HasCompletedWorld or Reset index it, so it is created
			// before any record.
			LevelTimesManager.ClearCache();
			// Both arrays are indexed by the LevelTitle value, so each registered title must be
			// below 40. Titles never passed to Add stay null. Replacing the arrays discards any
			// previously loaded times.
			LevelTimesManager.normalLevelLookups = new StartAndEndTime[40];
			LevelTimesManager.mirroredLevelLookups = new StartAndEndTime[40];
			LevelTimesManager.orderedIndicators = new List<int>();
			// Each Add call appends to orderedIndicators, so this sequence is the layout of the
			// save string and the binary buffer. Moving, inserting or removing a call shifts every
			// later field. World2Level2 is registered before World2Level1, so its record comes
			// first in saved data.
			LevelTimesManager.Add(LevelTitle.Null, true);
			LevelTimesManager.Add(LevelTitle.Null, false);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationIntro, true);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationIntro, false);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld1, true);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld1, false);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld2, true);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld2, false);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld3, true);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld3, false);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld4, true);
			LevelTimesManager.Add(LevelTitle.HubWorldConfigurationAfterWorld4, false);
			LevelTimesManager.Add(LevelTitle.World1Hub, true);
			LevelTimesManager.Add(LevelTitle.World1Hub, false);
			LevelTimesManager.Add(LevelTitle.World2Hub, true);
			LevelTimesManager.Add(LevelTitle.World2Hub, false);
			LevelTimesManager.Add(LevelTitle.World3Hub, true);
			LevelTimesManager.Add(LevelTitle.World3Hub, false);
			LevelTimesManager.Add(LevelTitle.World4Hub, true);
			LevelTimesManager.Add(LevelTitle.World4Hub, false);
			LevelTimesManager.Add(LevelTitle.World1Level1, true);
			LevelTimesManager.Add(LevelTitle.World1Level1, false);
			LevelTimesManager.Add(LevelTitle.World1Level2, true);
			LevelTimesManager.Add(LevelTitle.World1Level2, false);
			LevelTimesManager.Add(LevelTitle.World1Level3, true);
			LevelTimesManager.Add(LevelTitle.World1Level3, false);
			LevelTimesManager.Add(LevelTitle.World1Level4, true);
			LevelTimesManager.Add(LevelTitle.World1Level4, false);
			LevelTimesManager.Add(LevelTitle.World1Level5, true);
			LevelTimesManager.Add(LevelTitle.World1Level5, false);
			LevelTimesManager.Add(LevelTitle.World1Level6, true);
			LevelTimesManager.Add(LevelTitle.World1Level6, false);
			LevelTimesManager.Add(LevelTitle.World2Level2, true);
			LevelTimesManager.Add(LevelTitle.World2Level2, false);
			LevelTimesManager.Add(LevelTitle.World2Level1, true);
			LevelTimesManager.Add(LevelTitle.World2Level1, false);
			LevelTimesManager.Add(LevelTitle.World2Level3, true);
			LevelTimesManager.Add(LevelTitle.World2Level3, false);
			LevelTimesManager.Add(LevelTitle.World2Level4, true);
			LevelTimesManager.Add(LevelTitle.World2Level4, false);
			LevelTimesManager.Add(LevelTitle.World2Level5, true);
			LevelTimesManager.Add(LevelTitle.World2Level5, false);
			LevelTimesManager.Add(LevelTitle.World2Level6, true);
			LevelTimesManager.Add(LevelTitle.World2Level6, false);
			LevelTimesManager.Add(LevelTitle.World3Level1, true);
			LevelTimesManager.Add(LevelTitle.World3Level1, false);
			LevelTimesManager.Add(LevelTitle.World3Level2, true);
			LevelTimesManager.Add(LevelTitle.World3Level2, false);
			LevelTimesManager.Add(LevelTitle.World3Level3, true);
			LevelTimesManager.Add(LevelTitle.World3Level3, false);
			LevelTimesManager.Add(LevelTitle.World3Level4, true);
			LevelTimesManager.Add(LevelTitle.World3Level4, false);
			LevelTimesManager.Add(LevelTitle.World3Level5, true);
			LevelTimesManager.Add(LevelTitle.World3Level5, false);
			LevelTimesManager.Add(LevelTitle.World3Level6, true);
			LevelTimesManager.Add(LevelTitle.World3Level6, false);
			LevelTimesManager.Add(LevelTitle.World4Level1, true);
			LevelTimesManager.Add(LevelTitle.World4Level1, false);
			LevelTimesManager.Add(LevelTitle.World4Level2, true);
			LevelTimesManager.Add(LevelTitle.World4Level2, false);
			LevelTimesManager.Add(LevelTitle.World4Level3, true);
			LevelTimesManager.Add(LevelTitle.World4Level3, false);
			LevelTimesManager.Add(LevelTitle.World4Level4, true);
			LevelTimesManager.Add(LevelTitle.World4Level4, false);
			LevelTimesManager.Add(LevelTitle.World4Level5, true);
			LevelTimesManager.Add(LevelTitle.World4Level5, false);
			LevelTimesManager.Add(LevelTitle.World4Level6, true);
			LevelTimesManager.Add(LevelTitle.World4Level6, false);
			LevelTimesManager.Add(LevelTitle.World1HubDone, true);
			LevelTimesManager.Add(LevelTitle.World1HubDone, false);
			LevelTimesManager.Add(LevelTitle.World2HubDone, true);
			LevelTimesManager.Add(LevelTitle.World2HubDone, false);
			LevelTimesManager.Add(LevelTitle.World3HubDone, true);
			LevelTimesManager.Add(LevelTitle.World3HubDone, false);
			LevelTimesManager.Add(LevelTitle.World4HubDone, true);
			LevelTimesManager.Add(LevelTitle.World4HubDone, false);
		}

		/// <summary>
		/// Clears each registered record in place and forgets cached world completions. The arrays
		/// are kept rather than reallocated, so Load must already have run.
		/// </summary>
		public static void Reset()
		{
			for (int i = 0; i < LevelTimesManager.normalLevelLookups.Length; i++)
			{
				if (LevelTimesManager.normalLevelLookups[i] != null)
				{
					LevelTimesManager.normalLevelLookups[i].Reset();
				}
			}
			for (int j = 0; j < LevelTimesManager.mirroredLevelLookups.Length; j++)
			{
				if (LevelTimesManager.mirroredLevelLookups[j] != null)
				{
					LevelTimesManager.mirroredLevelLookups[j].Reset();
				}
			}
			bool[] array = LevelTimesManager.completedWorldCache;
			for (int k = 0; k < array.Length; k++)
			{
				array[k] = false;
			}
		}

		/// <summary>
		/// Has completed the world in the current world set (mirrored or not)
		/// </summary>
		public static bool HasCompletedWorld(int world)
		{
			return LevelTimesManager.HasCompletedWorld(world, GameWorld.EnableDarkWorlds);
		}

		/// <summary>
		/// For worlds 1 to 4, the cache slot is world - 1, plus 4 for the mirrored set. For
		/// example, world 3 mirrored uses slot 6.
		/// </summary>
		public static bool HasCompletedWorld(int world, bool mirrored)
		{
			int num = world - 1 + 4 * (mirrored ? 1 : 0);
			// Only a cached true short-circuits. A false result is recomputed on every call, so a
			// world turns complete as soon as its last required level gets an end time.
			if (LevelTimesManager.completedWorldCache[num])
			{
				return true;
			}
			bool flag = false;
			// In trial mode, worlds 1 and 2 need only levels 1, 3 and 5. Levels 2, 4 and 6 are
			// waived by the IsInTrialMode alternatives.
			if (world == 1)
			{
				flag = (LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level1, mirrored) && (LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level2, mirrored) || GameWorld.IsInTrialMode) && LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level3, mirrored) && (LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level4, mirrored) || GameWorld.IsInTrialMode) && LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level5, mirrored) && (LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level6, mirrored) || GameWorld.IsInTrialMode));
			}
			else if (world == 2)
			{
				flag = (LevelTimesManager.HasBeatenLevel(LevelTitle.World2Level1, mirrored) && (LevelTimesManager.HasBeatenLevel(LevelTitle.World2Level2, mirrored) || GameWorld.IsInTrialMode) && LevelTimesManager.HasBeatenLevel(LevelTitle.World2Level3, mirrored) && (LevelTimesManager.HasBeatenLevel(LevelTitle.World2Level4, mirrored) || GameWorld.IsInTrialMode) && LevelTimesManager.HasBeatenLevel(LevelTitle.World2Level5, mirrored) && (LevelTimesManager.HasBeatenLevel(LevelTitle.World2Level6, mirrored) || GameWorld.IsInTrialMode));
			}
			else if (world == 3)
			{
				// Worlds 3 and 4 never count as complete in trial mode, and this early return
				// leaves the cache untouched.
				if (GameWorld.IsInTrialMode)
				{
					return false;
				}
				flag = (LevelTimesManager.HasBeatenLevel(LevelTitle.World3Level1, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World3Level2, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World3Level3, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World3Level4, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World3Level5, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World3Level6, mirrored));
			}
			else if (world == 4)
			{
				if (GameWorld.IsInTrialMode)
				{
					return false;
				}
				flag = (LevelTimesManager.HasBeatenLevel(LevelTitle.World4Level1, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World4Level2, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World4Level3, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World4Level4, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World4Level5, mirrored) && LevelTimesManager.HasBeatenLevel(LevelTitle.World4Level6, mirrored));
			}
			// A world number with no branch leaves flag false. Storing true makes later calls skip
			// the level checks until ClearCache or Reset.
			LevelTimesManager.completedWorldCache[num] = flag;
			return flag;
		}

		/// <summary>
		/// Returns the most recently played level
		/// </summary>
		public static LevelTitle GetMostRecentlyPlayed()
		{
			// Starting at -1 lets a registered record with MaxTime 0 still be picked. With no
			// registered records, the result is the title whose value is 0.
			long num = -1L;
			int num2 = 0;
			for (int i = 0; i < LevelTimesManager.normalLevelLookups.Length; i++)
			{
				// The strict comparison keeps the earliest index on ties. Normal records therefore
				// win ties against mirrored ones.
				if (LevelTimesManager.normalLevelLookups[i] != null && LevelTimesManager.normalLevelLookups[i].MaxTime > num)
				{
					num = LevelTimesManager.normalLevelLookups[i].MaxTime;
					num2 = i;
				}
			}
			for (int j = 0; j < LevelTimesManager.mirroredLevelLookups.Length; j++)
			{
				if (LevelTimesManager.mirroredLevelLookups[j] != null && LevelTimesManager.mirroredLevelLookups[j].MaxTime > num)
				{
					num = LevelTimesManager.mirroredLevelLookups[j].MaxTime;
					num2 = j;
				}
			}
			// Only the array index is returned, so a mirrored winner is reported as the same title
			// as its normal counterpart.
			return (LevelTitle)num2;
		}

		/// <summary>
		/// Returns the most recent playtime
		/// </summary>
		public static long GetMostRecentPlaytime()
		{
			// Uses the same scan as GetMostRecentlyPlayed but returns the largest MaxTime itself.
			// The result stays -1 only when no record is registered.
			long num = -1L;
			for (int i = 0; i < LevelTimesManager.normalLevelLookups.Length; i++)
			{
				if (LevelTimesManager.normalLevelLookups[i] != null && LevelTimesManager.normalLevelLookups[i].MaxTime > num)
				{
					num = LevelTimesManager.normalLevelLookups[i].MaxTime;
				}
			}
			for (int j = 0; j < LevelTimesManager.mirroredLevelLookups.Length; j++)
			{
				if (LevelTimesManager.mirroredLevelLookups[j] != null && LevelTimesManager.mirroredLevelLookups[j].MaxTime > num)
				{
					num = LevelTimesManager.mirroredLevelLookups[j].MaxTime;
				}
			}
			return num;
		}

		public static void SetStartTimeAsNow(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				if (LevelTimesManager.normalLevelLookups[(int)level] != null)
				{
					LevelTimesManager.normalLevelLookups[(int)level].StartTime = GameClock.DTNow;
					// Only the normal variant stamps ForDemo with the current trial-mode flag.
					// Mirrored records leave it as it was, and unregistered titles are ignored.
					LevelTimesManager.normalLevelLookups[(int)level].ForDemo = GameWorld.IsInTrialMode;
					return;
				}
			}
			else if (LevelTimesManager.mirroredLevelLookups[(int)level] != null)
			{
				LevelTimesManager.mirroredLevelLookups[(int)level].StartTime = GameClock.DTNow;
			}
		}

		public static void SetEndTimeAsNow(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				if (LevelTimesManager.normalLevelLookups[(int)level] != null)
				{
					LevelTimesManager.normalLevelLookups[(int)level].EndTime = GameClock.DTNow;
					// The end stamp refreshes ForDemo too, so the flag reflects the mode at the
					// latest stamp.
					LevelTimesManager.normalLevelLookups[(int)level].ForDemo = GameWorld.IsInTrialMode;
					return;
				}
			}
			else if (LevelTimesManager.mirroredLevelLookups[(int)level] != null)
			{
				LevelTimesManager.mirroredLevelLookups[(int)level].EndTime = GameClock.DTNow;
			}
		}

		/// <summary>
		/// Reports whether the record's ForDemo flag is set. Unregistered titles give false.
		/// </summary>
		public static bool GetTrialToken(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				if (LevelTimesManager.normalLevelLookups[(int)level] != null && LevelTimesManager.normalLevelLookups[(int)level].ForDemo)
				{
					return true;
				}
			}
			else if (LevelTimesManager.mirroredLevelLookups[(int)level] != null && LevelTimesManager.mirroredLevelLookups[(int)level].ForDemo)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears ForDemo on the chosen record. The return value is always false.
		/// </summary>
		public static bool ResetTrialToken(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				if (LevelTimesManager.normalLevelLookups[(int)level] != null)
				{
					LevelTimesManager.normalLevelLookups[(int)level].ForDemo = false;
				}
			}
			else if (LevelTimesManager.mirroredLevelLookups[(int)level] != null)
			{
				LevelTimesManager.mirroredLevelLookups[(int)level].ForDemo = false;
			}
			return false;
		}

		/// <summary>
		/// A level counts as beaten once its EndTime is non-zero and as visited once its MaxTime is
		/// non-zero. Both checks give false for unregistered titles.
		/// </summary>
		public static bool HasBeatenLevel(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				return LevelTimesManager.normalLevelLookups[(int)level] != null && LevelTimesManager.normalLevelLookups[(int)level].EndTime != 0L;
			}
			return LevelTimesManager.mirroredLevelLookups[(int)level] != null && LevelTimesManager.mirroredLevelLookups[(int)level].EndTime != 0L;
		}

		public static bool HasVisitedLevel(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				return LevelTimesManager.normalLevelLookups[(int)level] != null && LevelTimesManager.normalLevelLookups[(int)level].MaxTime != 0L;
			}
			return LevelTimesManager.mirroredLevelLookups[(int)level] != null && LevelTimesManager.mirroredLevelLookups[(int)level].MaxTime != 0L;
		}

		/// <summary>
		/// Text layout is levels#wisps#awards, and each section is split on ';'. Level fields map
		/// by position onto orderedIndicators.
		/// </summary>
		public static void MakeFromString(string input)
		{
			string[] array = input.Split(new char[]
			{
				'#'
			});
			if (array.Length > 0)
			{
				string[] array2 = array[0].Split(new char[]
				{
					';'
				});
				for (int i = 0; i < array2.Length; i++)
				{
					// Fields beyond the registered count are ignored. Missing trailing fields
					// leave those records as they were.
					if (i < LevelTimesManager.orderedIndicators.Count)
					{
						bool flag;
						// Every entry in orderedIndicators was created by Add, so the record
						// looked up here is never null.
						LevelTitle fromOrderedListValue = LevelTimesManager.GetFromOrderedListValue(LevelTimesManager.orderedIndicators[i], out flag);
						if (!flag)
						{
							LevelTimesManager.normalLevelLookups[(int)fromOrderedListValue].FromString(array2[i]);
						}
						else
						{
							LevelTimesManager.mirroredLevelLookups[(int)fromOrderedListValue].FromString(array2[i]);
						}
					}
				}
			}
			if (array.Length > 1)
			{
				string[] array3 = array[1].Split(new char[]
				{
					';'
				});
				for (int j = 0; j < array3.Length; j++)
				{
					if (j < WispManager.PickedUpWisps.Length)
					{
						// OR-ing means a wisp already held stays held. Only an exact "1" counts,
						// so "0", blanks or other text add nothing.
						WispManager.PickedUpWisps[j] |= array3[j].Equals("1");
					}
				}
			}
			// Runs after the wisp section is merged, whether or not that section was present.
			WispManager.InitiallizeSecretPortraitPieceHubWorldTransparencies();
			if (array.Length > 2)
			{
				string[] array4 = array[2].Split(new char[]
				{
					';'
				});
				for (int k = 0; k < array4.Length; k++)
				{
					// Position k goes through the same index mapping ToString uses, so text order
					// can differ from Awards array order. Out-of-range indices are skipped, and
					// awards are only won here, never revoked.
					int awardIndexForGameSaveFile = AwardManager.GetAwardIndexForGameSaveFile(k);
					if (awardIndexForGameSaveFile < AwardManager.Awards.Length && array4[k].Equals("1"))
					{
						AwardManager.Awards[awardIndexForGameSaveFile].WinAward();
					}
				}
			}
		}

		/// <summary>
		/// Decodes an orderedIndicators entry. For example, 1012 gives title 12 mirrored and 12
		/// gives title 12 normal.
		/// </summary>
		private static LevelTitle GetFromOrderedListValue(int value, out bool mirrored)
		{
			if (value >= 1000)
			{
				mirrored = true;
				return (LevelTitle)(value - 1000);
			}
			mirrored = false;
			return (LevelTitle)value;
		}

		/// <summary>
		/// Produces the text that MakeFromString reads back.
		/// </summary>
		public static string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < LevelTimesManager.orderedIndicators.Count; i++)
			{
				// A separator is added only once the builder already holds text.
				if (stringBuilder.Length != 0)
				{
					stringBuilder.Append(';');
				}
				bool flag;
				LevelTitle fromOrderedListValue = LevelTimesManager.GetFromOrderedListValue(LevelTimesManager.orderedIndicators[i], out flag);
				stringBuilder.Append(LevelTimesManager.GetStringForlevel(fromOrderedListValue, flag));
			}
			// The '#' is always written, so the wisp and award sections keep their positions even
			// when earlier sections are empty.
			stringBuilder.Append('#');
			for (int j = 0; j < WispManager.PickedUpWisps.Length; j++)
			{
				if (j > 0)
				{
					stringBuilder.Append(';');
				}
				stringBuilder.Append(WispManager.PickedUpWisps[j] ? '1' : '0');
			}
			stringBuilder.Append('#');
			string[] array = new string[AwardManager.Awards.Length];
			for (int k = 0; k < AwardManager.Awards.Length; k++)
			{
				// Slot k holds the award at GetAwardIndexForGameSaveFile(k), so reading back with
				// the same mapping restores the same awards.
				array[k] = (AwardManager.Awards[AwardManager.GetAwardIndexForGameSaveFile(k)].hasWonAward ? "1" : "0");
			}
			stringBuilder.Append(string.Join(";", array));
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Binary layout has three parts in order. First comes one block per record in
		/// orderedIndicators order, written by StartAndEndTime. Next is one byte per wisp, and last
		/// are exactly 20 award bytes.
		/// </summary>
		public static void ToBinaryBuffer(BinaryWriter binaryWriter)
		{
			for (int i = 0; i < LevelTimesManager.orderedIndicators.Count; i++)
			{
				bool flag;
				LevelTitle fromOrderedListValue = LevelTimesManager.GetFromOrderedListValue(LevelTimesManager.orderedIndicators[i], out flag);
				LevelTimesManager.GetValueForlevel(fromOrderedListValue, flag, binaryWriter);
			}
			for (int j = 0; j < WispManager.PickedUpWisps.Length; j++)
			{
				binaryWriter.Write((byte)(WispManager.PickedUpWisps[j] ? 1 : 0));
			}
			// The award block is fixed at 20 bytes and padded with 0 when there are fewer awards.
			// Awards past 20 are not stored, and unlike the text format awards are indexed
			// directly.
			for (int k = 0; k < 20; k++)
			{
				if (k < AwardManager.Awards.Length)
				{
					binaryWriter.Write((byte)(AwardManager.Awards[k].hasWonAward ? 1 : 0));
				}
				else
				{
					binaryWriter.Write((byte)0);
				}
			}
		}

		/// <summary>
		/// Must consume the stream in exactly ToBinaryBuffer's order and counts. If the wisp count
		/// differs from the one at write time, every later byte is misread.
		/// </summary>
		public static void FromBinaryBuffer(BinaryReader binaryReader)
		{
			for (int i = 0; i < LevelTimesManager.orderedIndicators.Count; i++)
			{
				bool flag;
				LevelTitle fromOrderedListValue = LevelTimesManager.GetFromOrderedListValue(LevelTimesManager.orderedIndicators[i], out flag);
				LevelTimesManager.SetValueForlevel(fromOrderedListValue, flag, binaryReader);
			}
			for (int j = 0; j < WispManager.PickedUpWisps.Length; j++)
			{
				WispManager.PickedUpWisps[j] |= (binaryReader.ReadByte() == 1);
			}
			// All 20 award bytes are read even when fewer awards exist, so the reader ends where
			// the writer did. Only a byte of 1 wins an award.
			for (int k = 0; k < 20; k++)
			{
				byte b = binaryReader.ReadByte();
				if (k < AwardManager.Awards.Length && b == 1)
				{
					AwardManager.Awards[k].WinAward();
				}
			}
		}

		public static byte[] GetSaveState()
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
				{
					LevelTimesManager.ToBinaryBuffer(binaryWriter);
					using (BinaryReader binaryReader = new BinaryReader(binaryWriter.BaseStream))
					{
						// The writer leaves the position at the end of the data. Rewinding is what
						// lets ReadBytes copy out every byte written.
						binaryReader.BaseStream.Position = 0L;
						result = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Null or empty data leaves state unchanged. Otherwise the buffer is applied on top of
		/// current state, and a buffer shorter than the layout makes BinaryReader throw
		/// EndOfStreamException after earlier parts were applied.
		/// </summary>
		public static void SetSaveState(byte[] data)
		{
			if (data != null && data.Length > 0)
			{
				using (MemoryStream memoryStream = new MemoryStream(data))
				{
					using (BinaryReader binaryReader = new BinaryReader(memoryStream))
					{
						binaryReader.BaseStream.Position = 0L;
						LevelTimesManager.FromBinaryBuffer(binaryReader);
					}
				}
			}
		}

		/// <summary>
		/// This helper and the two below dereference the record without a null check. They rely on
		/// being called only with titles decoded from orderedIndicators.
		/// </summary>
		private static string GetStringForlevel(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				return LevelTimesManager.normalLevelLookups[(int)level].ToString();
			}
			return LevelTimesManager.mirroredLevelLookups[(int)level].ToString();
		}

		private static void GetValueForlevel(LevelTitle level, bool mirrored, BinaryWriter binaryWriter)
		{
			if (!mirrored)
			{
				LevelTimesManager.normalLevelLookups[(int)level].ToBinaryBuffer(binaryWriter);
				return;
			}
			LevelTimesManager.mirroredLevelLookups[(int)level].ToBinaryBuffer(binaryWriter);
		}

		private static void SetValueForlevel(LevelTitle level, bool mirrored, BinaryReader binaryReader)
		{
			if (!mirrored)
			{
				LevelTimesManager.normalLevelLookups[(int)level].FromBinaryBuffer(binaryReader);
				return;
			}
			LevelTimesManager.mirroredLevelLookups[(int)level].FromBinaryBuffer(binaryReader);
		}

		/// <summary>
		/// Creates a fresh record and appends its code: the title value for normal, or 1000 plus
		/// the title for mirrored. Adding the same title and variant twice replaces the record but
		/// appends a second code, so it would be saved twice.
		/// </summary>
		private static void Add(LevelTitle level, bool mirrored)
		{
			if (!mirrored)
			{
				LevelTimesManager.normalLevelLookups[(int)level] = new StartAndEndTime();
				LevelTimesManager.orderedIndicators.Add((int)level);
				return;
			}
			LevelTimesManager.mirroredLevelLookups[(int)level] = new StartAndEndTime();
			LevelTimesManager.orderedIndicators.Add(1000 + (int)level);
		}

		/// <summary>
		/// Indexed by (int)LevelTitle. Entries are null where no title was registered.
		/// </summary>
		private static StartAndEndTime[] normalLevelLookups;

		private static StartAndEndTime[] mirroredLevelLookups;

		/// <summary>
		/// Registration order, with mirrored entries offset by 1000. This order defines the field
		/// order of both save formats.
		/// </summary>
		private static List<int> orderedIndicators;

		/// <summary>
		/// Slot world - 1 holds the normal set and slot world + 3 the mirrored set. A slot holds
		/// true once completion has been detected.
		/// </summary>
		private static bool[] completedWorldCache;
	}
}
