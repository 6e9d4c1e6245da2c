/*
 * Drives one pooled car of the snake's body. HeadController hands it grid positions through
 * SetTarget, and Update glides it toward the latest one while it turns to face its stored
 * direction. OnEnable resets a reused car and subscribes to Shield events, so its shield model and
 * blinking animation follow the head's shield. Spawn is called after activation to match the
 * current shield look and add score. Explode takes the car out with sound, particles and
 * animation, and Disable deactivates it two seconds later.
 */
using UnityEngine;

public class Body : MonoBehaviour
{
    [SerializeField] private float speedRotation = 30;
    private Vector3 nextBodyPos;
    /// <summary>
    /// Counts the head's SetTarget calls this car still ignores, and Update keeps the car still
    /// while it is above zero. Cars grown together get 1, 2, 3… so, spawned on the same tail spot,
    /// they leave it one head step apart.
    /// </summary>
    [SerializeField] public int waitUps;

    public Direction direction;
    [HideInInspector]
    public Animator anim;

    [Header("Animator")]
    [SerializeField] private string animStringDestroy = "Destroy";

    [Header("Particulas")]
    [SerializeField] private GameObject trailCar;
    [SerializeField] private GameObject particle_explosion;
    [SerializeField] private GameObject particle_despawnExplosion;

    [Header("Audio")]
    [SerializeField] private AudioClip[] clipExplosion;
    [SerializeField] private AudioClip[] clipDespawn;

    [Header("Points")]
    [SerializeField] private int pointsToAdd = 100;
    [SerializeField] private int pointsToRemove = 100;

    [Header("Components")]
    public GameObject shieldModel;
    private Collider2D collider2d;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        collider2d = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {

    }

    private void OnEnable()
    {
        Shield.OnShieldChange += Shield_OnShieldChange;
        Shield.OnShieldFinishing += Shield_OnShieldFinishing;

        // A reused car starts targeting its own spot, so it does not slide back toward where its
        // last life ended.
        nextBodyPos = transform.position;
        direction = Direction.None;
        anim.SetBool(animStringDestroy, false);
        collider2d.enabled = true;

        if(!GameHandler.Instance.prioritizePerformance)
        {
            trailCar.SetActive(true);
        }
        anim.SetBool("PriorizePerformance", GameHandler.Instance.prioritizePerformance);
        spriteRenderer.enabled = true;
    }

    System.Collections.IEnumerator WaitToAnimBlinkingTime()
    {
        // Reads InUseShieldCoroutine after 0.17 s, so BlinkingTime reflects the shield at that
        // moment rather than at Spawn.
        yield return new WaitForSeconds(0.17f);
        anim.SetBool("BlinkingTime", HeadController.Instance.shield.InUseShieldCoroutine);
    }

    private void OnDisable()
    {
        Shield.OnShieldChange -= Shield_OnShieldChange;
        Shield.OnShieldFinishing -= Shield_OnShieldFinishing;

        nextBodyPos = default;
        trailCar.SetActive(false);
    }

    private void Shield_OnShieldChange(bool value)
    {
        // An exploding car has its collider off, so it never shows the shield model again.
        if (collider2d.enabled == true)
        {
            shieldModel.SetActive(value);
        }
    }
    private void Shield_OnShieldFinishing(bool value)
    {
        anim.SetBool("BlinkingTime", value);
    }

    public void Spawn()
    {
        // While the shield coroutine runs, the model is left as it is.
        if (!HeadController.Instance.shield.InUseShieldCoroutine)
        {
            shieldModel.SetActive(HeadController.Instance.shield.ShieldActive);
        }
        // A car that joins while the shield is in use blinks with the others.
        StartCoroutine(WaitToAnimBlinkingTime());
        Score.AddScoreCar();
        Score.AddScore(pointsToAdd);
    }

    public void SnakeBodyPartSet(int bodyIndex)
    {
        // Uses the car's count in the list: the first car gets -1 and the third gets -3, so each
        // car draws beneath the one ahead of it.
        spriteRenderer.sortingOrder = -bodyIndex;
    }

    public void SetTarget(Vector3 pos)
    {
        // Each call consumes one wait instead of moving the target.
        if (waitUps > 0)
        {
            waitUps--;
            return;
        }
        nextBodyPos = pos;
    }

    public void WaitHeadUpdates(int value)
    {
        waitUps = value;
    }

    private void Update()
    {
        if (waitUps > 0)
        {
            return;
        }
        switch (HeadController.Instance.state)
        {
            case StateSnake.Alive:
                HandleMovement();
                break;
        }
    }

    private void HandleMovement()
    {
        // Shares the head's speed, dash included, so cars keep pace with it.
        transform.position = Vector3.MoveTowards(transform.position, nextBodyPos, HeadController.Instance.speed * Time.deltaTime);

        // Direction is None from OnEnable until the head assigns one, so a new car keeps its spawn
        // rotation until then.
        if (direction == Direction.None) return;
        Vector3 dirVector = HeadController.DirectionVector(direction);
        // Same angle formula as the head, so a car with the same direction settles on the same
        // rotation, reached gradually by Lerp.
        Quaternion rot = Quaternion.Euler(new Vector3(0, 0, HeadController.GetAngleFromVector(dirVector) + HeadController.angleRotationAdjustment));
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, speedRotation * Time.deltaTime);
    }

    public void Explode()
    {
        // Score is taken away only while alive; during game over cars explode without changing it.
        if (HeadController.Instance.state != StateSnake.Dead)
        {
            Score.RemoveScoreCar();
            Score.RemoveScore(pointsToRemove);

            anim.SetBool(animStringDestroy, true);
        }

        // The collider goes off at once, so the car cannot be hit again during the two seconds
        // before Disable.
        Invoke("Disable", 2);
        collider2d.enabled = false;

        trailCar.SetActive(false);

        // The explosion particle and hidden sprite happen only on death; otherwise only the
        // despawn sound plays and the sprite stays for the Destroy animation.
        if (particle_explosion != null && HeadController.Instance.state == StateSnake.Dead)
        {
            particle_explosion.SetActive(true);
            spriteRenderer.enabled = false;

            if (clipExplosion != null)
            {
                SoundManager.Instance.PlaySound(clipExplosion, transform.position);
            }
        }
        else
        if (HeadController.Instance.state != StateSnake.Dead)
        {
            if (clipDespawn != null)
            {
                SoundManager.Instance.PlaySound(clipDespawn, transform.position);
            }
        }
    }

    private void Disable()
    {
        if (particle_explosion != null)
        {
            particle_explosion.SetActive(false);
        }
        if (particle_despawnExplosion != null)
        {
            particle_despawnExplosion.SetActive(false);
        }
        gameObject.SetActive(false);
    }
}
