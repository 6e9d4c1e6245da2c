// Stand-in for the Input System package: ReadOnlyArray, the 2D vector composite and its normalising processor, and the interaction and layout types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count => m_Array?.Length ?? 0;
        public TValue this[int index] => m_Array[index];

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? Array.Empty<TValue>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);
    }
}

namespace UnityEngine.InputSystem.Processors
{
    public class NormalizeVector2Processor
    {
        public Vector2 Process(Vector2 value, InputControl control) => value.normalized;
    }
}

namespace UnityEngine.InputSystem.Composites
{
    // The "2DVector" (or "Dpad") composite: each axis is its positive part minus its negative part,
    // normalised as in the default digital-normalised mode, so one key gives (1,0) and two give (0.71,0.71).
    public class Vector2Composite
    {
        internal static Vector2 Compose(float up, float down, float left, float right) =>
            new Processors.NormalizeVector2Processor().Process(new Vector2(right - left, up - down), null);
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    // Named by a using in src/; bindings here have no interactions, so a press performs a Button action.
    public class PressInteraction
    {
    }
}

namespace UnityEngine.InputSystem.Layouts
{
    // Named by a using in src/; layouts are the device classes themselves here.
    public class InputControlLayout
    {
    }
}
