namespace VoxelPlay {

    /// <summary>
    /// Names of the most common butons
    /// </summary>
    public enum INPUT_BUTTON_NAMES {
        /// <summary>
        /// Values follow declaration order, so Button1 is 0 and MiddleButton is 15.
        /// </summary>
        Button1,   // Usually mapped to the left mouse button
        Button2,   // Usually mapped to the right mouse button
        Jump,      // Usually mapped to a space
        Up,        // Move forward key
        Down,      // Move backward key
        LeftControl, 
        LeftShift,
        LeftAlt,
        Build,     // Switch to build mode
        Fly,       // enable flying mode
        Crouch,
        Inventory, // view inventory
        Light,     // launch torch
        ThrowItem, // launch any item from the inventory
        Action,    // interact with furnaces, chests, etc.
        MiddleButton // second button mouse or equivalent
    };

    /// <summary>
    /// States in which a certain button might have
    /// </summary>
    public enum INPUT_BUTTON_STATE {
        /// <summary>
        /// Idle is 0, so an unassigned button state reads as Idle.
        /// </summary>
        Idle,
        Down,
        Up,
        Pressed
    };
}
