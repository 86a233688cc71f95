/*
 * Holds two Input System actions, pointer position and the right mouse button, and enables or
 * disables both together.
 */
using UnityEngine.InputSystem;

namespace _Project.Scripts
{
    /// <summary>
    /// The game's input actions, as the Input System's generated class holds them.
    /// </summary>
    public class PlayerInput
    {
        /// <summary>
        /// Each PlayerInput builds its own pair of actions, so Enable and Disable only affect that
        /// instance's pair.
        /// </summary>
        public GameActions GameAction { get; } = new GameActions();

        public void Enable()
        {
            GameAction.MouseMovement.Enable();
            GameAction.FlashLightSwitch.Enable();
        }

        public void Disable()
        {
            GameAction.MouseMovement.Disable();
            GameAction.FlashLightSwitch.Disable();
        }

        public class GameActions
        {
            public InputAction MouseMovement { get; } = new InputAction("MouseMovement", "<Mouse>/position");
            public InputAction FlashLightSwitch { get; } = new InputAction("FlashLightSwitch", "<Mouse>/rightButton");
        }
    }
}
