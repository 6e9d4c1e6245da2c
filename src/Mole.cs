/*
 * Drives a mole enemy that wanders in one-DirectionVector steps until it is hit. OnEnable resets
 * its state, counts it in qttMoleInScene and picks a first heading. After SpawnedDone, FixedUpdate
 * walks it toward target and calls FindNextPosition on each arrival. That call either keeps the
 * heading, draws a random one, or starts a timed stop whose coroutine plays digging audio. Update
 * drives the Walking animation and the walk timer. A head or bullet trigger calls Dead, which
 * scores and records the kill, then deactivates the object after the skeleton delay, and OnDisable
 * lowers the count again.
 */
using UnityEngine;

public class Mole : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Next position that FixedUpdate moves toward; the zero default is replaced with the current
    /// position in OnEnable.
    /// </summary>
    private Vector3 target = new Vector2();

    /// <summary>
    /// Layers that the 0.5-radius overlap checks treat as blocking; the default value 1 selects
    /// only layer 0.
    /// </summary>
    [SerializeField]
    LayerMask maskCheckNearbyObjects = 1;
    private Direction lastDir = Direction.None;
    private bool alive = true;
    /// <summary>
    /// Set only by SpawnedDone; until then Update and FixedUpdate return at once, so the mole stays
    /// put.
    /// </summary>
    private bool spawned = false;

    [SerializeField]
    private float speed = 3f;

    [SerializeField]
    private Vector2 timeRandomToStopMovement = new Vector2(5f, 20f);
    [Header("Movement")]
    private bool stoppedMovement;
    private float timeToStopMovement = 0f;
    /// <summary>
    /// Accumulated by Update and compared with timeToStopMovement at each arrival; it is zeroed
    /// when a stop begins and is not reset in OnEnable.
    /// </summary>
    private float currentTimeToStopMovement = 0f;

    [SerializeField]
    private Vector2 timeRandomStopped = new Vector2(2.5f, 5f);
    private float timeStoppedMovement = 0f;

    [Header("Dead")]
    [SerializeField]
    private float timeToDisappearSkeleton = 20f;

    [Header("Points")]
    [SerializeField]
    private int pointsToAdd = 250;

    [Header("Audio")]
    [SerializeField]
    private AudioClip[] clipDestroy = null;
    [SerializeField]
    private AudioClip[] clipWalking = null;
    [SerializeField]
    private AudioClip[] clipDigging = null;
    private AudioSource audioSrcWalking = null;
    /// <summary>
    /// Looping digging source returned by SoundManager, kept so the loop can be stopped when the
    /// pause ends or the mole dies.
    /// </summary>
    private AudioSource audioSrc = null;

    [Header("Components")]
    [SerializeField]
    private string sortingLayerAlive = "Default";
    [SerializeField]
    private string sortingLayerDead = "Itens";

    [Header("Points Check Movement")]

    [SerializeField]
    private Transform pointNorthCheck = null;
    [SerializeField]
    private Transform pointNorth2Check = null;
    [SerializeField]
    private Transform pointEastCheck = null;
    [SerializeField]
    private Transform pointSouthCheck = null;
    [SerializeField]
    private Transform pointWesthCheck = null;

    private Collider2D collider2d;
    private Animator anim;
    private SpriteRenderer spriteRenderer;

    #endregion

    #region MonoBehavior

    private void Awake()
    {
        anim = GetComponent<Animator>();
        collider2d = GetComponent<Collider2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        audioSrcWalking = GetComponent<AudioSource>();
    }
    private void Start()
    {
        
    }

    /// <summary>
    /// Restores the alive state, collider and sorting layer so a deactivated mole can be enabled
    /// again, and counts it in qttMoleInScene, which OnDisable decrements.
    /// </summary>
    private void OnEnable()
    {
        anim.SetBool("Alive", true);
        anim.SetBool("Spawned", false);
        anim.SetBool("Walking", false);
        alive = true;
        spawned = false;
        collider2d.enabled = true;
        spriteRenderer.sortingLayerName = sortingLayerAlive;
        ObjectsManager.Instance.qttMoleInScene++;
        // Starting target at the current position makes the first step measured from here; the
        // move itself still waits for SpawnedDone.
        target = transform.position;
        timeToStopMovement = Random.Range(timeRandomToStopMovement.x, timeRandomToStopMovement.y);
        FindNextPosition();
        Vector3 directionVector = HeadController.DirectionVector(lastDir);
        transform.eulerAngles =
            new Vector3(0, 0, HeadController.GetAngleFromVector(directionVector) + HeadController.angleRotationAdjustment);
    }

    void Update()
    {
        if (!spawned) return;

        // Walking follows lastDir: None while stopped or blocked, any other value while moving.
        if (lastDir == Direction.None && anim.GetBool("Walking"))
            anim.SetBool("Walking", false);
        else if (lastDir != Direction.None && !anim.GetBool("Walking"))
            anim.SetBool("Walking", true);

        // The timer runs while walking and also after death, but does not advance during a stop.
        if (!stoppedMovement || !alive)
            currentTimeToStopMovement += Time.deltaTime;
    }

    private void FixedUpdate()
    {
        if (!spawned) return;

        if (stoppedMovement || !alive) return;

        // Inside FixedUpdate Time.deltaTime is the fixed step, so with speed 3 and a 0.02 s step
        // the mole advances 0.06 units per step without passing target.
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);

        Vector3 directionVector = HeadController.DirectionVector(lastDir);
        transform.eulerAngles =
            new Vector3(0, 0, HeadController.GetAngleFromVector(directionVector) + HeadController.angleRotationAdjustment);

        // On arrival within 0.05 on each axis the position snaps to target so small offsets do not
        // build up over steps, then the next move is chosen.
        if (MathSelvinix.Approximately(transform.position.x, target.x, 0.05f) &&
            MathSelvinix.Approximately(transform.position.y, target.y, 0.05f))
        {
            transform.position = target;
            FindNextPosition();
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Chooses what happens at each arrival, in this order: a timed stop once the walk timer
    /// reaches its limit, else one more step in the current heading, else a random heading. When
    /// nothing changes target, target stays equal to the position, so the next FixedUpdate arrives
    /// at once and calls this again.
    /// </summary>
    private void FindNextPosition()
    {
        if (currentTimeToStopMovement >= timeToStopMovement)
        {
            lastDir = Direction.None;
            currentTimeToStopMovement = 0f;
            timeToStopMovement = Random.Range(timeRandomToStopMovement.x, timeRandomToStopMovement.y);
            timeStoppedMovement = Random.Range(timeRandomStopped.x, timeRandomStopped.y);
            stoppedMovement = true;
            StartCoroutine(StoppedMovement());
            return;
        }

        //Caso esteja indo para alguma direção	
        if (lastDir != Direction.None)
        {
            Vector3 nextPosOld = transform.position + HeadController.DirectionVector(lastDir);

            // Only the two north check points decide whether to continue, whatever lastDir is; if
            // either overlaps, lastDir becomes None and the call on the next physics step draws a
            // random heading.
            Collider2D northPointCheck = Physics2D.OverlapCircle(pointNorthCheck.transform.position, 0.5f, maskCheckNearbyObjects);
            Collider2D northPointCheck2 = Physics2D.OverlapCircle(pointNorth2Check.transform.position, 0.5f, maskCheckNearbyObjects);

            if (northPointCheck == null && northPointCheck2 == null)
                target = nextPosOld;
            else
                lastDir = Direction.None;

            return;
        }

        //Caso esteja parado, escolhe alguma direção aleatoria	
        Direction randomDir = (Direction)Random.Range(0, 4);
        // randomDir comes from an int between 0 and 3, because Random.Range excludes its int upper
        // bound; nextPos is one DirectionVector step that way.
        Vector3 nextPos = transform.position + HeadController.DirectionVector(randomDir);
        Collider2D pointCheck = null;

        // Facing Up before the overlap test puts any check point that moves with this transform
        // into its upright layout, so the west, east, north and south points line up with the
        // world directions being tested.
        Vector3 upVector = HeadController.DirectionVector(Direction.Up);
        transform.eulerAngles =
           new Vector3(0, 0, HeadController.GetAngleFromVector(upVector) + HeadController.angleRotationAdjustment);

        switch (randomDir)
        {
            case Direction.Left:
                pointCheck = Physics2D.OverlapCircle(pointWesthCheck.transform.position, 0.5f, maskCheckNearbyObjects);
                break;
            case Direction.Right:
                pointCheck = Physics2D.OverlapCircle(pointEastCheck.transform.position, 0.5f, maskCheckNearbyObjects);
                break;
            case Direction.Up:
                pointCheck = Physics2D.OverlapCircle(pointNorthCheck.transform.position, 0.5f, maskCheckNearbyObjects);
                break;
            case Direction.Down:
                pointCheck = Physics2D.OverlapCircle(pointSouthCheck.transform.position, 0.5f, maskCheckNearbyObjects);
                break;
            case Direction.None: break;
        }

        // When blocked, lastDir stays None and target is unchanged, so the mole retries with a
        // fresh random heading on the next physics step.
        if (pointCheck == null)
        {
            target = nextPos;
            lastDir = randomDir;
        }

        // Finally faces lastDir, replacing the temporary Up rotation.
        Vector3 directionVector = HeadController.DirectionVector(lastDir);
        transform.eulerAngles =
            new Vector3(0, 0, HeadController.GetAngleFromVector(directionVector) + HeadController.angleRotationAdjustment);
    }

    /// <summary>
    /// Runs one stop: starts a looping digging sound, waits timeStoppedMovement seconds while
    /// FixedUpdate is frozen, then lets movement resume; since lastDir is None, the first arrival
    /// after that draws a random heading.
    /// </summary>
    private System.Collections.IEnumerator StoppedMovement()
    {
        if (clipDigging != null)
            audioSrc = SoundManager.Instance.PlaySound(clipDigging, this.transform.position, true, true);

        yield return new WaitForSeconds(timeStoppedMovement);
        stoppedMovement = false;

        if (audioSrc != null)
            SoundManager.Instance.StopLoopingSound(audioSrc);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "HeadPart")
        {
            // With the shield up, SnakeDied spends it instead of killing, and the shield kills the
            // mole.
            GameHandler.SnakeDied();

            if (HeadController.Instance.shield.ShieldActive)
            {
                Dead();
            }
            else
            {
                // Without the shield the mole survives, and the death is recorded as an
                // achievement.
                AchievementsManager.UnlockAchievement("ACH_KILLED_BY_MOLE");
            }
        }
        else if (collision.tag == "Bullet")
        {
            // Bullets only kill the mole while the snake is Alive.
            if (HeadController.Instance.state == StateSnake.Alive)
            {
                Dead();
            }
        }
    }

    /// <summary>
    /// Starts movement, the walk timer and the spawned animation state.
    /// </summary>
    public void SpawnedDone()
    {
        spawned = true;
        anim.SetBool("Spawned", true);
    }

    /// <summary>
    /// Moves to the dead sorting layer, adds one to the saved MolesKilled count and reports it as
    /// STAT_MOLES, adds the points, then freezes movement through alive and disables the collider
    /// so no further triggers reach this mole.
    /// </summary>
    public void Dead()
    {
        spriteRenderer.sortingLayerName = sortingLayerDead;

        int molesKilled = PlayerPrefs.GetInt("MolesKilled", 0) + 1;
        PlayerPrefs.SetInt("MolesKilled", molesKilled);
        PlayerPrefs.Save();
        AchievementsManager.SetStat("STAT_MOLES", molesKilled);

        Score.AddScore(pointsToAdd);

        anim.SetBool("Alive", false);
        alive = false;
        collider2d.enabled = false;
        // Stops the digging loop in case death comes during a stop.
        if (audioSrc != null)
            SoundManager.Instance.StopLoopingSound(audioSrc);
        if (clipDestroy != null)
            SoundManager.Instance.PlaySound(clipDestroy, this.transform.position, false, true);

        StartCoroutine(SetAnimDespawnSkeleton());
    }

    /// <summary>
    /// With the default 20 s the skeleton stays 20 s, then the despawn trigger gets 1 s before the
    /// object deactivates, which runs OnDisable.
    /// </summary>
    private System.Collections.IEnumerator SetAnimDespawnSkeleton()
    {
        yield return new WaitForSeconds(timeToDisappearSkeleton);

        anim.SetTrigger("Despawn Skeleton");

        yield return new WaitForSeconds(1f);

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Jitters the mole around its starting position each frame: onUnitSphere times shakeMagnitude
    /// with z zeroed gives an x,y offset of at most shakeMagnitude. The do-while runs at least one
    /// frame even when shakeTime is zero.
    /// </summary>
    public System.Collections.IEnumerator Shaking(float shakeMagnitude, float shakeTime)
    {
        Vector3 oldPosition = this.transform.position;

        Vector3 randomPos = Vector3.zero;
        float currentTime = 0f;
        do
        {
            randomPos = oldPosition + Random.onUnitSphere * shakeMagnitude;
            randomPos.z = 0f;
            this.transform.position = randomPos;
            yield return new WaitForEndOfFrame();
            currentTime += Time.deltaTime;
        } while (currentTime < shakeTime);
    }

    /// <summary>
    /// Picks a walking clip uniformly; the int Range excludes Length, so it yields a valid index
    /// for a non-empty array.
    /// </summary>
    public void PlayClipWalk()
    {
        if (clipWalking != null)
        {
            audioSrcWalking.clip = clipWalking[Random.Range(0, clipWalking.Length)];
            audioSrcWalking.Play();
        }
    }

    private void OnDisable()
    {
        ObjectsManager.Instance.qttMoleInScene--;
    }

    /// <summary>
    /// Draws each check point as a circle of 0.5, the same radius the overlap tests use, flattened
    /// to z 0.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere((Vector2)pointNorthCheck.transform.position, 0.5f);
        Gizmos.DrawWireSphere((Vector2)pointNorth2Check.transform.position, 0.5f);
        Gizmos.DrawWireSphere((Vector2)pointEastCheck.transform.position, 0.5f);
        Gizmos.DrawWireSphere((Vector2)pointSouthCheck.transform.position, 0.5f);
        Gizmos.DrawWireSphere((Vector2)pointWesthCheck.transform.position, 0.5f);
    }

    #endregion
}
