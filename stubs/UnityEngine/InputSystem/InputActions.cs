// Stand-in for the Input System package: InputAction, InputActionMap and the setup calls that bind them to controls.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Composites;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public sealed class InputAction
    {
        // A control path such as "<Gamepad>/leftStick", or a composite with its parts.
        internal sealed class Binding
        {
            public string path;
            public List<(string part, string path)> parts;
        }

        internal readonly List<Binding> m_Bindings = new List<Binding>();
        object m_Value;
        float m_Magnitude;

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            // Interactions, processors and the expected control type are ignored here, unlike the
            // Input System, which applies them.
            if (binding != null)
                this.AddBinding(binding);
            InputSystem.s_Actions.Add(this);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputControl activeControl { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        // Starts from the controls' present state, so a key already held does not perform.
        public void Enable()
        {
            if (enabled)
                return;
            enabled = true;
            Evaluate(out m_Value, out m_Magnitude, out var control);
            activeControl = control;
        }

        public void Disable()
        {
            // Clears the state without raising canceled, while the Input System cancels an action
            // in progress when it is disabled.
            enabled = false;
            m_Value = null;
            m_Magnitude = 0f;
            activeControl = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled)
                return default;
            Evaluate(out var value, out _, out _);
            return value == null ? default : (TValue)value;
        }

        // After an event: a Button performs when it crosses the press point; a Value performs on each
        // change while actuated and cancels when back at rest; a PassThrough performs on every change.
        internal void Check()
        {
            var was = m_Magnitude;
            var old = m_Value;
            Evaluate(out m_Value, out m_Magnitude, out var control);
            activeControl = control;
            if (type == InputActionType.Button)
            {
                var press = InputSystem.settings.defaultButtonPressPoint;
                if (was < press && m_Magnitude >= press)
                {
                    Raise(started);
                    Raise(performed);
                }
                else if (was >= press && m_Magnitude < press)
                    Raise(canceled);
            }
            else if (!Equals(old, m_Value))
            {
                if (was == 0f && type == InputActionType.Value)
                    Raise(started);
                Raise(m_Magnitude > 0f || type == InputActionType.PassThrough ? performed : canceled);
            }
        }

        void Raise(Action<CallbackContext> callback) => callback?.Invoke(new CallbackContext(this, activeControl, m_Value));

        // The most actuated bound control (or composite) wins, as the real conflict resolution does.
        void Evaluate(out object value, out float magnitude, out InputControl control)
        {
            value = null;
            magnitude = 0f;
            control = null;
            foreach (var binding in m_Bindings)
            {
                if (binding.parts == null)
                {
                    foreach (var c in Resolve(binding.path))
                        Pick(c.Boxed(), c, ref value, ref magnitude, ref control);
                    continue;
                }
                var parts = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
                InputControl top = null;
                var topValue = 0f;
                foreach (var (part, path) in binding.parts)
                {
                    foreach (var c in Resolve(path))
                    {
                        var v = c.Boxed() is float f ? f : 0f;
                        parts[part] = Math.Max(parts.GetValueOrDefault(part), v);
                        if (v > topValue)
                        {
                            topValue = v;
                            top = c;
                        }
                    }
                }
                var vector = Vector2Composite.Compose(parts.GetValueOrDefault("up"), parts.GetValueOrDefault("down"), parts.GetValueOrDefault("left"), parts.GetValueOrDefault("right"));
                Pick(vector, top, ref value, ref magnitude, ref control);
            }
        }

        static void Pick(object v, InputControl c, ref object value, ref float magnitude, ref InputControl control)
        {
            var m = v is Vector2 p ? p.magnitude : v is float f ? Math.Abs(f) : 0f;
            if (m > magnitude)
            {
                value = v;
                magnitude = m;
                control = c;
            }
        }

        // "<Layout>/control/path": that control on every added device of the layout.
        static IEnumerable<InputControl> Resolve(string path)
        {
            var end = path.IndexOf('>');
            var layout = path.Substring(1, end - 1);
            foreach (var device in InputSystem.s_Devices.ToArray())
                if (device.IsLayout(layout) && device.TryGetChildControl(path.Substring(end + 2)) is InputControl c)
                    yield return c;
        }

        public struct CallbackContext
        {
            readonly object m_Value;

            internal CallbackContext(InputAction action, InputControl control, object value)
            {
                this.action = action;
                this.control = control;
                m_Value = value;
            }

            public InputAction action { get; }
            public InputControl control { get; }

            public TValue ReadValue<TValue>() where TValue : struct => m_Value == null ? default : (TValue)m_Value;
        }
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public ReadOnlyArray<InputAction> actions => m_Actions.ToArray();
        public bool enabled => m_Actions.Exists(a => a.enabled);

        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId) ?? throw new KeyNotFoundException($"No action '{actionNameOrId}' in map '{name}'");

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Matches names only; the Input System also finds an action here by its ID or by
            // "map/action".
            var action = m_Actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            return action;
        }

        public void Enable() => m_Actions.ForEach(a => a.Enable());

        public void Disable() => m_Actions.ForEach(a => a.Disable());
    }

    public static class InputActionSetupExtensions
    {
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string groups = null, string expectedControlType = null)
        {
            var action = new InputAction(name, type, binding) { actionMap = map };
            map.m_Actions.Add(action);
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            // Interactions, processors and groups are dropped, and the returned syntax does
            // nothing, unlike the Input System, which stores them on the binding.
            action.m_Bindings.Add(new InputAction.Binding { path = path });
            return new BindingSyntax();
        }

        // Only the "2DVector" composite (also called "Dpad") is here; a parameter list such as "(mode=2)" is ignored.
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            var kind = composite.Split('(')[0];
            if (!kind.Equals("2DVector", StringComparison.OrdinalIgnoreCase) && !kind.Equals("Dpad", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException($"Unknown composite '{composite}'", nameof(composite));
            var binding = new InputAction.Binding { parts = new List<(string, string)>() };
            action.m_Bindings.Add(binding);
            return new CompositeSyntax(binding);
        }

        public struct BindingSyntax
        {
        }

        public struct CompositeSyntax
        {
            readonly InputAction.Binding m_Binding;

            internal CompositeSyntax(InputAction.Binding binding)
            {
                m_Binding = binding;
            }

            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                // Groups and processors for a part are ignored here, unlike the Input System.
                m_Binding.parts.Add((name, binding));
                return this;
            }
        }
    }
}
