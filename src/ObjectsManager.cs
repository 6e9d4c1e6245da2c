using UnityEngine;

// Keeps the map stocked: rocks on free cells, AppleController's ore, and the mole count.
public class ObjectsManager : MonoBehaviour
{
    public static ObjectsManager Instance;

    [Header("Moles")]
    public int qttMoleInScene;
    public int qttMaxMoleInScene = 3;

    [Header("Rocks")]
    [SerializeField] private NewObjectPoolerScript poolerRock;
    [SerializeField] private NewObjectPoolerScript poolerExplosiveRock;
    [SerializeField] private NewObjectPoolerScript poolerExplosive;
    [SerializeField] private int qttRocks = 12;

    [Header("Ore")]
    [SerializeField] private NewObjectPoolerScript poolerOre;

    [Header("Free Cell")]
    [SerializeField] private LayerMask maskFreeCell = 1;
    [SerializeField] private float radiusFreeCell = 0.4f;
    // Bounded so a full map gives up instead of looping.
    private const int maxTries = 100;

    private AppleController appleController;
    private int rocksPlaced;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        appleController = FindObjectOfType<AppleController>();
        for (int i = 0; i < qttRocks; i++)
        {
            PlaceRock();
        }
    }

    private void Update()
    {
        // One of AppleController's ores always lies on the map: a new one once it is taken.
        if (appleController != null && (appleController.AppleInGame == null || !appleController.AppleInGame.gameObject.activeInHierarchy))
        {
            appleController.SpawnApple();
        }
    }

    public void DestroyedRock()
    {
        PlaceRock();
    }

    private void PlaceRock()
    {
        Vector2 grid = GameHandler.Instance.Grid;
        for (int i = 0; i < maxTries; i++)
        {
            // The grid's bounds are both inside, as HeadController.PositionCheck reads them.
            Vector3 cell = new Vector3(Random.Range(0, (int)grid.x + 1), Random.Range(0, (int)grid.y + 1), 0f);
            if (Physics2D.OverlapCircle(cell, radiusFreeCell, maskFreeCell) != null) continue;

            // Of every four placed, two are normal rocks, one an explosive rock, one an explosive.
            NewObjectPoolerScript pooler = rocksPlaced % 4 == 2 ? poolerExplosiveRock : rocksPlaced % 4 == 3 ? poolerExplosive : poolerRock;
            rocksPlaced++;
            GameObject obj = pooler.GetPooledObject();
            obj.transform.position = cell;
            // A pooled rock can't hold a scene object of its own, so it is handed the ore pool.
            Rock rock = obj.GetComponent<Rock>();
            if (rock != null)
            {
                rock.poolerOrePrefab = poolerOre;
            }
            obj.SetActive(true);
            return;
        }
    }
}
