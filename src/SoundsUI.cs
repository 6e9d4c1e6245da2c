using UnityEngine;

public class SoundsUI : MonoBehaviour {

    [SerializeField] AudioClip[] clipsStartGame;
    [SerializeField] AudioClip[] clipsButtonAccept;
    [SerializeField] AudioClip[] clipsButtonBack;
    [SerializeField] AudioClip[] clipsButtonSelect;

    /// <summary>
    /// Each sound object is reparented under SoundManager so it is not tied to this UI object's
    /// lifetime or hierarchy.
    /// </summary>
    public void PlayStartGame() {
        Component go = SoundManager.Instance.PlaySound(clipsStartGame, transform.position);
        go.transform.SetParent(SoundManager.Instance.transform);
    }
    public void PlayButtonAccept() {
        Component go = SoundManager.Instance.PlaySound(clipsButtonAccept, transform.position);
        go.transform.SetParent(SoundManager.Instance.transform);
    }
    public void PlayButtonBack() {
        Component go = SoundManager.Instance.PlaySound(clipsButtonBack, transform.position);
        go.transform.SetParent(SoundManager.Instance.transform);
    }
    public void PlayButtonSelect() {
        Component go = SoundManager.Instance.PlaySound(clipsButtonSelect, transform.position);
        go.transform.SetParent(SoundManager.Instance.transform);
    }
}
