/*
 * Keeps the static collected state of seven wisps and derived hub display values. Initiallize must
 * run first, since the other methods index PickedUpWisps by WispType value. SetWispPickUp records
 * a first pickup, saves, shows the pickup screen and checks for the award given once all are
 * collected.
 */
using TheBridge.Awards;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Storage;

namespace TheBridge.WispManagement
{
    internal static class WispManager
    {
        public static bool[] PickedUpWisps;
        public static float[] SecretPortraitPieceHubWorldTransparencies;

        public static void Initiallize()
        {
            PickedUpWisps = new bool[7];
            ClearWisps();
        }

        public static void ClearWisps()
        {
            for (int i = 0; i < PickedUpWisps.Length; i++)
            {
                PickedUpWisps[i] = false;
            }
        }

        public static void InitiallizeSecretPortraitPieceHubWorldTransparencies()
        {
            if (SecretPortraitPieceHubWorldTransparencies != null)
            {
                return;
            }
            SecretPortraitPieceHubWorldTransparencies = new float[7];
            // Built once; the first N entries are 1 where N is the collected count, regardless of
            // which wisps were collected.
            int pickedUpWisps = GetNumberOfPickedUpWisps();
            for (int i = 0; i < SecretPortraitPieceHubWorldTransparencies.Length; i++)
            {
                SecretPortraitPieceHubWorldTransparencies[i] = i < pickedUpWisps ? 1 : 0;
            }
        }

        public static bool HasPickedUpWisp(WispType wispType)
        {
            return PickedUpWisps[(int) wispType];
        }

        public static void SetWispPickUp(WispType wispType)
        {
            // Repeat pickups return here, so saving, the screen and the award check run once per
            // wisp.
            if (PickedUpWisps[(int) wispType])
            {
                return;
            }

            // Ends time backtracking before the flag is set and the save is written.
            TimeBacktracker.ForceEnd();

            PickedUpWisps[(int) wispType] = true;
            GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
            GameWorld.DoAndroidCloudSave = true;
            GameWorld.screens.Play(new Screens.SecretPortraitPickupScreen());

            TryWinAward();
        }

        public static bool TryWinAward()
        {
            // True only when every one of the seven is collected.
            if (GetNumberOfPickedUpWisps() == PickedUpWisps.Length)
            {
                AwardManager.WinAward(AwardType.Collector);
                return true;
            }

            return false;
        }

        public static int GetNumberOfPickedUpWisps()
        {
            int pickedUp = 0;
            for (int i = 0; i < PickedUpWisps.Length; i++)
            {
                if (PickedUpWisps[i])
                {
                    pickedUp++;
                }
            }

            return pickedUp;
        }
    }
}
