// TheBridge.Awards.AwardType

namespace TheBridge.Awards {
    // AwardManager keeps the award of each type at Awards[(int)type - 1], in the order it adds them;
    // GameComplete, the one name that no Award is made for, takes 0.
    internal enum AwardType {
        /// <summary>
        /// GameComplete must stay first, at 0, so every other value minus one remains a valid
        /// Awards index.
        /// </summary>
        GameComplete,
        Thinker,
        Academic,
        Scholar,
        Challenger,
        Heretic,
        Outcast,
        Hermit,
        Genius,
        Bridgewalker,
        Whisperer,
        Catcher,
        Runner,
        AftermathInverter,
        CorridorInverter,
        GardenInverter,
        Plummeter,
        Refrainer,
        Slider,
        Visionary,
        Collector
    }
}
