/*
 * Holds the game's award table and turns wins into saved state, platform achievement reports and
 * on-screen notifications. Initiallize must run first: it builds the twenty Award entries, the
 * alert queue and the notification object. WinAward marks an award, saves, requests a cloud save
 * and queues the award type. Update, called each frame, starts queued notifications one at a time,
 * and Draw renders the current one. Slots in Awards are addressed by the AwardType value minus
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using TheBridge.GameElements;
using TheBridge.Mathematics;
using TheBridge.Storage;

namespace TheBridge.Awards
{
    static class AwardManager
    {
        public static Award[] Awards;
        private static Queue<AwardType> alertQueue;
        private static AwardNotification notification;
        /// <summary>
        /// Counter handing out image indexes in registration order, so the first AddAward call gets
        /// 0 and the twentieth gets 19.
        /// </summary>
        static int tempIndex = 0;

        public static void Initiallize()
        {
            Awards = new Award[20];
            alertQueue = new Queue<AwardType>();
            notification = new AwardNotification();
            tempIndex = 0;

            AddAward(AwardType.Thinker, Phrase.ThinkerTitle, Phrase.ThinkerInfo);
            AddAward(AwardType.Academic, Phrase.AcademicTitle, Phrase.AcademicInfo);
            AddAward(AwardType.Scholar, Phrase.ScholarTitle, Phrase.ScholarInfo);
            AddAward(AwardType.Challenger, Phrase.ChallengerTitle, Phrase.ChallengerInfo);
            AddAward(AwardType.Heretic, Phrase.HereticTitle, Phrase.HereticInfo);
            AddAward(AwardType.Outcast, Phrase.OutcastTitle, Phrase.OutcastInfo);
            AddAward(AwardType.Hermit, Phrase.HermitTitle, Phrase.HermitInfo);
            AddAward(AwardType.Genius, Phrase.GeniusTitle, Phrase.GeniusInfo);
            AddAward(AwardType.Bridgewalker, Phrase.BridgewalkerTitle, Phrase.BridgewalkerInfo);
            AddAward(AwardType.Whisperer, Phrase.WhispererTitle, Phrase.WhispererInfo);
            AddAward(AwardType.Catcher, Phrase.CatcherTitle, Phrase.CatcherInfo);
            AddAward(AwardType.Runner, Phrase.RunnerTitle, Phrase.RunnerInfo);
            AddAward(AwardType.AftermathInverter, Phrase.AftermathInverterTitle, Phrase.AftermathInverterInfo);
            AddAward(AwardType.CorridorInverter, Phrase.CorridorInverterTitle, Phrase.CorridorInverterInfo);
            AddAward(AwardType.GardenInverter, Phrase.GardenInverterTitle, Phrase.GardenInverterInfo);
            AddAward(AwardType.Plummeter, Phrase.PlummeterTitle, Phrase.PlummeterInfo);
            AddAward(AwardType.Refrainer, Phrase.RefrainerTitle, Phrase.RefrainerInfo);
            AddAward(AwardType.Slider, Phrase.SliderTitle, Phrase.SliderInfo);
            AddAward(AwardType.Visionary, Phrase.VisionaryTitle, Phrase.VisionaryInfo);
            AddAward(AwardType.Collector, Phrase.CollectorTitle, Phrase.CollectorInfo);
        }

        private static void AddAward(AwardType awardType, Phrase name, Phrase description)
        {
            // The slot is the type value minus one, so the 20-entry array holds types valued 1 to
            // 20.
            Awards[(int) awardType - 1] = new Award(awardType, name, description, tempIndex++);
        }

        /// <summary>
        /// Returns true only for a first win outside trial mode; in trial mode, or for an award
        /// already won, it returns false and changes nothing.
        /// </summary>
        public static bool WinAward(AwardType awardType)
        {
            if (GameWorld.IsInTrialMode) return false;

            bool newAwardWon = false;
            if (Awards[(int) awardType - 1].hasWonAward) return newAwardWon;
            // Progress is reported at 100 percent only for an authenticated local user, and the
            // callback ignores the result; the award is still recorded locally when the report is
            // skipped.
            if (UnityEngine.Social.Active.localUser.authenticated)
            {
                UnityEngine.Social.ReportProgress(GetAndroidTVAchievementID(awardType), 100.0f, success => { });
            }

            // Update and write the award was won.
            Awards[(int) awardType - 1].WinAward();

            // Saves through the game saver and sets the flag that requests a cloud save.
            GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
            GameWorld.DoAndroidCloudSave = true;

            // Queued for Update, which shows it once the current notification has finished.
            alertQueue.Enqueue(awardType);
            newAwardWon = true;

            return newAwardWon;
        }

        /// <summary>
        /// Unlike ClearAllAwards, this also saves and requests a cloud save.
        /// </summary>
        public static void ResetAllAwards()
        {
            ClearAllAwards();

            GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
            GameWorld.DoAndroidCloudSave = true;
        }

        public static void ClearAllAwards()
        {
            for (int i = 0; i < Awards.Length; i++)
            {
                Awards[i].Clear();
            }
        }

        /// <summary>
        /// Reorders award positions for the save file: 0-3 keep their place, 16-19 move to 4-7, and
        /// 4-15 shift to 8-19; e.g. 16 gives 4 and 4 gives 8. Any other value passes through
        /// unchanged.
        /// </summary>
        public static int GetAwardIndexForGameSaveFile(int awardTypeIndex)
        {
            switch (awardTypeIndex)
            {
                case 0: return 0;
                case 1: return 1;
                case 2: return 2;
                case 3: return 3;

                case 16: return 4;
                case 17: return 5;
                case 18: return 6;
                case 19: return 7;

                case 4: return 8;
                case 5: return 9;
                case 6: return 10;
                case 7: return 11;
                case 8: return 12;
                case 9: return 13;
                case 10: return 14;
                case 11: return 15;
                case 12: return 16;
                case 13: return 17;
                case 14: return 18;
                case 15: return 19;

                default: return awardTypeIndex;
            }
        }

        /// <summary>
        /// A new notification starts only when the current one has finished, GaussianSmoothing
        /// reports done and an award is waiting; at most one award leaves the queue per call.
        /// </summary>
        public static void Update()
        {
            if (notification != null)
            {
                notification.Update();
                if (notification.Finished && GaussianSmoothing.IsDone() && alertQueue.Count > 0)
                {
                    notification.Reset();
                    notification.Start(alertQueue.Dequeue());
                }
            }
        }

        public static void Draw()
        {
            if (notification != null)
            {
                notification.Draw();
            }
        }

        /// <summary>
        /// Maps each award to its achievement ID string for the platform; an unlisted type yields
        /// an empty string.
        /// </summary>
        private static string GetAndroidTVAchievementID(AwardType awardType)
        {
            switch (awardType)
            {
                case AwardType.Thinker:
                    return "ACHIEVEMENT_ID_THINKER";
                case AwardType.Academic:
                    return "ACHIEVEMENT_ID_ACADEMIC";
                case AwardType.Scholar:
                    return "ACHIEVEMENT_ID_SCHOLAR";
                case AwardType.Challenger:
                    return "ACHIEVEMENT_ID_CHALLENGER";
                case AwardType.Heretic:
                    return "ACHIEVEMENT_ID_HERETIC";
                case AwardType.Outcast:
                    return "ACHIEVEMENT_ID_OUTCAST";
                case AwardType.Hermit:
                    return "ACHIEVEMENT_ID_HERMIT";
                case AwardType.Genius:
                    return "ACHIEVEMENT_ID_GENIUS";
                case AwardType.Bridgewalker:
                    return "ACHIEVEMENT_ID_BRIDGEWALKER";
                case AwardType.Whisperer:
                    return "ACHIEVEMENT_ID_WHISPERER";
                case AwardType.Catcher:
                    return "ACHIEVEMENT_ID_CATCHER";
                case AwardType.Runner:
                    return "ACHIEVEMENT_ID_RUNNER";
                case AwardType.AftermathInverter:
                    return "ACHIEVEMENT_ID_AFTERMATH_INVERTER";
                case AwardType.CorridorInverter:
                    return "ACHIEVEMENT_ID_CORRIDOR_INVERTER";
                case AwardType.GardenInverter:
                    return "ACHIEVEMENT_ID_GARDEN_INVERTER";
                case AwardType.Plummeter:
                    return "ACHIEVEMENT_ID_PLUMMETER";
                case AwardType.Refrainer:
                    return "ACHIEVEMENT_ID_REFRAINER";
                case AwardType.Slider:
                    return "ACHIEVEMENT_ID_SLIDER";
                case AwardType.Visionary:
                    return "ACHIEVEMENT_ID_VISIONARY";
                case AwardType.Collector:
                    return "ACHIEVEMENT_ID_COLLECTOR";
                default:
                    return string.Empty;
            }            
        }
    }
}
