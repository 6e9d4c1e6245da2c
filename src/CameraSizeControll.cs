/*
 * Zooms the pixel-perfect camera out in stages as the snake grows. Each PPU entry pairs a
 * body-length threshold with a pixels-per-unit value and audio settings. Start can raise every PPU
 * on large screens and shift thresholds on narrow ones. Update then picks the highest stage
 * reached and runs Lerp, which eases assetsPPU toward that stage, switches Cinemachine animator
 * states, raises OnCSCFull and pushes reverb and volume values to SoundManager. After GameHandler
 * reports death, stage checks stop and the camera eases to the last stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Cinemachine;

public class CameraSizeControll : MonoBehaviour
{
    [SerializeField] private PolygonCollider2D camConfinerCollider;
    private PixelPerfectCamera pixelPerfect;
    [SerializeField] private CinemachineConfiner CMConfiner;
    [SerializeField] private Animator CMAnimator;
    [SerializeField] private bool camFixed;
    /// <summary>
    /// settledPPU is where the last finished lerp ended and is the start value of the next one.
    /// targetPPU is the stage currently being eased toward.
    /// </summary>
    private int settledPPU;
    private int targetPPU;
    private bool gameover;


    [System.Serializable]
    struct PPU
    {
        public int lenghtTrain;
        public int ppu;
        public PolygonCollider2D camConfinerCollider;
        public int audioReverbZoneRoomValue;
        public float audioSourceVolume;
        public float audioSourceMaxDist;
    }

    /// <summary>
    /// CheckPPUs scans this array from the end, so the last entry whose lenghtTrain is reached
    /// wins.
    /// </summary>
    [SerializeField] private PPU[] camPPUs = new PPU[5];
    [SerializeField] private Vector2 resMinToCenterCam = new Vector2(1280, 720);
    [SerializeField] private Vector2 resMaxToCurrentPPU = new Vector2(2560, 1440);
    [SerializeField] private float resMinXToPPU80 = 1600;

    [Header("Audio")]
    [SerializeField] AudioReverbZone audioReverbZone;

    [SerializeField] private float lerpDuration = 1;

    public delegate void CSCChanged(bool value);

    public static event CSCChanged OnCSCFull;

    void Awake()
    {
        pixelPerfect = GetComponent<PixelPerfectCamera>();
        SoundManager.Instance.camFixed = camFixed;
    }

    void OnEnable()
    {
        // Assigning null drops every handler left on the static event, so only handlers added
        // after this point are called.
        OnCSCFull = null;

        GameHandler.OnDeadEvent += GameOver;
    }

    void OnDisable()
    {
        GameHandler.OnDeadEvent -= GameOver;
    }

    void Start()
    {

        // SetPPUs runs before stage 0's PPU is read, so the large-screen bonus applies from the
        // first frame.
        SetPPUs();

        pixelPerfect.assetsPPU = camPPUs[0].ppu;
        settledPPU = pixelPerfect.assetsPPU;

        // if there is only one ppu set
        if (camPPUs.Length == 1)
        {
            // With one stage there is nothing to zoom between. A zero duration makes Lerp skip its
            // loop and apply stage 0's PPU, camera state and audio at once.
            lerpDuration = 0;
            StartCoroutine(Lerp(0));
        }
        else if (camPPUs.Length > 1 && camPPUs[0].ppu == 80 && Screen.width < resMinXToPPU80)
        {
            // On narrow screens with an 80 PPU first stage, each threshold takes the previous
            // entry's value. The loop walks backwards so values are read before they are
            // overwritten. For example, thresholds 0, 10, 20 become 0, 0, 10, so each zoom comes
            // one stage earlier.
            for (int i = camPPUs.Length - 1; i > 0; i--)
            {
                camPPUs[i].lenghtTrain = camPPUs[i - 1].lenghtTrain;
            }
        }
    }

    void Update()
    {

        if (gameover)
        {
            return;
        }

        CheckPPUs();
    }

    void SetPPUs()
    {

        // Only when both axes reach resMaxToCurrentPPU does every stage's PPU grow by 16, for
        // example 80 to 96.
        if (Screen.width >= resMaxToCurrentPPU.x && Screen.height >= resMaxToCurrentPPU.y)
        {
            for (int i = 0; i < camPPUs.Length; i++)
            {
                camPPUs[i].ppu += 16;
            }
        }
    }

    void CheckPPUs()
    {
        // The highest stage whose length threshold is reached wins. targetPPU keeps the same
        // target from restarting its lerp every frame.
        for (int i = camPPUs.Length - 1; i >= 0; i--)
        {
            if (HeadController.Instance.childList.Count >= camPPUs[i].lenghtTrain)
            {
                // A lerp restarts only for a stage that is neither settled nor already in flight.
                // StopAllCoroutines cancels the older lerp, so the new one starts from the last
                // settled value, not the value reached midway.
                if (settledPPU != camPPUs[i].ppu && targetPPU != camPPUs[i].ppu)
                {

                    targetPPU = camPPUs[i].ppu;
                    StopAllCoroutines();
                    StartCoroutine(Lerp(i));
                }

                return;
            }
        }
    }

    IEnumerator Lerp(int i)
    {
        // Every stage except the last uses the wide camera state and clears SoundManager's
        // fixed-camera flag.
        if (i != camPPUs.Length - 1)
        {
            CMAnimator.Play("CM Cam Geral");
            SoundManager.Instance.camFixed = false;
            if (camPPUs.Length > 1 && camPPUs[0].ppu == 80 && Screen.width < resMinXToPPU80)
            {
                if (OnCSCFull != null)
                {
                    OnCSCFull.Invoke(false);
                }
            }
        }

        float timeElapsed = 0f;
        float duration = lerpDuration;
        // Moves into or out of the last stage take twice lerpDuration.
        if (settledPPU == camPPUs[camPPUs.Length - 1].ppu || i == camPPUs.Length - 1)
        {
            duration *= 2;
        }

        while (timeElapsed < duration)
        {
            // Mathf.Lerp clamps t to 0..1 and the cast truncates. For example, going from 80 to 64
            // gives 72 at half the duration.
            pixelPerfect.assetsPPU = (int)Mathf.Lerp(settledPPU, camPPUs[i].ppu, timeElapsed / duration);
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        // The exact target is set after the loop, because the last frame's t stays below 1.
        pixelPerfect.assetsPPU = camPPUs[i].ppu;

        settledPPU = pixelPerfect.assetsPPU;

        if (i == camPPUs.Length - 1)
        {
            // Because && binds tighter than ||, this reads as (screen meets resMinToCenterCam on
            // both axes) or the snake is dead.
            if (Screen.width >= resMinToCenterCam.x && Screen.height >= resMinToCenterCam.y || gameover)
            {
                CMAnimator.Play("CM Cam PPU Center");
                SoundManager.Instance.camFixed = true;
                if (camPPUs.Length > 1 && camPPUs[0].ppu == 80 && Screen.width < resMinXToPPU80)
                {
                    if (OnCSCFull != null)
                    {
                        OnCSCFull.Invoke(true);
                    }
                }
            }
        }

        // sound efects area (depende de cam existir)
        if(audioReverbZone != null)
        {
            audioReverbZone.room = camPPUs[i].audioReverbZoneRoomValue;
        }
        SoundManager.Instance.audioSourceVolume = camPPUs[i].audioSourceVolume;
        SoundManager.Instance.audioSourceMaxDist = camPPUs[i].audioSourceMaxDist;
    }
    IEnumerator LerpCMConfiner(int i)
    {
        yield return new WaitForSeconds(lerpDuration * 2);

        CMConfiner.m_Damping = 3;
        CMConfiner.enabled = true;

        yield return new WaitForSeconds(3);

        CMConfiner.m_Damping = 0;
    }

    private void GameOver()
    {
        // Setting gameover first stops Update's stage checks and lets the last-stage branch of
        // Lerp centre the camera on any screen size.
        gameover = true;

        StopAllCoroutines();
        StartCoroutine(Lerp(camPPUs.Length - 1));
    }
}
