/*
 * Instantiates the apple prefab on SpawnApple at whole-number coordinates within GameHandler's
 * Grid, and exposes the latest instance through AppleInGame.
 */
using UnityEngine;

public class AppleController : MonoBehaviour
{

    [Header("Apple")]
    [SerializeField] private Transform applePrefab;

    [HideInInspector]
    private Transform appleInGame;

    public Transform AppleInGame
    {
        get
        {
            return appleInGame;
        }
    }


    void Start()
    {
    }

    void Update()
    {

    }

    public void SpawnApple()
    {
        // Each call replaces the stored reference with the new instance, and the earlier one is
        // not tracked any more.
        appleInGame = Instantiate(applePrefab, new Vector3(Mathf.RoundToInt(UnityEngine.Random.Range(0, GameHandler.Instance.Grid.x)), Mathf.RoundToInt(UnityEngine.Random.Range(0, GameHandler.Instance.Grid.y)), 0f), Quaternion.identity);
    }
}
