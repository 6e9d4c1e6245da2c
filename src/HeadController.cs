/*
 * Moves the snake's head across an integer grid and drives its body. Each time the head reaches
 * its target cell, HandleInput picks the next cell, PositionCheck tests the map bounds and spawns
 * queued cars from a pool, and SetNewTarget or SetNewTargetOnTurn passes positions down childList
 * so each car follows the one ahead. Body and Bullet read speed, state, shield and childList
 * through the static Instance. Touching its own car spends the shield, cuts the tail with the
 * drill, or ends the game; Dead then explodes the remaining cars one by one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class HeadController : MonoBehaviour
{
    /// <summary>
    /// Set to the first head that wakes; a later one destroys its game object.
    /// </summary>
    public static HeadController Instance;
    [SerializeField] private Direction gridMoveDirection = Direction.Up;
    private InputMaster input;

    [Header("Direction")]
    private Vector3 target;
    /// <summary>
    /// Direction of the current step; reversals and turns are judged against it.
    /// </summary>
    private Direction lastDirection;

    [Header("Adjustment")]
    public float speed = 5;
    public StateSnake state = StateSnake.Blocked;
    [SerializeField] private float addSpeedDash = 3;
    [SerializeField] private float timeBtExplodeBodies = 0.05f;
    [SerializeField] private float timeBtExplodeBodiesGameOver = 0.07f;
    [Range(-180, 180)]
    public static int angleRotationAdjustment = -90;

    public Direction GridMoveDirection { get { return gridMoveDirection; } }
    public Direction LastDirection { get { return lastDirection; } }

    [Header("Body")]
    [SerializeField] private NewObjectPoolerScript poolerBodyPrefab;
    public List<Transform> childList;
    [HideInInspector]
    public bool growUp;
    [HideInInspector]
    public int qttGrowUp;

    [Header("Check Nearby Objects")]
    [SerializeField] private LayerMask maskCheckPlayer = 1;

    private bool inDash;
    /// <summary>
    /// While true, touching body cars is ignored, so the first car, spawned on the head's own spot,
    /// cannot hit it before the next cell step clears this.
    /// </summary>
    private bool firstBody = true;
    private HeadWeapons weapon;
    private AppleController appleController;

    [Header("Particulas")]
    [SerializeField] private GameObject particle_explosion_Drill;
    [SerializeField] private GameObject particle_explosion_Gun;
    [SerializeField] private GameObject particle_trail;
    [SerializeField] private GameObject particle_offTheMap;

    [Header("Audio")]
    public AudioClip[] clipDestroySelf;
    public AudioClip[] clipDestroySelf2;
    [SerializeField] private AudioClip[] clipDead;
    [SerializeField] private AudioClip[] clipSpawnBody;

    [Header("Shield")]
    [HideInInspector]
    public Shield shield;

    [Header("Achievement")]
    private bool leftTheMap;
    /// <summary>
    /// Set when a turn is asked for away from a cell; input is ignored until the head gets within
    /// 0.2 of its target, so the chosen turn is kept.
    /// </summary>
    private bool lockKeyboard;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        weapon = GetComponent<HeadWeapons>();
        appleController = FindObjectOfType<AppleController>();
        shield = GetComponent<Shield>();

        input = new InputMaster();
        // Each press toggles dash.
        input.Player.Dash.performed += ctx => Dash();
    }

    void Start()
    {
        target = transform.position;
        lastDirection = gridMoveDirection;
    }

    private void OnEnable()
    {
        input.Enable();
    }

    private void OnDisable()
    {
        input.Disable();
    }

    #region Update

    void Update()
    {
        if (GameHandler.IsGamePaused()) return;
        switch (state)
        {
            case StateSnake.Alive:
                HandleInput();
                break;
        }
    }

    private void Dash()
    {
        if (inDash == false)
        {
            inDash = true;
            // A second press subtracts the same amount, so speed returns to its base: 5 becomes 8,
            // then 5 again.
            speed += addSpeedDash;
        }
        else
        {
            inDash = false;
            speed -= addSpeedDash;
        }
    }

    private void HandleInput()
    {
        Vector3 vectInput = input.Player.Movement.ReadValue<Vector2>();

        if (state != StateSnake.Blocked)
        {
            // Move to position
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            // Rotate Head
            Vector3 dirVector = DirectionVector(lastDirection);
            // The head snaps to its angle, while cars turn gradually in Body.
            transform.eulerAngles = new Vector3(0, 0, GetAngleFromVector(dirVector) + angleRotationAdjustment);
        }

        if (lockKeyboard == false)
        {
            // Reversing is refused: moving Left, a Right press leaves gridMoveDirection as Left.
            switch (CheckDirection(vectInput))
            {
                case 1:
                    if (lastDirection != Direction.Down)
                        gridMoveDirection = Direction.Up;
                    break;

                case 2:
                    if (lastDirection != Direction.Up)
                        gridMoveDirection = Direction.Down;
                    break;

                case 3:
                    if (lastDirection != Direction.Left)
                        gridMoveDirection = Direction.Right;
                    break;

                case 4:
                    if (lastDirection != Direction.Right)
                        gridMoveDirection = Direction.Left;
                    break;
            }
        }

        if (state != StateSnake.Blocked)
        {
            // A turn may start within 0.2 of the cell, wider than the 0.05 used going straight,
            // and the head is rounded onto the grid. At (3.85, 5) heading for (4, 5) and turning
            // Up, the target becomes (4, 6) and the head snaps to (4, 5).
            if (vectInput != Vector3.zero && lastDirection != gridMoveDirection)
            {
                if (MathSelvinix.Approximately(transform.position.x, target.x, 0.2f) && MathSelvinix.Approximately(transform.position.y, target.y, 0.2f))
                {
                    target = target + DirectionVector(gridMoveDirection);
                    transform.position = new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), 0);
                    PositionCheck();
                    SetNewTargetOnTurn();
                    lastDirection = gridMoveDirection;
                    lockKeyboard = false;
                }
                else
                {
                    lockKeyboard = true;
                }
            }
            else if (MathSelvinix.Approximately(transform.position.x, target.x, 0.05f) && MathSelvinix.Approximately(transform.position.y, target.y, 0.05f))
            {
                target = target + DirectionVector(gridMoveDirection);
                PositionCheck();
                SetNewTarget();
                lastDirection = gridMoveDirection;
                lockKeyboard = false;
            }
        }
    }

    /// <summary>
    /// Check where the player is pushing
    /// </summary>
    /// <param name="dir"></param>
    /// <returns>
    /// 0 - no direction,  1 - up,  2 - down,  3 - right,  4 - left
    /// </returns>
    private int CheckDirection(Vector3 dir)
    {
        // Equal magnitudes, zero included, give 0, so a diagonal such as (0.7, 0.7) changes
        // nothing.
        int direction = 0;
        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
        {   //Horizontal
            if (dir.x > 0) //Right
            {
                direction = 3;
            }
            else //Left
            {
                direction = 4;
            }
        }
        else if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x))
        {   //Vertical
            if (dir.y > 0) //Up
            {
                direction = 1;
            }
            else //Down
            {
                direction = 2;
            }
        }
        return direction;
    }

    /// <summary>
    /// Check if the player is still in the map
    /// </summary>
    private void PositionCheck()
    {
        // Bounds are inclusive: a target exactly at Grid.x or 0 is still on the map.
        if (target.x > GameHandler.Instance.Grid.x || target.x < 0 || target.y > GameHandler.Instance.Grid.y || target.y < 0)
        {
            if (particle_offTheMap != null)
            {
                particle_offTheMap.SetActive(true);
            }
            // The flag lets a later step back inside the map unlock the achievement and hide the
            // off-map particle.
            GameHandler.SnakeDied();
            leftTheMap = true;
        }
        else
        if (leftTheMap == true)
        {
            leftTheMap = false;
            AchievementsManager.UnlockAchievement("ACH_SHIELD_MAP");
            if (particle_offTheMap != null)
            {
                particle_offTheMap.SetActive(false);
            }
        }

        //  | Snake Grow up   //
        if (childList.Count > 0)
        {
            firstBody = false;
        }
        if (growUp)
        {
            growUp = false;
            if (clipSpawnBody != null)
            {
                SoundManager.Instance.PlaySound(clipSpawnBody, transform.position);
            }

            // Each new car starts on the tail car, or on the head when the list is empty, and
            // waits 1 + i updates; three cars wait 1, 2 and 3, and each one collects one ore.
            for (int i = 0; i < qttGrowUp; i++)
            {
                Transform obj;
                if (childList.Count <= 0)
                {
                    childList = new List<Transform>();

                    obj = poolerBodyPrefab.GetPooledObject().transform;
                    obj.position = transform.position;
                    obj.rotation = transform.rotation;

                    firstBody = true;
                }
                else
                {
                    obj = poolerBodyPrefab.GetPooledObject().transform;
                    obj.position = childList[childList.Count - 1].transform.position;
                    obj.rotation = childList[childList.Count - 1].transform.rotation;
                }
                obj.gameObject.SetActive(true);

                Body body = obj.GetComponent<Body>();
                body.WaitHeadUpdates(1 + i);

                shield.CollectOre(1);

                childList.Add(obj);
                // Count is read after Add, so the first car gets sorting order -1.
                body.SnakeBodyPartSet(childList.Count);

                body.Spawn();
            }

            qttGrowUp = 0;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision == null || collision.tag != "BodyPart" || firstBody) return;

        // IndexOf is -1 for a car not in the list and 0 for the car behind the head, and both are
        // ignored.
        if (childList.IndexOf(collision.transform) > 0)
        {
            if (shield.ShieldActive)
            {
                shield.UseShield();
                return;
            }
            // Explode Bodies
            if (weapon.weapon == HeadWeapon.Drill && GameHandler.Instance.difficulty != Difficulty.Classic)
            {
                AchievementsManager.UnlockAchievement("ACH_SELF_DRILL");

                if (clipDestroySelf != null)
                {
                    SoundManager.Instance.PlaySound(clipDestroySelf, transform.position, randomSoundTone: true);
                }
                if (clipDestroySelf2 != null)
                {
                    SoundManager.Instance.PlaySound(clipDestroySelf2, transform.position, randomSoundTone: true);
                }

                //  |  Switch Body parts   //

                // Find the body collided
                int findBody = childList.IndexOf(collision.transform);

                // Separate Bodies moved
                List<Transform> temporaryBodyChildren = new List<Transform>();
                // Cars from the hit one to the tail are copied, then removed, so later steps stop
                // giving targets to cars waiting to explode.
                for (int i = findBody; i < childList.Count; i++)
                {
                    temporaryBodyChildren.Add(childList[i]);
                }

                // Move the bodies below to the other list
                childList.RemoveRange(findBody, childList.Count - findBody);

                // Call Explode
                StartCoroutine(ExplodeBodies(temporaryBodyChildren));
            }
            else
            {
                GameHandler.SnakeDied();
            }
        }
    }

    public IEnumerator ExplodeBodies(List<Transform> bodies)
    {
        for (int i = 0; i < bodies.Count; i++)
        {
            // All colliders go off first, so neither the head nor bullets hit cars still waiting
            // their turn.
            bodies[i].GetComponent<Collider2D>().enabled = false;
        }

        ShakeCamera.Instance.Shake();

        for (int i = 0; i < bodies.Count; i++)
        {
            // The wait comes before each car, so even the first explodes only after
            // timeBtExplodeBodies.
            yield return new WaitForSeconds(timeBtExplodeBodies);
            bodies[i].GetComponent<Body>().Explode();
        }
    }

    // Change the target to make the rest follow the Pivot
    private void SetNewTarget()
    {
        // The loop runs from the tail forward, so each car copies the direction of the car ahead
        // before that car changes. Car 0 gets lastDirection last, so directions pass back one car
        // per step.
        if (childList.Count > 0)
        {
            // First element to face the Pivot
            childList[0].GetComponent<Body>().SetTarget(transform.position);

            // All the others face the next element
            for (int i = childList.Count - 1; i > 0; i--)
            {
                // Targets are rounded to whole cells, so drift in a car ahead is not passed back.
                Vector3 nextBodyPos = new Vector3(Mathf.RoundToInt(childList[i - 1].position.x), Mathf.RoundToInt(childList[i - 1].position.y), 0);
                childList[i].GetComponent<Body>().SetTarget(nextBodyPos);
                childList[i].GetComponent<Body>().direction = childList[i - 1].GetComponent<Body>().direction;
            }

            // Born Element to face the direction same as the Snake
            childList[0].GetComponent<Body>().direction = lastDirection;
        }
    }

    // When it turns right angle, does a different set of target
    private void SetNewTargetOnTurn()
    {
        if (childList.Count > 0)
        {
            // First element to face the Pivot
            childList[0].GetComponent<Body>().SetTarget(transform.position);

            // Round car process
            for (int i = childList.Count - 1; i >= 0; i--)
            {
                // Every car is snapped to the grid before new targets are set, as the head is on a
                // turn.
                childList[i].transform.position = new Vector3(Mathf.RoundToInt(childList[i].transform.position.x), Mathf.RoundToInt(childList[i].transform.position.y), 0);
            }

            // All the others face the next element
            for (int i = childList.Count - 1; i > 0; i--)
            {
                Vector3 nextBodyPos = new Vector3(Mathf.RoundToInt(childList[i - 1].position.x), Mathf.RoundToInt(childList[i - 1].position.y), 0);
                childList[i].GetComponent<Body>().SetTarget(nextBodyPos);
                childList[i].GetComponent<Body>().direction = childList[i - 1].GetComponent<Body>().direction;
            }

            // Born Element to face the direction same as the Snake
            childList[0].GetComponent<Body>().direction = lastDirection;
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// Returns a Vector3 correspond approximately of the angle
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    public static Vector3 DirectionVector(Direction direction)
    {
        Vector3 dirVector;
        switch (direction)
        {
            case Direction.Right: dirVector = new Vector3(1, 0); break;
            case Direction.Left: dirVector = new Vector3(-1, 0); break;
            case Direction.Up: dirVector = new Vector3(0, 1); break;
            case Direction.Down: dirVector = new Vector3(0, -1); break;
            default:
                // None and any other value fall back to Right.
                dirVector = new Vector3(1, 0); break;
        }
        return dirVector;
    }

    /// <summary>
    /// Collect the angle, based on reference
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    public static float GetAngleFromVector(Vector2 dir)
    {
        // Atan2 gives -180 to 180 degrees; negatives wrap, so Down (0, -1) gives -90 and becomes
        // 270.
        float n = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (n < 0f)
        {
            n += 360f;
        }
        return n;
    }

    public void Dead()
    {
        if (clipDead != null)
        {
            SoundManager.Instance.PlaySound(clipDead, transform.position, randomSoundTone: true);
        }

        // The drill particle takes precedence; the gun particle plays only for the gun weapon.
        if (particle_explosion_Drill != null && weapon.weapon == HeadWeapon.Drill)
        {
            Instantiate(particle_explosion_Drill, transform.position, Quaternion.identity);
        }
        else
        if (particle_explosion_Gun != null && weapon.weapon == HeadWeapon.Gun)
        {
            Instantiate(particle_explosion_Gun, transform.position, Quaternion.identity);
        }
        //Set Collider off
        GetComponent<Collider2D>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = false;

        particle_trail.SetActive(false);

        // State is set to Dead before the cars explode, so Body.Explode skips the score loss and
        // plays the death explosion.
        state = StateSnake.Dead;
        StartCoroutine(ExplodeBodies());

        if (particle_offTheMap != null)
        {
            particle_offTheMap.SetActive(false);
        }
    }

    /// <summary>
    /// This walks the live childList with a shake per body. At 0.07 s apiece, 20 bodies take 1.4 s.
    /// A blast may cut the tail during a wait; those cars explode in its own list, so this stops.
    /// </summary>
    private IEnumerator ExplodeBodies()
    {
        for (int i = 0; i < childList.Count; i++)
        {
            yield return new WaitForSeconds(timeBtExplodeBodiesGameOver);
            if (i >= childList.Count) break;
            ShakeCamera.Instance.ShakeDead();
            childList[i].GetComponent<Body>().Explode();
        }
    }

    #endregion
}
