/*
 * Keeps the mouse cursor locked and hidden during play and frees it when GameHandler pauses the
 * game or the snake dies.
 */
using UnityEngine;

public class CursorControl : MonoBehaviour
{
    private void Start()
    {
        DisableCursor();
    }

    private void OnEnable()
    {
        GameHandler.OnPause += EnableCursor;
        GameHandler.OnDeadEvent += EnableCursor;
        GameHandler.OnResume += DisableCursor;
    }

    private void OnDisable()
    {
        // The events are static, so removing handlers here stops them from reaching a disabled
        // component.
        GameHandler.OnPause -= EnableCursor;
        GameHandler.OnDeadEvent -= EnableCursor;
        GameHandler.OnResume -= DisableCursor;
    }

    private void DisableCursor()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void EnableCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
}
