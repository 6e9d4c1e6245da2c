/*
 * Runs a sandworm enemy through a timed intro: on enable it emits ground particles and waits
 * introLoopTime, then attacks, turns off its collider and places a hole taken from the pooler. It
 * can be killed only during the intro, which spawns an ore from poolerOrePrefab, records the kill
 * and may add points. Touching the snake's head ends the snake unless the shield is up, and
 * touching a body part cuts off that part and every part behind it. Disappear releases both holes
 * and deactivates the object, whose OnDisable clears the hole references.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sandworm : MonoBehaviour
{
    private Status status;
    private bool dead;
    private float currentTime;
    /// <summary>
    /// Only Intro has behaviour in Update; Looping and Exit do nothing there.
    /// </summary>
    private enum Status
    {
        Intro, Looping, Exit
    }

    [SerializeField]
    private float introLoopTime = 2f;
    [SerializeField]
    private string animStringAtk = "Atk";
    [SerializeField]
    private string animStringDead = "Dead";

    /// <summary>
    /// Name that Start matches when poolerHoly is not assigned.
    /// </summary>
    [SerializeField]
    private string poolerHolyString = "Pooler Holy";
    [Header("Holy")]
    [SerializeField]
    private NewObjectPoolerScript poolerHoly;
    private Holy holyIntro;
    private Holy holyExit;

    [Header("Apple")]
    public NewObjectPoolerScript poolerOrePrefab;
    [Header("Points")]
    [SerializeField]
    private int pointsToAdd = 1000;
    [Header("Particles")]
    [SerializeField]
    private GameObject particle_Ground = null;
    [Header("Audio")]
    [SerializeField]
    private AudioClip[] clipSpawn = null;
    [SerializeField]
    private AudioClip[] clipDespawn = null;
    [SerializeField]
    private AudioClip[] clipDestroy = null;

    [Header("Components")]
    private Animator anim;
    private Collider2D collider2d;

    void Awake()
    {
        anim = GetComponent<Animator>();
        collider2d = GetComponent<Collider2D>();
    }

    /// <summary>
    /// Searches objects tagged Pooler for the one named poolerHolyString; Update first needs
    /// poolerHoly after introLoopTime, so finding it here, after the first OnEnable, comes in time.
    /// </summary>
    void Start()
    {
        if (poolerHoly == null)
        {
            foreach (GameObject item in GameObject.FindGameObjectsWithTag("Pooler"))
            {
                if (item.name == poolerHolyString)
                {
                    poolerHoly = item.GetComponent<NewObjectPoolerScript>();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Resets per-activation state so a deactivated worm starts a new intro when it is enabled
    /// again.
    /// </summary>
    private void OnEnable()
    {
        if (particle_Ground != null)
            Instantiate(particle_Ground, transform.position, Quaternion.identity);

        status = Status.Intro;
        dead = false;
        collider2d.enabled = true;
        anim.SetBool(animStringDead, false);
        anim.SetBool(animStringAtk, false);
        currentTime = 0f;
    }

    /// <summary>
    /// Activates each direct child; grandchildren keep their own active state.
    /// </summary>
    private void EnableChilds()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (dead) return;

        currentTime += Time.deltaTime;
        switch (status)
        {
            case Status.Intro:
                // With the snake dead the intro ends on this frame, since currentTime is forced up
                // to the limit.
                if (HeadController.Instance.state == StateSnake.Dead)
                    currentTime = introLoopTime;

                // Example: with introLoopTime 2 at 60 frames per second, the switch comes about
                // 120 frames in; the collider goes off so nothing can touch the worm while it
                // attacks.
                if (currentTime >= introLoopTime)
                {
                    currentTime = 0;
                    status = Status.Looping;
                    anim.SetBool(animStringAtk, true);
                    collider2d.enabled = false;

                    // The pooled object's result is used directly, so the pool must have a Holy
                    // available here.
                    holyIntro = poolerHoly.GetPooledObject().GetComponent<Holy>();
                    holyIntro.transform.position = this.transform.position;
                    holyIntro.gameObject.SetActive(true);

                    if (clipSpawn != null)
                        SoundManager.Instance.PlaySound(clipSpawn, this.transform.position, false, true);
                }
                break;
            case Status.Looping:
            case Status.Exit:
                break;
        }
    }
    public void Disappear()
    {
        if (holyIntro != null)
            holyIntro.Disappear();

        if (holyExit != null)
            holyExit.Disappear();

        this.gameObject.SetActive(false);
    }

    public void InstantiateHoleExit()
    {
        holyExit = poolerHoly.GetPooledObject().GetComponent<Holy>();
        holyExit.transform.position = transform.position;
        holyExit.gameObject.SetActive(true);

        if (particle_Ground != null)
            Instantiate(particle_Ground, transform.position, Quaternion.identity);

        if (clipDespawn != null)
            SoundManager.Instance.PlaySound(clipDespawn, this.transform.position, false, true);
    }

    /// <summary>
    /// Any trigger contact disables the collider before the tag is checked, so the worm reacts to
    /// one contact and stays untouchable until EnableCollider or the next OnEnable.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (dead) return;

        collider2d.enabled = false;

        if (collision.tag == "HeadPart")
        {
            GameHandler.SnakeDied();

            if (HeadController.Instance.shield.ShieldActive)
            {
                Dead();
            }
            else
            {
                AchievementsManager.UnlockAchievement("ACH_KILLED_BY_WORM");
            }
        }
        else if (collision.tag == "Bullet")
        {
            Dead();
        }
        else if (collision.tag == "BodyPart")
        {
            // Against a body part the shield is spent instead of cutting the body.
            if (HeadController.Instance.shield.ShieldActive)
            {
                HeadController.Instance.shield.UseShield();
            }
            else if (HeadController.Instance.state != StateSnake.Dead)
            {
                // A body part whose collider is already disabled is skipped.
                if (!collision.enabled) return;

                // Example: with 6 parts and the hit part at index 2, parts 2 to 5 are collected
                // with colliders off, removed from childList leaving 0 and 1, then exploded;
                // collecting them first keeps the references that RemoveRange drops.
                int indexOfPart = HeadController.Instance.childList.IndexOf(collision.transform);

                List<Transform> partsToExplodeAnim = new List<Transform>();
                for (int i = indexOfPart; i < HeadController.Instance.childList.Count; i++)
                {
                    partsToExplodeAnim.Add(HeadController.Instance.childList[i]);
                    HeadController.Instance.childList[i].GetComponent<Collider2D>().enabled = false;
                }

                HeadController.Instance.childList.RemoveRange(indexOfPart, HeadController.Instance.childList.Count - indexOfPart);

                for (int i = 0; i < partsToExplodeAnim.Count; i++)
                {
                    partsToExplodeAnim[i].GetComponent<Body>().Explode();
                }
            }
        }
    }

    /// <summary>
    /// Has effect only during Intro, so a worm that is already attacking cannot be killed;
    /// SpawnApple runs first, then the saved SandwormsKilled count goes up by one and is reported
    /// as STAT_WORMS.
    /// </summary>
    public void Dead()
    {
        if (this.status != Status.Intro) return;

        SpawnApple();

        int wormsKilled = PlayerPrefs.GetInt("SandwormsKilled", 0) + 1;
        PlayerPrefs.SetInt("SandwormsKilled", wormsKilled);
        PlayerPrefs.Save();
        AchievementsManager.SetStat("STAT_WORMS", wormsKilled);

        dead = true;
        collider2d.enabled = false;
        anim.SetBool(animStringDead, dead);

        // Points are only awarded while the snake is Alive.
        if (HeadController.Instance.state == StateSnake.Alive)
            Score.AddScore(pointsToAdd);

        if (clipDestroy != null)
            SoundManager.Instance.PlaySound(clipDestroy, this.transform.position, false, true);
    }

    public void EnableCollider()
    {
        collider2d.enabled = true;
    }

    /// <summary>
    /// Clearing the hole references keeps Disappear on a reused worm from reaching holes of its
    /// previous activation.
    /// </summary>
    private void OnDisable()
    {
        holyIntro = null;
        holyExit = null;
    }
    private void SpawnApple()
    {
        // Does nothing without an ore pooler; otherwise the pooled object takes the worm's
        // position and rotation before it is activated.
        if (poolerOrePrefab == null) return;

        GameObject ore = poolerOrePrefab.GetPooledObject();
        ore.transform.position = this.transform.position;
        ore.transform.rotation = this.transform.rotation;
        ore.SetActive(true);
    }
}
