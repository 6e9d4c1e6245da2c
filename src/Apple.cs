/*
 * Pickup that makes the snake grow. On enable it picks a random animation variant. When a collider
 * with a HeadController enters its trigger, it asks that head to grow by qttGrowUp scaled by
 * difficulty, plays a pickup clip and deactivates itself so it can be enabled again later.
 */
using UnityEngine;

public class Apple : MonoBehaviour
{
    [SerializeField] Sprite[] sprites;
    [SerializeField] bool minerioPeq;
    [SerializeField] private int qttGrowUp = 1;

    [Header("Audio")]
    [SerializeField] AudioClip[] clipPickUp;

    void OnEnable()
    {
        if (minerioPeq)
        {
            // Integer Random.Range excludes its upper bound, so small ores get Option 2 or 3 and
            // other pickups get 0 or 1.
            GetComponent<Animator>().SetInteger("Option", UnityEngine.Random.Range(2, 4));
        }
        else
        {
            GetComponent<Animator>().SetInteger("Option", UnityEngine.Random.Range(0, 2));
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        HeadController head = collision.GetComponent<HeadController>();

        if (head == null)
        {
            return;
        }

        head.growUp = true;

        // Hard triples and Normal doubles the base amount. With qttGrowUp 1 the head receives 3, 2
        // or 1.
        if(GameHandler.Instance.difficulty == Difficulty.Hard) 
        {
            head.qttGrowUp = qttGrowUp * 3;
        }
        else if (GameHandler.Instance.difficulty == Difficulty.Normal)
        {
            head.qttGrowUp = qttGrowUp * 2;
        }
        else
        {
            head.qttGrowUp = qttGrowUp;
        }

        if (clipPickUp != null)
        {
            SoundManager.Instance.PlaySound(clipPickUp, transform.position, false, true);
        }

        gameObject.SetActive(false);
    }
}
