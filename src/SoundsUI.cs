/*
 * Gives the UI four public sound calls. Each passes one serialized clip array to
 * SoundManager.Instance.PlaySound at this object's position, then moves the returned AudioSource
 * under the SoundManager's transform.
 */
using UnityEngine;

public class SoundsUI : MonoBehaviour {

    [SerializeField] AudioClip[] clipsStartGame;
    [SerializeField] AudioClip[] clipsButtonAccept;
    [SerializeField] AudioClip[] clipsButtonBack;
    [SerializeField] AudioClip[] clipsButtonSelect;

    public void PlayStartGame() {
        AudioSource sound = SoundManager.Instance.PlaySound(clipsStartGame, transform.position);
        // After reparenting, the sound's object lives under SoundManager instead of wherever
        // PlaySound placed it.
        sound.transform.SetParent(SoundManager.Instance.transform);
    }
    public void PlayButtonAccept() {
        AudioSource sound = SoundManager.Instance.PlaySound(clipsButtonAccept, transform.position);
        sound.transform.SetParent(SoundManager.Instance.transform);
    }
    public void PlayButtonBack() {
        AudioSource sound = SoundManager.Instance.PlaySound(clipsButtonBack, transform.position);
        sound.transform.SetParent(SoundManager.Instance.transform);
    }
    public void PlayButtonSelect() {
        AudioSource sound = SoundManager.Instance.PlaySound(clipsButtonSelect, transform.position);
        sound.transform.SetParent(SoundManager.Instance.transform);
    }
}
