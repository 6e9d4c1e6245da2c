/*
 * Freezes the game when the panel starts and waits for any real button press on any input device.
 * The raw input-event handler only sets a flag. Update then restores time, sets the head to Alive
 * and hides the panel.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Controls;

public class WaitPlayPanel : MonoBehaviour {

    private bool m_ButtonPressed = false;
    private System.Action<InputEventPtr, InputDevice> m_OnEvent;

    private void Awake() {
        // Both RectTransform offsets are zeroed.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        // Kept so OnDestroy can remove it; it stays attached while the panel is only disabled.
        InputSystem.onEvent += m_OnEvent = (eventPtr, device) => {

            // Only state and delta-state events carry control values that ReadValueFromEvent can
            // read.
            if(!eventPtr.IsA<StateEvent>() && !eventPtr.IsA<DeltaStateEvent>())
                return;

            var controls = device.allControls;
            var buttonPressPoint = InputSystem.settings.defaultButtonPressPoint;

            for(var i = 0; i < controls.Count; ++i) {
                var button = controls[i] as ButtonControl;

                // Synthetic and noisy controls are skipped, so derived or jittering controls never
                // count as a press.
                if(button == null || button.synthetic || button.noisy)
                    continue;

                // A control counts as pressed once its value reaches the project's default press
                // point; the first match ends the scan.
                if(button.ReadValueFromEvent(eventPtr, out var value) && value >= buttonPressPoint) {
                    m_ButtonPressed = true;
                    return;
                }
            }
        };
    }

    private void Start() {
        Time.timeScale = 0f;   
    }

    private void Update() {
        // The flag is consumed here, on the main loop. Update still runs while Time.timeScale is
        // 0.
        if(m_ButtonPressed) {
            m_ButtonPressed = false;
            Time.timeScale = 1f;
            HeadController.Instance.state = StateSnake.Alive;
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy() {
        InputSystem.onEvent -= m_OnEvent;
    }
}
