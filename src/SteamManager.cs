using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    // Every Steam call is gated on this, so it is false until Steam has started.
    public static bool Initialized { get; private set; }

    private void Awake()
    {
        // The first instance persists across scene loads and any later copy destroys itself.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        Initialized = SteamAPI.Init();
    }

    private void Update()
    {
        // Callbacks and call results only arrive through this.
        if (Initialized)
            SteamAPI.RunCallbacks();
    }

    private void OnDestroy()
    {
        // A copy going away must not stop Steam for the kept one.
        if (instance != this)
            return;
        Initialized = false;
        SteamAPI.Shutdown();
    }
}
