// Stand-in for the Input System package: InputSystem, InputSettings, InputDeviceChange, and the host's InputHost.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected,
        Reconnected,
        Enabled,
        Disabled
    }

    public class InputSettings
    {
        public float defaultButtonPressPoint { get; set; } = 0.5f;
    }

    public static class InputSystem
    {
        internal static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        // Every action created, so that the host can process and reset them.
        internal static readonly List<InputAction> s_Actions = new List<InputAction>();

        // As in a player with a keyboard attached.
        static InputSystem()
        {
            AddDevice<Keyboard>();
        }

        public static event Action<InputEventPtr, InputDevice> onEvent;
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static InputSettings settings { get; set; } = new InputSettings();

        public static ReadOnlyArray<InputDevice> devices => s_Devices.ToArray();

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice
        {
            var device = Activator.CreateInstance<TDevice>();
            if (name != null)
                device.name = name;
            s_Devices.Add(device);
            device.added = true;
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!s_Devices.Remove(device))
                return;
            device.added = false;
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        // The device of that kind added last stands for "current".
        internal static T Last<T>() where T : InputDevice => s_Devices.OfType<T>().LastOrDefault();

        internal static void Process(InputEventData e)
        {
            // Listeners see the event before the device state changes, as in the real update.
            onEvent?.Invoke(new InputEventPtr(e), e.device);
            foreach (var change in e.values)
                change.Key.m_State = change.Value;
            foreach (var action in s_Actions.ToArray())
                if (action.enabled)
                    action.Check();
        }

        internal static void Clear()
        {
            onEvent = null;
            onDeviceChange = null;
            settings = new InputSettings();
            foreach (var action in s_Actions)
                action.Disable();
            s_Actions.Clear();
            foreach (var device in s_Devices)
                device.added = false;
            s_Devices.Clear();
            AddDevice<Keyboard>();
        }
    }

    // Host: feeds the stand-in from the host's frame loop and key commands.
    public static class InputHost
    {
        static readonly Queue<InputEventData> s_Queue = new Queue<InputEventData>();

        // Host: called at the start of each frame; handles the queued events in order.
        public static void Update()
        {
            while (s_Queue.Count > 0)
            {
                var e = s_Queue.Dequeue();
                if (e.device.added)
                    InputSystem.Process(e);
            }
        }

        // Host: queue a keyboard state event pressing the key with that control name (false if no such key).
        public static bool Press(string control) => Queue(control, 1f);

        // Host: queue a keyboard state event releasing that key (false if no such key).
        public static bool Release(string control) => Queue(control, 0f);

        // Host: plug in a gamepad (onDeviceChange Added at once).
        public static Gamepad Plug() => InputSystem.AddDevice<Gamepad>();

        // Host: unplug the last gamepad (onDeviceChange Removed at once); false if none.
        public static bool Unplug()
        {
            var gamepad = Gamepad.current;
            if (gamepad == null)
                return false;
            InputSystem.RemoveDevice(gamepad);
            return true;
        }

        // Host: fresh state for tests: one keyboard, no queued events, no handlers, no actions.
        public static void Reset()
        {
            s_Queue.Clear();
            InputSystem.Clear();
        }

        static bool Queue(string control, float value)
        {
            var keyboard = Keyboard.current;
            if (!(keyboard?.TryGetChildControl(control) is Controls.KeyControl key))
                return false;
            var e = new InputEventData(typeof(StateEvent), keyboard);
            e.values[key] = value;
            s_Queue.Enqueue(e);
            return true;
        }
    }
}
