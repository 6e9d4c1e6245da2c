// Stand-in for the Input System package: the low-level input events (InputEventPtr, StateEvent, DeltaStateEvent).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.LowLevel
{
    public struct StateEvent
    {
    }

    public struct DeltaStateEvent
    {
    }

    // One queued event: its kind, its device and the new values of the controls it changes.
    internal sealed class InputEventData
    {
        public readonly Type type;
        public readonly InputDevice device;
        public readonly Dictionary<AxisControl, float> values = new Dictionary<AxisControl, float>();

        public InputEventData(Type type, InputDevice device)
        {
            this.type = type;
            this.device = device;
        }
    }

    public struct InputEventPtr
    {
        internal readonly InputEventData m_Data;

        internal InputEventPtr(InputEventData data)
        {
            m_Data = data;
        }

        public bool IsA<TOtherEvent>() where TOtherEvent : struct => m_Data?.type == typeof(TOtherEvent);
    }
}
