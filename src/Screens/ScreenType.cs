// TheBridge.Screens.ScreenType

namespace TheBridge.Screens {
    /// <summary>
    /// Enumerates the kinds of screen, from levels and loading to pause, hint and verify screens.
    /// No member sets an explicit value, so members are numbered 0 through 21 in the order listed.
    /// Inserting or reordering a member shifts the value of every member after it.
    /// </summary>
    internal enum ScreenType {
        AwardsScreen,
        ControllerInfoScreen,
        CreditsScreen,
        GraphicsAdjustmentScreen,
        Level,
        LevelOverScreen,
        LoadingScreen,
        LoadingScreenDrawer,
        PauseOptionsScreen,
        PauseScreen,
        RestartingScreen,
        SecretPortraitPickupScreen,
        ShowStorageDeviceScreen,
        StartScreen,
        TextOverlayScreen,
        TheLoftHintScreen,
        TheVortexHintScreen,
        VerifyClearDataScreen,
        VerifyExitScreen,
        VerifyResetScreen,
        VerifyReturnToHallwayScreen,
        W3L2ExplosionScreen
    }
}
