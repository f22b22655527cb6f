// TheBridge.Input.Enums.ActionType

namespace TheBridge.Input.Enums {
    // The bits that Controller.GetActions sets in its packet; ContainsAsBool tests packet & value.
    internal enum ActionType {
        SelectionUp = 1,
        SelectionDown = 2,
        SelectionLeft = 4,
        SelectionRight = 8,
        Select = 16,
        GoBack = 32,
        Backtrack = 64,
        Pause = 1024,
        DoorOrInvert = 32768,
        Move = 65536 | 131072,
        RightTrigger = 7 << 25,
        LeftTrigger = 7 << 28,

        // The name a file from another version gives Move
        MoveHorizontal = Move
    }
}
