/*
 * Builds two input action maps in code, Player and UI, and exposes their actions through small
 * wrapper structs. The constructor binds keyboard and gamepad controls; Enable and Disable switch
 * both maps together, and Dispose only disables them. Player and UI return a fresh struct on each
 * access, and each reads its actions by name from the owning instance's maps.
 */
using System;
using UnityEngine.InputSystem;

// The game's input actions class, in the shape the Input System generates from the game's input
// asset; written by hand here, its maps built in code.
public class InputMaster : IDisposable
{
    /// <summary>
    /// Player holds movement, dash, fire and the leaderboard switches; UI holds only Pause.
    /// </summary>
    private readonly InputActionMap m_Player = new InputActionMap("Player");
    private readonly InputActionMap m_UI = new InputActionMap("UI");

    public InputMaster()
    {
        var movement = m_Player.AddAction("Movement", InputActionType.Value);
        // Arrows, WASD, the left stick and the dpad all feed the one Movement vector; up and right
        // held together give positive x and y.
        movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow")
            .With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
        movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
        movement.AddBinding("<Gamepad>/leftStick");
        movement.AddBinding("<Gamepad>/dpad");

        // Each button has a keyboard binding and, where shown, a second gamepad one.
        m_Player.AddAction("Dash", InputActionType.Button, "<Keyboard>/leftShift").AddBinding("<Gamepad>/buttonEast");
        m_Player.AddAction("Fire", InputActionType.Button, "<Keyboard>/space").AddBinding("<Gamepad>/buttonSouth");
        // The leaderboard keys are keyboard-only: F1 and F2 step the type, F3 and F4 the range.
        m_Player.AddAction("NextRkType", InputActionType.Button, "<Keyboard>/f2");
        m_Player.AddAction("BeforeRkType", InputActionType.Button, "<Keyboard>/f1");
        m_Player.AddAction("NextRkRange", InputActionType.Button, "<Keyboard>/f4");
        m_Player.AddAction("BeforeRkRange", InputActionType.Button, "<Keyboard>/f3");

        m_UI.AddAction("Pause", InputActionType.Button, "<Keyboard>/escape").AddBinding("<Gamepad>/start");
    }

    /// <summary>
    /// Each access makes a new struct holding only this instance, so actions are always read from
    /// the live maps.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);
    public UIActions UI => new UIActions(this);

    public void Enable()
    {
        m_Player.Enable();
        m_UI.Enable();
    }

    public void Disable()
    {
        m_Player.Disable();
        m_UI.Disable();
    }

    public void Dispose()
    {
        // Disabling the maps is all Dispose does.
        Disable();
    }

    public struct PlayerActions
    {
        private readonly InputMaster m_Wrapper;

        public PlayerActions(InputMaster wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Movement => m_Wrapper.m_Player["Movement"];
        public InputAction Dash => m_Wrapper.m_Player["Dash"];
        public InputAction Fire => m_Wrapper.m_Player["Fire"];
        public InputAction NextRkType => m_Wrapper.m_Player["NextRkType"];
        public InputAction BeforeRkType => m_Wrapper.m_Player["BeforeRkType"];
        public InputAction NextRkRange => m_Wrapper.m_Player["NextRkRange"];
        public InputAction BeforeRkRange => m_Wrapper.m_Player["BeforeRkRange"];
    }

    public struct UIActions
    {
        private readonly InputMaster m_Wrapper;

        public UIActions(InputMaster wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Pause => m_Wrapper.m_UI["Pause"];
    }
}
