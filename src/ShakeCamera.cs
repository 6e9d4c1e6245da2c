/*
 * Each shake is a coroutine that, every frame, offsets the camera's local position from a saved
 * rest position by up to magnitude on x and y, then puts it back. Shake and ShakeDead differ only
 * in duration and magnitude. Starting a shake stops any running one, and the shaking flag keeps a
 * mid-shake position from being saved as the rest.
 */
using System.Collections;
using UnityEngine;

// Shakes the camera around where it stands, for explosions and the game-over blasts.
public class ShakeCamera : MonoBehaviour
{
    public static ShakeCamera Instance;

    [Header("Shake")]
    [SerializeField] private float shakeDuration = 0.15f;
    [SerializeField] private float shakeMagnitude = 0.1f;

    [Header("Shake Dead")]
    [SerializeField] private float shakeDeadDuration = 0.3f;
    [SerializeField] private float shakeDeadMagnitude = 0.25f;

    private Vector3 restPosition;
    private bool shaking;

    private void Awake()
    {
        Instance = this;
    }

    public void Shake()
    {
        StartShake(shakeDuration, shakeMagnitude);
    }

    public void ShakeDead()
    {
        StartShake(shakeDeadDuration, shakeDeadMagnitude);
    }

    private void StartShake(float duration, float magnitude)
    {
        // A shake that replaces a running one keeps the true rest position, not a shaken one.
        if (!shaking)
        {
            restPosition = transform.localPosition;
        }
        StopAllCoroutines();
        StartCoroutine(Shaking(duration, magnitude));
    }

    private IEnumerator Shaking(float duration, float magnitude)
    {
        shaking = true;
        float time = 0f;
        while (time < duration)
        {
            transform.localPosition = restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * magnitude;
            yield return null;
            // Time counts after the frame, so at 60 fps a 0.15 s shake moves about nine frames.
            time += Time.deltaTime;
        }
        // Without this the last random offset would stay.
        transform.localPosition = restPosition;
        shaking = false;
    }
}
