// TheBridge.LevelObjects.Mechanics.Enums.PlayerState

namespace TheBridge.LevelObjects.Mechanics.Enums {
    /// <summary>
    /// Members are numbered from 0 in the order written (Idle 0, BeingUndrawn 18), so inserting or
    /// reordering one renumbers all later states.
    /// </summary>
    internal enum PlayerState {
        Idle,
        Walking,
        Trudging,
        Sliding,
        Falling,
        BracingForImpact,
        Waiting,
        Sleeping,
        WakingUp,
        Intro,
        EnteringDoorway,
        Portaling,
        Hidden,
        Dying,
        Eaten,
        WaitingToBeDrawn,
        BeingDrawn,
        Drawing,
        BeingUndrawn
    }
}
