/*
 * Plays the game's music and sound effects through one shared instance that survives scene loads.
 * Awake keeps the first copy, collects the AudioSources under the two container objects and
 * applies the saved volumes from PlayerPrefs. Any later copy destroys itself. Callers choose a
 * track or effect by enum value, and a coroutine can fade a music track out and back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Контроллер звуков
/// </summary>
public class SoundsController : MonoBehaviour
{
    public static SoundsController instance;

    public enum EMusicType
    {
        Main,
        Game
    }

    public enum ESoundType
    {
        CardTake,
        CardPut,
        DeckShuffle,
        BoosterHelp,
        BoosterShuflle,
        BoosterUndo,
        LevelComplete
    }

    [SerializeField]
    private GameObject musicsGO;

    [SerializeField]
    private GameObject soundsGO;

    [SerializeField]
    private AudioSource[] musics;

    [SerializeField]
    private AudioSource[] sounds;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            // These lookups replace any arrays set in the inspector. Each enum value is used
            // directly as an index, so the children must be in enum order: LevelComplete (6) plays
            // the seventh sound source.
            musics = musicsGO.GetComponentsInChildren<AudioSource>();
            sounds = soundsGO.GetComponentsInChildren<AudioSource>();

            SetVolumeMusic(PlayerPrefs.GetFloat("musicVolume", 1));
            SetVolumeSounds(PlayerPrefs.GetFloat("soundsVolume", 1));
        }
        else
        {
            // DestroyImmediate removes a duplicate at once, so the first instance stays the only
            // one in use.
            DestroyImmediate(gameObject);
        }
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void PlayMusic(EMusicType type)
    {
        musics[(int)type].Play();
    }

    public void StopMusic(EMusicType type)
    {
        musics[(int)type].Stop();
    }

    public void PlaySound(ESoundType type)
    {
        sounds[(int)type].Play();
    }

    public void SetVolumeMusic(float volume)
    {
        foreach(AudioSource source in musics)
        {
            source.volume = volume;
        }
    }

    public void SetVolumeSounds(float volume)
    {
        foreach (AudioSource source in sounds)
        {
            source.volume = volume;
        }
    }

    public void AnimationVolumeMusic(EMusicType type, int direction, float time)
    {
        StartCoroutine (WaitAnimationVolumeMusic(type, direction, time));
    }

    /// <summary>
    /// A fade-in adds 0.01 per frame up to the saved music volume. A fade-out subtracts 0.02 per
    /// frame down to 0, so going from 1 to 0 takes about 50 frames. After either fade the coroutine
    /// waits the given number of seconds.
    /// </summary>
    private IEnumerator WaitAnimationVolumeMusic(EMusicType type, int direction, float time)
    {
        float maxVolume = PlayerPrefs.GetFloat("musicVolume", 1);
        float minVolume = 0;
        if (direction > 0)
        {
            while(musics[(int)type].volume < maxVolume)
            {
                musics[(int)type].volume += 0.01f;
                yield return new WaitForEndOfFrame();
            }
            // The last step can overshoot the target, so the volume is set to the exact value
            // afterwards.
            musics[(int)type].volume = maxVolume;
        }
        else
        {
            while (musics[(int)type].volume > minVolume)
            {
                musics[(int)type].volume -= 0.02f;
                yield return new WaitForEndOfFrame();
            }
            musics[(int)type].volume = minVolume;
        }

        yield return new WaitForSeconds(time);

        // Only a direction of exactly -1 starts the fade back in, with no extra wait. Other
        // negative directions leave the track silent.
        if(direction == -1)
        {
            StartCoroutine(WaitAnimationVolumeMusic(type, 1, 0));
        }
    }

}
