using UnityEngine;

public class PauseWindow : MonoBehaviour
{
    private static PauseWindow Instance;

    private void Awake()
    {
        // Instance is known before the window hides, so it can start hidden.
        Instance = this;
        gameObject.SetActive(false);
    }

    public static void ShowStatic()
    {
        Instance.gameObject.SetActive(true);
    }

    public static void HideStatic()
    {
        Instance.gameObject.SetActive(false);
    }
}
