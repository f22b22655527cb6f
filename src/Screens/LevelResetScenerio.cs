// TheBridge.Screens.LevelResetScenerio

namespace TheBridge.Screens {
    /// <summary>
    /// Lists the causes of a level reset; PlayerDeath is an alias with DeathBallKill's value 0, so
    /// the two compare equal.
    /// </summary>
    internal enum LevelResetScenerio {
        DeathBallKill,
        DeathBallFallOff,
        PlayerFallOff,
        KeyFallOff,
        PlayerTouchPlayer,
        PlayerDeath = DeathBallKill
    }
}
