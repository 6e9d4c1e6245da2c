/*
 * Projectile that switches itself off when it leaves the camera view or touches anything except
 * the head, holes or apples. Hitting a live body car either spends the shield or cuts the snake
 * from that car to the tail, exploding every removed car in the same frame.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    private void FixedUpdate()
    {

    }

    private void LateUpdate()
    {
        CheckIfInView();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The bullet passes through these tags and stays active.
        if (collision.tag == "HeadPart" || collision.tag == "Holy" || collision.tag == "Apple")
        {
            return;
        }

        // A car with its collider off is already exploding and is treated like any other hit.
        if (collision.tag == "BodyPart" && collision.GetComponent<Body>() && collision.GetComponent<Collider2D>().enabled)
        {
            if (HeadController.Instance.shield.ShieldActive)
            {
                HeadController.Instance.shield.UseShield();
            }
            else
            {
                AchievementsManager.UnlockAchievement("ACH_SELF_SHOT");

                int findBody = HeadController.Instance.childList.IndexOf(collision.transform);

                // Index 0 is the car right behind the head; this return leaves both the snake and
                // the bullet untouched.
                if (findBody == 0) return;

                if (HeadController.Instance.clipDestroySelf != null)
                {
                    SoundManager.Instance.PlaySound(HeadController.Instance.clipDestroySelf, transform.position, randomSoundTone: true);
                }
                if (HeadController.Instance.clipDestroySelf2 != null)
                {
                    SoundManager.Instance.PlaySound(HeadController.Instance.clipDestroySelf2, transform.position, randomSoundTone: true);
                }

                //  |  Switch Body parts   //

                // Separate Bodies moved
                System.Collections.Generic.List<Transform> temporaryBodyChildren = new System.Collections.Generic.List<Transform>();
                // Copied before RemoveRange: with 6 cars and a hit at index 2, cars 2 to 5 are
                // copied and removed, leaving 2.
                for (int i = findBody; i < HeadController.Instance.childList.Count; i++)
                {
                    temporaryBodyChildren.Add(HeadController.Instance.childList[i]);
                }

                // Move the bodies below to the other list
                HeadController.Instance.childList.RemoveRange(findBody, HeadController.Instance.childList.Count - findBody);

                // Call Explode
                for (int i = 0; i < temporaryBodyChildren.Count; i++)
                {
                    // Unlike the head's drill, these cars explode together with no delay.
                    temporaryBodyChildren[i].GetComponent<Body>().Explode();
                }
            }
        }

        gameObject.SetActive(false);
    }

    private void CheckIfInView()
    {
        Vector3 objectPos = Camera.main.WorldToViewportPoint(transform.position);
        // Viewport coordinates run 0 to 1 on each axis, so any value outside means off screen.
        if (objectPos.x < 0f || objectPos.x > 1f || objectPos.y < 0f || objectPos.y > 1f)
        {
            gameObject.SetActive(false);
        }
    }
}
