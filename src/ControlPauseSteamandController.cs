/*
 * Pauses the game whenever the input system reports any device change. When a SteamAchievements
 * instance exists, it also pauses when the Steamworks overlay opens. Both paths call
 * GameHandler.PauseGame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.InputSystem.Composites;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.Processors;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;

public class ControlPauseSteamandController : MonoBehaviour
{
    protected Steamworks.Callback<Steamworks.GameOverlayActivated_t> m_GameOverlayActivated;
    int joysticks;

    void OnEnable()
    {
        if (SteamAchievements.instance)
        {
            // The overlay callback is registered only if SteamAchievements.instance exists when
            // this component is enabled.
            m_GameOverlayActivated = Steamworks.Callback<Steamworks.GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
        InputSystem.onDeviceChange += onInputDeviceChange;
    }

    void OnDisable()
    {
        InputSystem.onDeviceChange -= onInputDeviceChange;
    }

    public void onInputDeviceChange(InputDevice device, InputDeviceChange change)
    {
        // Every kind of change pauses, including a device being added or reconnected, because
        // device and change are not inspected.
        GameHandler.PauseGame();
    }

    void OnGameOverlayActivated(Steamworks.GameOverlayActivated_t pCallback)
    {
        // Only a nonzero m_bActive pauses. A zero value leaves the game as it is, so closing the
        // overlay does not unpause.
        if (pCallback.m_bActive != 0)
        {
            GameHandler.PauseGame();
        }
    }

}
