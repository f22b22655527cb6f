/*
 * Holds one award's type, display texts, image index and whether it has been won; WinAward and
 * Clear only flip that flag.
 */
using TheBridge.GameElements;

namespace TheBridge.Awards
{
    class Award
    {
        public AwardType awardType;
        public Phrase displayDescription;
        public int displayImageIndex;
        public Phrase displayName;
        /// <summary>
        /// Starts false; AwardManager sets it through WinAward and checks it to refuse repeat wins.
        /// </summary>
        public bool hasWonAward;

        public Award(AwardType awardType, Phrase displayName, Phrase displayDescription, int displayImageIndex)
        {
            this.awardType = awardType;
            this.displayName = displayName;
            this.displayDescription = displayDescription;
            this.displayImageIndex = displayImageIndex;

            hasWonAward = false;
        }

        public void Clear()
        {
            hasWonAward = false;
        }

        public void WinAward()
        {
            hasWonAward = true;
        }
    }
}
