/*
 * Plays background music, one-shot effects and three ambient channels from one object that
 * persists across scenes. Changing a clip fades the old one out, clears it, then fades the new one
 * in. Each fade is capped by volumeSetting, which Update copies from DataManager's system volume
 * whenever it changes. ProcessSoundEvent routes a SoundEvent to these methods and marks it
 * complete right away.
 */
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [SerializeField]
    public AudioSource ambient1Source;

    [SerializeField]
    public AudioSource ambient2Source;

    [SerializeField]
    public AudioSource ambient3Source;

    [SerializeField]
    public AudioSource efxSource;

    public static SoundManager Instance;

    [SerializeField]
    public AudioSource musicSource;

    /// <summary>
    /// Returns the clip's name, or an empty string when no clip is loaded; the other three getters
    /// below follow the same pattern.
    /// </summary>
    public string CurrentAmbient1Sound
    {
        get
        {
            var soundName = string.Empty;

            if (ambient1Source.clip != null &&
                !string.IsNullOrEmpty(ambient1Source.clip.name))
                soundName = ambient1Source.clip.name;

            return soundName;
        }
    }

    public string CurrentAmbient2Sound
    {
        get
        {
            var soundName = string.Empty;

            if (ambient2Source.clip != null &&
                !string.IsNullOrEmpty(ambient2Source.clip.name))
                soundName = ambient2Source.clip.name;

            return soundName;
        }
    }

    public string CurrentAmbient3Sound
    {
        get
        {
            var soundName = string.Empty;

            if (ambient3Source.clip != null &&
                !string.IsNullOrEmpty(ambient3Source.clip.name))
                soundName = ambient3Source.clip.name;

            return soundName;
        }
    }

    public string CurrentBGMusic
    {
        get
        {
            var soundName = string.Empty;

            if (musicSource.clip != null &&
                !string.IsNullOrEmpty(musicSource.clip.name))
                soundName = musicSource.clip.name;

            return soundName;
        }
    }

    public void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;

            DontDestroyOnLoad(gameObject);
            return;
        }

        if (Instance != this) Destroy(gameObject);
    }

    public void ChangeAmbientMusic(SoundEvent soundEvent)
    {
        AudioSource ambientSource;

        // Channels 1 and 2 map directly; any other number, such as 0 or 4, uses ambient channel 3.
        if (soundEvent.AmbientChannel == 1)
            ambientSource = ambient1Source;
        else if (soundEvent.AmbientChannel == 2)
            ambientSource = ambient2Source;
        else
            ambientSource = ambient3Source;

        // Play restarts the clip from the start, so asking for the clip already loaded restarts it
        // with a fresh fade-in from 0.
        void fadeIn()
        {
            ambientSource.clip = soundEvent.Clip;
            ambientSource.Play();
            StartCoroutine(FadeSoundIn(ambientSource, soundEvent.Volume));
        }

        //If there's an existing music clip that's NOT the same as the one we're requesting, fade out the current one
        if (ambientSource.clip != null &&
            ambientSource.clip.name != soundEvent.Clip.name)
            StartCoroutine(FadeSoundOut(ambientSource, fadeIn));
        else
            fadeIn();
    }

    /// <summary>
    /// Same as the SoundEvent overload, with the clip, channel and volume passed directly.
    /// </summary>
    public void ChangeAmbientMusic(AudioClip clip, int channel, float volume = 1f)
    {
        AudioSource ambientSource;

        if (channel == 1)
            ambientSource = ambient1Source;
        else if (channel == 2)
            ambientSource = ambient2Source;
        else
            ambientSource = ambient3Source;

        void play()
        {
            ambientSource.clip = clip;
            ambientSource.Play();
            StartCoroutine(FadeSoundIn(ambientSource, volume));
        }

        //If there's an existing music clip that's NOT the same as the one we're requesting, fade out the current one
        if (ambientSource.clip != null &&
            ambientSource.clip.name != clip.name)
            StartCoroutine(FadeSoundOut(ambientSource, play));
        else
            play();
    }

    public void ChangeMusic(SoundEvent soundEvent)
    {
        void play()
        {
            musicSource.clip = soundEvent.Clip;
            musicSource.Play();
            StartCoroutine(FadeSoundIn(musicSource, soundEvent.Volume));
        }

        //If there's an existing music clip that's NOT the same as the one we're requesting, fade out the current one
        if (musicSource.clip != null &&
            musicSource.clip.name != soundEvent.Clip.name)
            StartCoroutine(FadeSoundOut(musicSource, play));
        else
            play();
    }

    /// <summary>
    /// Same as the SoundEvent overload; ChangeMusicTrigger calls this with the default volume of 1,
    /// which the fade then caps at volumeSetting.
    /// </summary>
    public void ChangeMusic(AudioClip newClip, float volume = 1f)
    {
        void play()
        {
            musicSource.clip = newClip;
            musicSource.Play();
            StartCoroutine(FadeSoundIn(musicSource, volume));
        }

        //If there's an existing music clip that's NOT the same as the one we're requesting, fade out the current one
        if (musicSource.clip != null &&
            musicSource.clip.name != newClip.name)
            StartCoroutine(FadeSoundOut(musicSource, play));
        else
            play();
    }

    /// <summary>
    /// Fades over about one second at rate 1, up to the volume asked for, capped at volumeSetting.
    /// </summary>
    private IEnumerator FadeSoundIn(AudioSource source, float volume, System.Action callbackAction = null)
    {
        // Example: at 60 frames per second, progress gains about 0.017 a frame, so the fade lasts
        // about 60 frames; a requested 0.8 under a volumeSetting of 0.5 ends at 0.5 and is at 0.25
        // halfway.
        var rate = 1f;
        float progress = 0f;

        while (progress <= 1)
        {
            source.volume = Mathf.Lerp(0f, Mathf.Min(volume, volumeSetting), progress);

            progress += rate * Time.deltaTime;
            yield return null;
        }

        // Sets the exact target, since the loop's last step can stop short of progress 1.
        source.volume = Mathf.Min(volume, volumeSetting);

        callbackAction?.Invoke();
    }

    private IEnumerator FadeSoundOut(AudioSource source, System.Action callbackAction = null)
    {
        var rate = 1f;
        float progress = 0f;

        while (progress <= 1)
        {
            // Starts from volumeSetting, not the source's current volume, so a source at 0.3 under
            // a setting of 1 jumps to 1 on the first frame.
            source.volume = Mathf.Lerp(volumeSetting, 0f, progress);

            progress += rate * Time.deltaTime;
            yield return null;
        }

        // Stopping and clearing the clip also makes the next change on this source skip the
        // fade-out, because that check needs a loaded clip.
        source.volume = 0f;
        source.Stop();
        source.clip = null;

        callbackAction?.Invoke();
    }

    /// <summary>
    /// The effects source holds one clip, so a new effect cuts off the one already playing.
    /// </summary>
    public void PlaySingle(AudioClip clip, bool loop = false)
    {
        efxSource.clip = clip;
        efxSource.loop = loop;
        efxSource.Play();
    }

    public void ProcessSoundEvent(SoundEvent soundEvent)
    {
        // Volume events are clamped between 0 and volumeSetting; for example, 0.9 under a setting
        // of 0.6 becomes 0.6.
        if (soundEvent.SoundEventType == SoundEventType.ChangeBGVolume)
            musicSource.volume = Mathf.Clamp(soundEvent.Volume, 0, volumeSetting);
        else if (soundEvent.SoundEventType == SoundEventType.ChangeSFXVolume)
            efxSource.volume = Mathf.Clamp(soundEvent.Volume, 0, volumeSetting);
        else if (soundEvent.SoundEventType == SoundEventType.PlayBGMusic)
            ChangeMusic(soundEvent);
        else if (soundEvent.SoundEventType == SoundEventType.PlaySFX)
            PlaySingle(soundEvent.Clip);
        else if (soundEvent.SoundEventType == SoundEventType.StopBGMusic)
            StopMusic();
        else if (soundEvent.SoundEventType == SoundEventType.PlayAmbientMusic)
            ChangeAmbientMusic(soundEvent);
        else if (soundEvent.SoundEventType == SoundEventType.StopAmbientMusic)
            StopAmbientMusic(soundEvent);

        // Completes the event at once, even while a fade it started is still running; unmatched
        // types are simply completed.
        soundEvent.CompleteEvent();
    }

    private void Start()
    {
        // Starts any clip assigned to musicSource in the Inspector.
        musicSource.Play();
    }

    public void StopAll()
    {
        ambient1Source.Stop();
        ambient2Source.Stop();
        ambient3Source.Stop();
        efxSource.Stop();
        musicSource.Stop();
    }

    /// <summary>
    /// Stops without a fade; the cleared clip lets the next ChangeAmbientMusic on that channel play
    /// without fading out first. Channel numbers map as in ChangeAmbientMusic.
    /// </summary>
    public void StopAmbientMusic(SoundEvent soundEvent)
    {
        if (soundEvent.AmbientChannel == 1)
        {
            ambient1Source.Stop();
            ambient1Source.clip = null;
        }
        else if (soundEvent.AmbientChannel == 2)
        {
            ambient2Source.Stop();
            ambient2Source.clip = null;
        }
        else
        {
            ambient3Source.Stop();
            ambient3Source.clip = null;
        }
    }

    public void StopAmbientMusic(int ambientChannel)
    {
        if (ambientChannel == 1)
        {
            ambient1Source.Stop();
            ambient1Source.clip = null;
        }
        else if (ambientChannel == 2)
        {
            ambient2Source.Stop();
            ambient2Source.clip = null;
        }
        else
        {
            ambient3Source.Stop();
            ambient3Source.clip = null;
        }
    }

    public void StopMusic(bool withFade = false)
    {
        // Does nothing unless music is playing; with a fade, FadeSoundOut stops the source and
        // clears its clip afterwards.
        if (musicSource.isPlaying && musicSource.clip != null)
        {
            if (withFade)
                StartCoroutine(FadeSoundOut(musicSource));
            else
            {
                musicSource.Stop();
                musicSource.clip = null;
            }
        }
    }

    public void StopSingle()
    {
        efxSource.Stop();
    }

    /// <summary>
    /// Master volume cap read by the fades and volume events; it starts at 1 until Update copies
    /// the stored setting.
    /// </summary>
    public float volumeSetting = 1f;

    public void Update()
    {
        var currentVolume = DataManager.Instance.SystemDataStructure.GetVolume();

        // On a change, every source is set straight to the new value, replacing volumes set by
        // events; a running fade writes its own value again on its next step.
        if (volumeSetting != currentVolume)
        {
            volumeSetting = currentVolume;
            musicSource.volume = volumeSetting;
            efxSource.volume = volumeSetting;
            ambient1Source.volume = volumeSetting;
            ambient2Source.volume = volumeSetting;
            ambient3Source.volume = volumeSetting;
        }
    }
}
