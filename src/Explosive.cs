/*
 * Explosive block the snake can hit or shoot. On enable it takes one of four right-angle rotations
 * and turns its collider and sprite back on. A HeadWeapons contact or a Bullet-tagged collider
 * calls Explode, which counts the blast, shakes the camera and, while the snake is alive, scores,
 * shows effects and starts CheckTargets. CheckTargets spends the shield or harms the snake, kills
 * enemies and chains into nearby rocks and explosives, and Disable deactivates the object ten
 * seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Explosive : MonoBehaviour
{
    [Header("Explosion")]
    [SerializeField] private float radiusExplosion = 3;
    /// <summary>
    /// A mask value of 1 selects only layer 0.
    /// </summary>
    [SerializeField] private LayerMask maskExplosion = 1;

    [Header("Audio")]
    [SerializeField] private AudioClip[] clipDestroy;

    [Header("Particles")]
    [SerializeField] private GameObject particle_explosion;

    [Header("Points")]
    [SerializeField] private int pointsToAdd = 100;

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
        // Integer Random.Range excludes 4, so each quarter turn is equally likely.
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
        collider2d.enabled = true;
        spriteRenderer.enabled = true;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<HeadWeapons>() != null)
        {
            // A head hit kills the snake here only while its shield is active. Without a shield,
            // harm to the head or body is left to CheckTargets.
            if (HeadController.Instance.shield.ShieldActive)
            {
                GameHandler.SnakeDied();
            }

            Explode();
        }
        else if (collision.tag == "Bullet")
        {
            Explode();
        }
    }

    public void Explode()
    {   
        // The lifetime count is kept in PlayerPrefs and written at once with Save. The same total
        // is reported to the STAT_EXPLOSIVES stat.
        int explosivesDestroyed = PlayerPrefs.GetInt("ExplosivesDestroyed", 0) + 1;
        PlayerPrefs.SetInt("ExplosivesDestroyed", explosivesDestroyed);
        PlayerPrefs.Save();

        AchievementsManager.SetStat("STAT_EXPLOSIVES", explosivesDestroyed);
        // With its collider off, this block is no longer returned by a neighbour's
        // OverlapCircleAll, so a chained blast cannot explode it a second time.
        collider2d.enabled = false;

        ShakeCamera.Instance.Shake();

        // Score, ore count, particles and sound happen only while the snake is alive. After death
        // the block still hides and deactivates, without any of them.
        if (player.state == StateSnake.Alive)
        {
            ObjectsManager.Instance.DestroyedRock();
            Score.AddScore(pointsToAdd);

            if (particle_explosion != null)
            {
                particle_explosion.SetActive(true);
            }

            if (clipDestroy != null)
            {
                SoundManager.Instance.PlaySound(clipDestroy, transform.position, false, true);
            }

        }

        if (player.state == StateSnake.Alive)
        {
            StartCoroutine(CheckTargets());
        }

        spriteRenderer.enabled = false;
        // The ten-second delay leaves room for the particles and the staggered CheckTargets loop.
        // Deactivating the object stops its coroutines.
        Invoke("Disable", 10);
    }

    private void Disable()
    {
        if (particle_explosion != null)
        {
            particle_explosion.SetActive(false);
        }

        gameObject.SetActive(false);
    }

    IEnumerator CheckTargets()
    {

        bool ignorePlayer = false;

        // OverlapCircleAll returns an empty array when nothing is in range, and then every loop
        // below does nothing.
        var other = Physics2D.OverlapCircleAll(gameObject.transform.position, radiusExplosion, maskExplosion);

        if (other != null)
        {
            for (int index = 0; index < other.Length; index++)
            {
                Collider2D target_collider = other[index].GetComponent<Collider2D>();
                // Every hit except snake parts loses its collider at once. This keeps other blasts
                // from finding it again. The head and body colliders stay on because the later
                // enabled checks depend on them.
                if (target_collider != null && other[index].GetComponent<HeadController>() == null && other[index].GetComponent<Body>() == null)
                {
                    target_collider.enabled = false;
                }
            }
            // Without a shield, the hit body part nearest the head is chosen by lowest childList
            // index. For example, hits at indices 7 and 4 pick 4.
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
                // With a shield, any head or body part in range spends the shield once and spares
                // the whole snake for this blast.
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
                // Targets are handled 0.05 s apart in the array's order, so a chain of blasts
                // spreads over several frames.
                yield return new WaitForSeconds(0.05f);

                // The head dies only if its collider is still on and the snake is still Alive, so
                // a death from an earlier target is not repeated.
                if (!ignorePlayer && player.state == StateSnake.Alive && other[index].GetComponent<HeadController>() != null && other[index].GetComponent<Collider2D>().enabled == true)
                {
                    GameHandler.SnakeDied();
                }
                else if (!ignorePlayer && other[index].GetComponent<Body>() != null && index == indiceBody)
                {
                    if (other[index].GetComponent<Collider2D>().enabled == true)
                    {
                        // Cuts the tail from the hit part to the end. With 10 parts and a hit at
                        // index 4, parts 4 to 9 leave childList and go to ExplodeBodies.
                        int indiceCauda = player.childList.IndexOf(other[index].transform);
                        List<Transform> list_dead_corpos = new List<Transform>();
                        for (int i = indiceCauda; i < player.childList.Count; i++)
                        {
                            list_dead_corpos.Add(player.childList[i]);
                        }
                        player.childList.RemoveRange(indiceCauda, player.childList.Count - indiceCauda);

                        // Started on HeadController, so the body explosion keeps running after
                        // this object is deactivated.
                        HeadController.Instance.StartCoroutine(HeadController.Instance.ExplodeBodies(list_dead_corpos));
                    }
                }
                else if (other[index].tag == "Enemy")
                {
                    // Among Enemy-tagged objects, only Mole and Sandworm are killed.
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
                        other[index].GetComponent<Rock>().Explode();
                    }
                }
                else if(other[index].tag == "Explosive")
                {
                    if (other[index].GetComponent<Explosive>() != null)
                    {
                        // A chained Explode starts that block's own blast in turn.
                        other[index].GetComponent<Explosive>().Explode();
                    }

                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere((Vector2)gameObject.transform.position, radiusExplosion);
    }
}
