/*
 * Rock block whose TypeRock is Normal or Explosive. A Drill head pierces a normal rock: the snake
 * is Blocked for piercingTime while the rock shakes and sparks, then the rock explodes. Any other
 * head contact kills the snake and explodes the rock, and Bullet-tagged hits explode only
 * explosive rocks. Explode scores and plays effects while the snake is alive and counts explosive
 * blasts. It always drops ore from poolerOrePrefab, and for explosive rocks it runs the area
 * blast. Disable deactivates the rock ten seconds later and takes the spark back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rock : MonoBehaviour
{
    [SerializeField] private TypeRock typeRock;

    [Header("Explosion")]
    [SerializeField] private float radiusExplosion = 3;
    [SerializeField] private LayerMask maskExplosion = 1;

    [Header("Points")]
    [SerializeField] private int pointsToAdd = 20;

    [Header("Piercing")]
    [SerializeField] private float piercingTime = 0.2f;
    [SerializeField] private float shakeMagnitude = 0.2f;

    [Header("Apple")]
    public NewObjectPoolerScript poolerOrePrefab;

    /// <summary>
    /// Set while the rock is drilled through, which mutes the destroy clip in Explode. It is
    /// cleared on each enable.
    /// </summary>
    private bool pierced;

    [Header("Particles")]
    [SerializeField] private GameObject spark;
    [SerializeField] private GameObject particle_explosion;

    [Header("Audio")]
    [SerializeField] private AudioClip[] clipPiercing;
    [SerializeField] private AudioClip[] clipDestroy;

    [Header("Components")]
    private HeadController player;
    private Collider2D collider2d;
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        collider2d = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        player = HeadController.Instance;
    }

    void OnEnable()
    {
        pierced = false;
        // Picks one of four quarter turns with equal chance, because integer Random.Range excludes
        // 4.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                transform.eulerAngles = new Vector3(0, 0, 0);
                break;

            case 1:
                transform.eulerAngles = new Vector3(0, 0, 90);
                break;

            case 2:
                transform.eulerAngles = new Vector3(0, 0, 180);
                break;

            case 3:
                transform.eulerAngles = new Vector3(0, 0, 270);
                break;
        }
        // Turning these back on undoes Explode when the object is enabled again.
        collider2d.enabled = true;
        spriteRenderer.enabled = true;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        HeadWeapons weapon = collision.GetComponent<HeadWeapons>();

        if (weapon != null)
        {
            // Drilling works only on Normal rocks. A drilled explosive rock falls through to the
            // next branch and kills the snake.
            if (weapon.weapon == HeadWeapon.Drill && typeRock == TypeRock.Normal)
            {
                StartCoroutine(Piercing());
            }
            else if(typeRock == TypeRock.Explosive)
            {
                GameHandler.SnakeDied();
                Explode();
            }

            else if (typeRock == TypeRock.Normal)
            {
                GameHandler.SnakeDied();
                Explode();
            }
        }

        else  if (collision.tag == "Bullet" && typeRock == TypeRock.Explosive)
        {
            Explode();
        }
    }

    IEnumerator Piercing()
    {
        pierced = true;
        // The collider goes off at once so the head's trigger cannot fire again during the
        // piercing delay.
        collider2d.enabled = false;
        StartCoroutine(Shaking());
        // Blocked lasts for piercingTime. It is set back to Alive before Explode, so a drilled
        // rock still scores and shows effects.
        player.state = StateSnake.Blocked;
        if (spark != null)
        {
            spark.transform.position = player.transform.position;
            spark.transform.rotation = player.transform.rotation;
            // Parenting the spark to the head keeps it on the snake as it moves. Disable returns
            // it to this rock.
            spark.transform.parent = player.transform;
            spark.SetActive(true);
        }

        if (clipPiercing != null)
        {
            SoundManager.Instance.PlaySound(clipPiercing, transform.position, false, true);
        }
        yield return new WaitForSeconds(piercingTime);

        player.state = StateSnake.Alive;
        Explode();
    }

    IEnumerator Shaking()
    {
        // Jitters around the start position every frame with no exit condition. It ends only when
        // Disable deactivates the object.
        Vector3 oldPosition = transform.position;
        Vector3 newPosition = Vector3.zero;

        while (true)
        {
            // onUnitSphere is a random 3D direction. Zeroing z after scaling keeps the 2D offset
            // at most shakeMagnitude.
            newPosition = oldPosition + UnityEngine.Random.onUnitSphere * shakeMagnitude;
            newPosition.z = 0;
            transform.position = newPosition;

            yield return new WaitForEndOfFrame();
        }
    }


    public void Explode()
    {
        // With its collider off, the rock is no longer returned by a neighbour's OverlapCircleAll,
        // so it cannot be exploded twice by chained blasts.
        collider2d.enabled = false;

        if(typeRock == TypeRock.Explosive)
        {
            // Only explosive rocks add to the lifetime PlayerPrefs count and stat and shake the
            // camera.
            int explosivesDestroyed = PlayerPrefs.GetInt("ExplosivesDestroyed", 0) + 1;
            PlayerPrefs.SetInt("ExplosivesDestroyed", explosivesDestroyed);
            PlayerPrefs.Save();

            AchievementsManager.SetStat("STAT_EXPLOSIVES", explosivesDestroyed);

            ShakeCamera.Instance.Shake();
        }
        if (player.state == StateSnake.Alive)
        {
            ObjectsManager.Instance.DestroyedRock();
            Score.AddScore(pointsToAdd);

            if (particle_explosion != null)
            {
                particle_explosion.SetActive(true);
            }

            // A pierced rock skips the destroy clip.
            if (clipDestroy != null && !pierced)
            {
                SoundManager.Instance.PlaySound(clipDestroy, transform.position, false, true);
            }

        }

        if (player.state == StateSnake.Alive)
        {
            StartCoroutine(CheckTargets());
        }

        // Ore spawns whatever the snake's state is, for both rock types.
        SpawnApple();

        spriteRenderer.enabled = false;
        // The ten-second delay lets particles and the staggered CheckTargets loop finish before
        // deactivation stops the coroutines.
        Invoke("Disable", 10);
    }

    private void Disable()
    {
        if (particle_explosion != null)
        {
            particle_explosion.SetActive(false);
        }

        if (spark != null)
        {
            spark.SetActive(false);
            // Reparenting the spark here brings it back for the rock's next use.
            spark.transform.parent = this.transform;
        }

        gameObject.SetActive(false);
    }

    IEnumerator CheckTargets()
    {

        bool ignorePlayer = false;

        // Normal rocks have no area blast, so for them the coroutine ends at once.
        if (typeRock == TypeRock.Explosive)
        {
            var other = Physics2D.OverlapCircleAll(transform.position, radiusExplosion, maskExplosion);

			if (other != null)
            {
				for (int index = 0; index < other.Length; index++)
				{
					Collider2D target_collider = other[index].GetComponent<Collider2D>();
					// Non-snake hits lose their collider immediately, which keeps other blasts
					// from reaching them again. Snake colliders stay on for the enabled checks
					// below.
					if (target_collider != null && other[index].GetComponent<HeadController>() == null && other[index].GetComponent<Body>() == null)
					{
						target_collider.enabled = false;
					}
				}
				// Without a shield, the body part closest to the head, meaning the lowest
				// childList index, is the one that gets cut. Hits at 7 and 4 pick 4.
				int indiceBody = -1;
                int smallestIndex = Int32.MaxValue;


                if (HeadController.Instance.shield.ShieldActive == false)
                {
                    for (int index = 0; index < other.Length; index++)
                    {

                        if (other[index].GetComponent<Body>())
                        {
                            var childIndex = player.childList.IndexOf(other[index].transform);
                            if (childIndex < smallestIndex)
                            {
                                smallestIndex = childIndex;
                                indiceBody = index;
                            }
                        }

                    }
                }
                else
                {
                    // An active shield is spent once if any head or body part is in range, and the
                    // snake then takes no harm from this blast.
                    for (int index = 0; index < other.Length; index++)
                    {

                        if (other[index].GetComponent<Body>() || other[index].GetComponent<HeadController>())
                        {
                            ignorePlayer = true;
                            HeadController.Instance.shield.UseShield();
                            break;
                        }

                    }
                }


				for (int index = 0; index < other.Length; index++)
                {
					// The 0.05 s wait per target spreads effects and chained blasts across frames.
					yield return new WaitForSeconds(0.05f);

					// The head dies only while it is Alive and its collider is on, so a death
					// already caused is not repeated.
					if (!ignorePlayer && player.state == StateSnake.Alive && other[index].GetComponent<HeadController>() != null && other[index].GetComponent<Collider2D>().enabled == true)
                    {
                        GameHandler.SnakeDied();
                    }
					else if (!ignorePlayer && other[index].GetComponent<Body>() != null && index == indiceBody)
					{
						if (other[index].GetComponent<Collider2D>().enabled == true)
						{
                            // Everything from the hit part to the tail end is cut. With 8 parts
                            // and a hit at index 5, parts 5 to 7 leave childList.
                            int indiceCauda = player.childList.IndexOf(other[index].transform);
                            List<Transform> list_dead_corpos = new List<Transform>();
                            for (int i = indiceCauda; i < player.childList.Count; i++)
                            {
                                list_dead_corpos.Add(player.childList[i]);
                            }
                            player.childList.RemoveRange(indiceCauda, player.childList.Count - indiceCauda);

                            // Run on HeadController so it outlives this rock's deactivation.
                            HeadController.Instance.StartCoroutine(HeadController.Instance.ExplodeBodies(list_dead_corpos));
						}
					}
					else if (other[index].tag == "Enemy")
                    {
                        if (other[index].GetComponent<Mole>() != null)
                        {
                            other[index].GetComponent<Mole>().Dead();
                        }
                        else if (other[index].GetComponent<Sandworm>() != null)
                        {
                            other[index].GetComponent<Sandworm>().Dead();
                        }
                    }
                    else if (other[index].tag == "Rock")
                    {
                        if (other[index].GetComponent<Rock>() != null)
                        {
                            // Chained rocks run their own Explode, and explosive ones start their
                            // own blast.
                            other[index].GetComponent<Rock>().Explode();
                        }
                    }
                    else if (other[index].tag == "Explosive")
                    {
                        if (other[index].GetComponent<Explosive>() != null)
                        {
                            other[index].GetComponent<Explosive>().Explode();
                        }

                    }
                }
            }
        }
    }

    private void SpawnApple()
    {
        // Without a pooler, no ore drops.
        if (poolerOrePrefab == null) { return; }

        GameObject appleInGame = poolerOrePrefab.GetPooledObject();

        // The ore copies this rock's position and rotation before it is activated.
        appleInGame.transform.position = this.transform.position;
        appleInGame.transform.rotation = this.transform.rotation;

        appleInGame.SetActive(true);
    }

    void OnDrawGizmosSelected()
    {
        // Draws the blast radius in the editor when the rock is selected. It is drawn for both
        // rock types, though only explosive rocks use it.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere((Vector2)gameObject.transform.position, radiusExplosion);
    }
}
