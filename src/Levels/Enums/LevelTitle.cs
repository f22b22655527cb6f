// TheBridge.Levels.Enums.LevelTitle

namespace TheBridge.Levels.Enums {
    // In order of play. LevelManager.GetNextLevel steps through World1Level1..World2HubDone by
    // these numbers (World1Level1 = 4, World2Level1 = 13), StartScreen treats 0 as "nothing played",
    // and LevelTimesManager/TextOverlayManager index arrays of 40 by them, so every level
    // that is a Level stays below 40.
    internal enum LevelTitle {
        Null,
        StartScreen,
        HubWorldConfigurationIntro,
        World1Hub,
        World1Level1,
        World1Level2,
        World1Level3,
        World1Level4,
        World1Level5,
        World1Level6,
        World1HubDone,
        HubWorldConfigurationAfterWorld1,
        World2Hub,
        World2Level1,
        World2Level2,
        World2Level3,
        World2Level4,
        World2Level5,
        World2Level6,
        World2HubDone,
        HubWorldConfigurationAfterWorld2,
        World3Hub,
        World3Level1,
        World3Level2,
        World3Level3,
        World3Level4,
        World3Level5,
        World3Level6,
        World3HubDone,
        HubWorldConfigurationAfterWorld3,
        World4Hub,
        World4Level1,
        World4Level2,
        World4Level3,
        World4Level4,
        World4Level5,
        World4Level6,
        World4HubDone,
        HubWorldConfigurationAfterWorld4,
        TrialOverHallway,
        BeforeStartScreen,

        // Other names that files from other versions give the same levels
        None = Null,
        World1HubForTrial = HubWorldConfigurationIntro,
        World1ChapterOverHallway = World1HubDone,
        World2Hallway = World2Hub,
        World2HallwayAfterW2L6 = World2HubDone,
        World3LevelOverHallway = World3HubDone,
        World4Hallway = World4Hub,
        World4ChapterOverHallway = World4HubDone
    }
}
