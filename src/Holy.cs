/*
 * Runs a hole that shows for a fixed time, then disables itself and may release a pooled mole.
 * Disappear starts a coroutine that deactivates the object after timeToDisappear. It also
 * schedules the exit trigger early by the length of the "Hole Exit" clip, which Start measures
 * after Awake has fetched the Animator. After timeToAppearMole it may take a mole from the pool,
 * if a chance roll passes and the scene is under its mole cap. It then places the mole on the hole
 * and shakes both. A snake head entering the trigger calls GameHandler.SnakeDied.
 */
using System;
using System.Collections;
using UnityEngine;

public class Holy : MonoBehaviour
{
    [SerializeField] private float timeToDisappear = 3f;

    [Header("Animator")]
    [SerializeField] private string animParStringExit = "Exit";

    private Animator anim;
    /// <summary>
    /// Set from the "Hole Exit" clip length in UpdateAnimClipTimes; stays 0 if no clip has that
    /// name, so the trigger then fires at timeToDisappear.
    /// </summary>
    private float animExitTime;

    [Header("Mole")]
    [SerializeField] private NewObjectPoolerScript poolerMole;
    [SerializeField] private string poolerMoleString = "Pooler Mole";

    [Range(0, 1)]
    [SerializeField] private float chanceAppear = 0.3f;
    [Range(0, 10f)]
    [SerializeField] private float timeToAppearMole = 2f;

    [SerializeField] private float shakeTime = 0.1f;
    [SerializeField] private float shakeMagnitude = 0.05f;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        UpdateAnimClipTimes();
        
        // Uses the first "Pooler"-tagged object whose name equals poolerMoleString; if none
        // matches, poolerMole stays null and Disappear never schedules a mole.
        if(poolerMole == null)
        {
            GameObject[] go = GameObject.FindGameObjectsWithTag("Pooler");
            foreach (var item in go)
            {
                if(item.name == poolerMoleString)
                {
                    poolerMole = item.GetComponent<NewObjectPoolerScript>();
                    return;
                }
            }
        }
    }

    private void OnEnable()
    {
        
    }

    public void Disappear()
    {
        StartCoroutine(WaitToDisable());
        // Example: timeToDisappear 3 and a 1-second exit clip fire the trigger at 2 s, so the clip
        // ends as the object is disabled at 3 s.
        Invoke("SetDisappearAnim", timeToDisappear - animExitTime);

        // Checked again in InstantiateMole, since other holes may let out moles during the delay.
        if(poolerMole != null && ObjectsManager.Instance.qttMoleInScene < ObjectsManager.Instance.qttMaxMoleInScene)
            Invoke("InstantiateMole", timeToAppearMole);
    }

    private IEnumerator WaitToDisable()
    {
        yield return new WaitForSeconds(timeToDisappear);
        gameObject.SetActive(false);
    }

    private void InstantiateMole()
    {
        if(ObjectsManager.Instance.qttMoleInScene < ObjectsManager.Instance.qttMaxMoleInScene && UnityEngine.Random.Range(0f, 1f) <= chanceAppear)
        {
            // Position is set before activation so the mole first appears on the hole.
            Mole m = poolerMole.GetPooledObject().GetComponent<Mole>();
            m.transform.position = transform.position;
            m.gameObject.SetActive(true);

            // Started on the mole, so this shake is tied to the mole's lifetime, not the hole's.
            m.StartCoroutine(m.Shaking(shakeMagnitude, shakeTime));
            StartCoroutine(Shaking());
        }
    }

    private void SetDisappearAnim()
    {
        anim.SetTrigger(animParStringExit);
    }

    public void UpdateAnimClipTimes()
    {
        AnimationClip[] clips = anim.runtimeAnimatorController.animationClips;
        foreach (AnimationClip clip in clips)
        {
            switch (clip.name)
            {
                case "Hole Exit":
                    animExitTime = clip.length;
                    break;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "HeadPart")
        {
            GameHandler.SnakeDied();
            // SnakeDied is called either way; the achievement is granted only when the shield is
            // off.
            if(!HeadController.Instance.shield.ShieldActive)
                AchievementsManager.UnlockAchievement("ACH_KILLED_BY_HOLE");
        }
    }

    private IEnumerator Shaking()
    {
        Vector3 originalPosition = transform.position;
        Vector3 randomPoint = Vector3.zero;

        float currentTime = 0f;

        // Do-while, so at least one offset step runs even when shakeTime is 0. Each step moves the
        // hole to a random point up to shakeMagnitude from its start, flattened to z 0. Example:
        // shakeTime 0.1 at 60 fps gives about six steps.
        do
        {
            randomPoint = originalPosition + (UnityEngine.Random.onUnitSphere * shakeMagnitude);
            randomPoint.z = 0f;
            
            transform.position = randomPoint;
  
            yield return new WaitForEndOfFrame();

            currentTime += Time.deltaTime;
        }
        while(currentTime < shakeTime);

        transform.position = originalPosition;
    }
}
