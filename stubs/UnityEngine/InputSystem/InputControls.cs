// Stand-in for the Input System package: InputControl and the controls (axis, button, key, vector, stick, d-pad).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly List<InputControl> m_Children = new List<InputControl>();

        public string name { get; internal set; }
        public InputControl parent { get; private set; }
        public InputDevice device => this as InputDevice ?? parent?.device;
        public string path => (parent == null ? "" : parent.path) + "/" + name;
        public bool synthetic { get; internal set; }
        public bool noisy { get; internal set; }
        public ReadOnlyArray<InputControl> children => m_Children.ToArray();

        public InputControl this[string path] => TryGetChildControl(path) ?? throw new KeyNotFoundException($"No control '{path}' on '{this.path}'");

        // Paths below this control, such as "dpad/up"; names match without case, as in the real system.
        public InputControl TryGetChildControl(string path)
        {
            var cut = path.IndexOf('/');
            var head = cut < 0 ? path : path.Substring(0, cut);
            var child = m_Children.Find(c => string.Equals(c.name, head, StringComparison.OrdinalIgnoreCase));
            return child == null || cut < 0 ? child : child.TryGetChildControl(path.Substring(cut + 1));
        }

        internal T Add<T>(T child, string childName) where T : InputControl
        {
            child.name = childName;
            child.parent = this;
            m_Children.Add(child);
            return child;
        }

        // The current value, boxed, for the actions bound to this control.
        internal virtual object Boxed() => null;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public TValue ReadValue() => Read(null);

        // A state event holds the whole state of its device, so any control of that device reads from it.
        public bool ReadValueFromEvent(InputEventPtr inputEvent, out TValue value)
        {
            var mine = inputEvent.m_Data != null && inputEvent.m_Data.device == device;
            value = mine ? Read(inputEvent.m_Data) : default;
            return mine;
        }

        // The value in the event, or the current one when there is no event.
        internal abstract TValue Read(InputEventData e);

        internal override object Boxed() => Read(null);
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float m_State;
        // Set for axes computed from other controls (the d-pad's x and y).
        internal Func<InputEventData, float> m_Derive;

        internal override float Read(InputEventData e)
        {
            if (m_Derive != null)
                return m_Derive(e);
            return e != null && e.values.TryGetValue(this, out var v) ? v : m_State;
        }
    }

    public class ButtonControl : AxisControl
    {
        public bool isPressed => ReadValue() >= InputSystem.settings.defaultButtonPressPoint;
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public Vector2Control()
        {
            x = Add(new AxisControl(), "x");
            y = Add(new AxisControl(), "y");
        }

        public AxisControl x { get; }
        public AxisControl y { get; }

        internal override Vector2 Read(InputEventData e) => new Vector2(x.Read(e), y.Read(e));
    }

    public class StickControl : Vector2Control
    {
    }

    public class DpadControl : Vector2Control
    {
        public DpadControl()
        {
            up = Add(new ButtonControl(), "up");
            down = Add(new ButtonControl(), "down");
            left = Add(new ButtonControl(), "left");
            right = Add(new ButtonControl(), "right");
            // As on the real d-pad, x and y are made from the four buttons.
            x.synthetic = y.synthetic = true;
            x.m_Derive = e => right.Read(e) - left.Read(e);
            y.m_Derive = e => up.Read(e) - down.Read(e);
        }

        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }
    }
}
