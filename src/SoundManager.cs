using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Stores the audio settings that we'll serialize/save
/// </summary>
[System.Serializable]
public class SoundSettings
{
    public bool MusicOn = true;
    public bool SfxOn = true;
}

/// <summary>
/// A persistent singleton that handles and plays background music and sound effects
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    [Header("Settings")]
    /// the sound settings
    public SoundSettings Settings;

    [Header("Audio Source Prefab")]
    /// the sounds fx source prefab for sfx 3d
    public GameObject audioSourcePrefabSFX3d;
    /// the sounds fx source prefab for sfx 2d
    public GameObject audioSourcePrefabSFX2d;

    /// the folder name where the settings file resides
    protected const string _saveFolderName = "Saves/";
    /// the name of the settings file
    protected const string _saveFileName = "sound.settings";

    /// <summary>
    /// Read only when a 3D sound is created; changes do not reach sounds already playing.
    /// </summary>
    [HideInInspector] public float audioSourceVolume = 1f;
    [HideInInspector] public float audioSourceMaxDist = 20f;

    protected AudioSource _backgroundMusic;

    [Header("Audio Mixer")]
    [SerializeField]
    AudioMixer mixer;

    [HideInInspector] public bool camFixed;

    protected List<AudioSource> _loopingSounds = new List<AudioSource>();

    private void Awake()
    {
        // The first instance survives scene loads; an instance found in a later scene is
        // destroyed.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

    }

    private void OnEnable()
    {
        // Ao trocar de cena
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        // Ao trocar de cena
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Plays a background music.Only one background clip can be played at any given time.
    /// </summary>
    /// <param name="Music">Background music.</param>
    public virtual void PlayBackgroundMusic(AudioSource Music)
    {
        // With music off, the previous track is neither stopped nor replaced.
        if (!Settings.MusicOn)
        { return; }

        if (_backgroundMusic != null)
        {
            _backgroundMusic.Stop();
        }
        _backgroundMusic = Music;
        _backgroundMusic.loop = true;
        _backgroundMusic.Play();
    }

    /// <summary>
    /// Stops the looping background music.
    /// </summary>
    public virtual void StopBackgroundMusic(float t)
    {
        if (_backgroundMusic != null)
        {
            StartCoroutine(StopBGMusicIEnumerator(t));
        }
    }

    private IEnumerator StopBGMusicIEnumerator(float duration = 0f)
    {
        // A duration of 0 skips the fade and stops after one frame. Scaled time is used, so at
        // timeScale 0 the fade does not advance.
        float timeElapsed = 0;

        // The track is kept, so a track started during the fade is neither faded nor stopped.
        AudioSource music = _backgroundMusic;
        float volumeAux = music.volume;

        while (timeElapsed < duration)
        {
            // From volume 1 over 0.5 s, volume is 0.5 after 0.25 s. The volume is left at zero
            // after Stop.
            music.volume = Mathf.Lerp(volumeAux, 0, timeElapsed / duration);
            timeElapsed += Time.deltaTime;

            yield return null;
        }

        yield return null;

        music.Stop();
        yield break;
    }

    /// <summary>
    /// Stop all coroutines after leave the current scene
    /// </summary>
    /// <param name="level"></param>
    void OnLevelWasLoaded(int level)
    {
        // If its source survives the load, a fade cut off here never reaches Stop, and the source
        // keeps playing at its partly faded volume.
        StopAllCoroutines();
    }

    /// <summary>
    /// Plays a sound
    /// </summary>
    /// <param name="sfx">The sound clip you want to play.</param>
    /// <param name="location">The location in 2D space where to play the sound.</param>
    /// <param name="loop">If set to true, the sound will loop until you tell it to stop.</param>
    /// <param name="sound3d">If set to false, the sound will play at 2d.</param>
    public virtual AudioSource PlaySound(AudioClip sfx, Vector3 location, bool loop = false, bool sound3d = true)
    {
        // if sound effects are turned off, return.
        if (!Settings.SfxOn)
        { return null; }

        // we create a temp gameobject to host our audio source
        GameObject temporaryAudioHost;

        if (sound3d) temporaryAudioHost = Instantiate(audioSourcePrefabSFX3d);
        else temporaryAudioHost = Instantiate(audioSourcePrefabSFX2d);

        temporaryAudioHost.transform.position = location;

        // we get the audiosource component
        AudioSource temporaryAudioSource = temporaryAudioHost.GetComponent<AudioSource>();

        // we set our clip on the audiosource we've just added
        temporaryAudioSource.clip = sfx;
        // Non-looping hosts are destroyed after the clip length; looping ones stay tracked until
        // StopLoopingSound or StopAllLoopingSound.
        temporaryAudioSource.loop = loop;
        // Only 3D sources take audioSourceVolume and audioSourceMaxDist; 2D sources keep the
        // prefab values.
        if (sound3d)
        {
            temporaryAudioSource.volume = audioSourceVolume;
            temporaryAudioSource.maxDistance = audioSourceMaxDist;
        }


        // We start playing the sound
        temporaryAudioSource.Play();

        // If the sound is not a looping one, destroy it after it's finished playing.
        if (!loop) Destroy(temporaryAudioHost, sfx.length);
        else _loopingSounds.Add(temporaryAudioSource);

        return (temporaryAudioSource);
    }

    /// <summary>
    /// Plays a sound randomly chosen from the ones in the list.
    /// </summary>
    /// <returns>The sound.</returns>
    /// <param name="sfxs">A list of sounds.</param>
    /// <param name="location">The location in 2D space where to play the sound.</param>
    /// <param name="loop">If set to true, the sound will loop until you tell it to stop.</param>
    /// <param name="sound3d">If set to false, the sound will play at 2d.</param>
    public virtual AudioSource PlaySound(AudioClip[] sfxs, Vector3 location, bool loop = false, bool sound3d = true, bool randomSoundTone = false)
    {
        if (!Settings.SfxOn || sfxs.Length == 0)
            return null;
        int random = Random.Range(0, sfxs.Length);
        // A null entry plays nothing; no other entry is tried.
        if (sfxs[random] != null)
        {
            AudioSource source = PlaySound(sfxs[random], location, loop, sound3d);
            // A repeated effect varies its pitch a little so it does not sound the same each time.
            if (randomSoundTone) source.pitch = Random.Range(0.9f, 1.1f);
            return source;
        }

        return null;
    }

    /// <summary>
    /// Stops the sound passed as a parameter.
    /// </summary>
    /// <param name="source">The audiosource on which the sound is being played.</param>
    public virtual void StopLoopingSound(AudioSource source)
    {
        if (source != null)
        {
            _loopingSounds.Remove(source);
            Destroy(source.gameObject);
        }
    }

    /// <summary>
    /// Stops all the looping sounds.
    /// </summary>
    public virtual void StopAllLoopingSound()
    {
        // Walks backwards so RemoveAt does not shift entries not yet visited; entries already
        // destroyed are removed too.
        for (var i = _loopingSounds.Count - 1; i >= 0; i--)
        {
            if (_loopingSounds[i] != null)
            {
                Destroy(_loopingSounds[i].gameObject);
            }

            _loopingSounds.RemoveAt(i);
        }
    }

    public void SetMusicVolume(float sliderValue)
    {
        // Converts the linear slider value to decibels: 1 gives 0 dB, 0.5 about -6 dB, and 0.1
        // gives -20 dB. The value must be above 0, since Log10(0) is negative infinity.
        mixer.SetFloat("BGM", Mathf.Log10(sliderValue) * 20);
        // The linear value is saved, not the decibels, so GetMusicVolume returns slider units.
        PlayerPrefs.SetFloat("BGM", sliderValue);
    }

    public void SetSFXVolume(float sliderValue)
    {
        mixer.SetFloat("SFX", Mathf.Log10(sliderValue) * 20);
        PlayerPrefs.SetFloat("SFX", sliderValue);
    }

    public float GetMusicVolume()
    {
        // Defaults to 0.5 when nothing has been saved.
        return PlayerPrefs.GetFloat("BGM", .5f);
    }

    public float GetSFXVolume()
    {
        return PlayerPrefs.GetFloat("SFX", .5f);
    }

    /// <summary>
    /// Armazena o maxDistance inicial entre um som e o jogador, para que possa ser ajustado após a exibição da animação inicial.
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="mode"></param>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Each scene load resets the 3D volume and distance to the prefab values, dropping changes
        // made during the previous scene.
        audioSourceVolume = 1f;

        if (audioSourcePrefabSFX3d != null)
        {
            // The 3D prefab must carry an AudioSource.
            audioSourceMaxDist = audioSourcePrefabSFX3d.GetComponent<AudioSource>().maxDistance;
        }
        else
        {
            audioSourceMaxDist = 20f;
        }
    }
}
