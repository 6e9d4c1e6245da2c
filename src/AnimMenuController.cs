/*
 * Tracks whether the game is still on its first visit to the main menu. A single instance persists
 * across scene loads and listens to them. Once a scene not named "MainMenu" loads, it sets
 * IsFirstLoad to false, and it never sets it back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnimMenuController : MonoBehaviour
{
    public static AnimMenuController Instance;
    bool isFirstLoad = true;
    public bool IsFirstLoad
    {
        get
        {
            return isFirstLoad;
        }
    }

    void Awake()
    {
		// The first instance becomes the shared Instance and survives scene changes, and any later
		// copy destroys its own GameObject.
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
            Destroy(gameObject);
		}
	}

    void OnEnable()
    {
        SceneManager.sceneLoaded += SceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (IsFirstLoad)
        {
            // se a cena carregando nao for o menu, o carregamento pelo jogo iniciou
            if (scene.name != "MainMenu")
            {
                isFirstLoad = false;
            }
        }
    }
}
