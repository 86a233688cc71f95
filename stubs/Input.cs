// Stand-in for Unity's Input System package (UnityEngine.InputSystem), written for this project:
// not Unity's code. The Player presses buttons and moves the pointer through Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        internal readonly string path;
        internal int pressedFrame = -1;
        internal ButtonControl(string path) => this.path = path;

        /// <summary>True during the one frame after the host's press.</summary>
        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;
    }

    public sealed class KeyControl : ButtonControl
    {
        internal KeyControl(string path) : base(path) { }
    }
}

namespace UnityEngine.InputSystem
{
    public sealed class Mouse
    {
        public static Mouse current { get; internal set; }
        public ButtonControl leftButton { get; } = new ButtonControl("<Mouse>/leftButton");
        public ButtonControl rightButton { get; } = new ButtonControl("<Mouse>/rightButton");
    }

    public sealed class Keyboard
    {
        public static Keyboard current { get; internal set; }
        public KeyControl escapeKey { get; } = new KeyControl("<Keyboard>/escape");
    }

    /// <summary>An action with one binding path; performed is raised at the start of the frame its control changes.</summary>
    public class InputAction
    {
        static readonly List<InputAction> Enabled = new List<InputAction>();
        readonly string binding;

        public InputAction(string name = null, string binding = null) => this.binding = binding;

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (!Enabled.Contains(this)) Enabled.Add(this);
        }

        public void Disable() => Enabled.Remove(this);

        internal static void Raise(string path, object value)
        {
            foreach (var action in Enabled.ToList())
                if (action.binding == path) action.performed?.Invoke(new CallbackContext(value));
        }

        public readonly struct CallbackContext
        {
            readonly object value;
            internal CallbackContext(object value) => this.value = value;
            public TValue ReadValue<TValue>() where TValue : struct => (TValue)value;
        }
    }
}
