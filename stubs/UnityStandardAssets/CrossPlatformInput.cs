// Stand-in for Unity Standard Assets' UnityStandardAssets.CrossPlatformInput: the touch-input
// manager with registered virtual axes and buttons and a virtual mouse position. As in Standard
// Assets, GetButtonDown and GetButtonUp are true during the one frame after the frame in which the
// press or release happened, so a press delivered between frames, or during a frame, is seen once
// by every Update of the next frame. Unknown names are registered on first use.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();
        static Vector3 virtualMousePosition;

        public static Vector3 mousePosition => virtualMousePosition;

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name))
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else
                axes.Add(axis.name, axis);
        }

        public static void RegisterVirtualButton(VirtualButton button)
        {
            if (buttons.ContainsKey(button.name))
                Debug.LogError("There is already a virtual button named " + button.name + " registered.");
            else
                buttons.Add(button.name, button);
        }

        public static void UnRegisterVirtualAxis(string name) => axes.Remove(name);
        public static void UnRegisterVirtualButton(string name) => buttons.Remove(name);

        static VirtualAxis Axis(string name)
        {
            if (!axes.TryGetValue(name, out var axis)) RegisterVirtualAxis(axis = new VirtualAxis(name));
            return axis;
        }

        static VirtualButton Button(string name)
        {
            if (!buttons.TryGetValue(name, out var button)) RegisterVirtualButton(button = new VirtualButton(name));
            return button;
        }

        /// <summary>
        /// Values always come from the virtual axes and buttons here. The Standard Assets manager,
        /// in its hardware input mode, reads Unity's Input instead.
        /// </summary>
        public static float GetAxis(string name) => Axis(name).GetValue;
        public static bool GetButton(string name) => Button(name).GetButton;
        public static bool GetButtonDown(string name) => Button(name).GetButtonDown;
        public static bool GetButtonUp(string name) => Button(name).GetButtonUp;
        public static void SetButtonDown(string name) => Button(name).Pressed();
        public static void SetButtonUp(string name) => Button(name).Released();

        public static void SetVirtualMousePositionX(float f) => virtualMousePosition.x = f;
        public static void SetVirtualMousePositionY(float f) => virtualMousePosition.y = f;
        public static void SetVirtualMousePositionZ(float f) => virtualMousePosition.z = f;

        public class VirtualAxis
        {
            float value;

            public VirtualAxis(string name) : this(name, true) { }

            /// <summary>
            /// matchWithInputManager is dropped here, whereas Standard Assets keeps it as a
            /// property; the same holds for VirtualButton.
            /// </summary>
            public VirtualAxis(string name, bool matchWithInputManager)
            {
                this.name = name;
            }

            public string name { get; }
            public float GetValue => value;

            public void Update(float value) => this.value = value;
        }

        public class VirtualButton
        {
            int pressedFrame = -5, releasedFrame = -5;
            bool pressed;

            public VirtualButton(string name) : this(name, true) { }

            public VirtualButton(string name, bool matchWithInputManager)
            {
                this.name = name;
            }

            public string name { get; }
            public bool GetButton => pressed;
            public bool GetButtonDown => pressedFrame == Time.frameCount - 1;
            public bool GetButtonUp => releasedFrame == Time.frameCount - 1;

            public void Pressed()
            {
                if (pressed) return;
                pressed = true;
                pressedFrame = Time.frameCount;
            }

            public void Released()
            {
                pressed = false;
                releasedFrame = Time.frameCount;
            }
        }
    }
}
