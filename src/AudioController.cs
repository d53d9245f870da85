/*
 * Central audio player that survives scene loads. The first instance claims the static Instance
 * and adds one looping music AudioSource to its own object. Effect requests from other scripts go
 * through PlayOneShotSoundEffect, which reuses an idle pooled source or adds a new one, up to ten.
 * Music volume is set on the music source directly, while effect volume goes through the global
 * AudioListener volume, which the music source is set to ignore. MuteAudioSource runs a coroutine
 * on this object that fades the music out and then switches tracks, so the fade continues while a
 * new scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(AudioListener))]
public class AudioController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake. Any later copy destroys its whole game object, so only
    /// one controller persists across scenes.
    /// </summary>
    public static AudioController Instance;

    private float _waitTimeSinceLevelLoad;

    private AudioListener _audioListener;
    /// <summary>
    /// Created at runtime on the listener's object. PlayMusic makes it ignore AudioListener.volume,
    /// so the effects volume setting never changes the music.
    /// </summary>
    private AudioSource _backgroundMusicAudioSource;

    [SerializeField] private AudioClip[] _backgroundMusic;

    [SerializeField] private AudioClip _buttonClickSoundEffect;
    [SerializeField] private AudioClip _pickupSoundEffect;
    [SerializeField] private AudioClip _startingSoundEffect;
    [SerializeField] private AudioClip _endCountdownEffect;
    
    [SerializeField] private AudioClip _lostEnemyHit;
    [SerializeField] private AudioClip _lostSelfHit;
    [SerializeField] private AudioClip _lostTimeOut;

    /// <summary>
    /// Pool of effect sources, grown on demand up to ten and reused once they go quiet.
    /// </summary>
    private readonly List<AudioSource> _soundEffectsAudioSourceList = new List<AudioSource>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            //lets make this instance persitant it only exists one scene by default
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
            // Returning here stops the duplicate from adding sources or restarting music that the
            // surviving instance is already playing.
            return;
        }

        _audioListener = GetComponent<AudioListener>();

        //initialize the default audios sources
        InitializeBackgroundMusicAudioSource();

        //start the game with background music
        if (!IsBackgroundMusicPlaying())
        {
            // Track 0 plays at startup. Levels later pick track buildIndex - 1.
            PlayBackgroundMusic(0);
        }
    }

    private void Start()
    {
    }

    public void PlayBackgroundMusic(int index)
    {
        // The index must lie within _backgroundMusic.
        PlayMusic(_backgroundMusic[index]);
    }

    public void PlayButtonClickSoundEffect()
    {
        PlayOneShotSoundEffect(_buttonClickSoundEffect);
    }
    
    public void PlayPickupSoundEffect()
    {
        PlayOneShotSoundEffect(_pickupSoundEffect);
    }
    
    public void PlayStartingSoundEffect()
    {
        PlayOneShotSoundEffect(_startingSoundEffect);
    }
    
    public void PlayCountdownBeepEffect()
    {
        PlayOneShotSoundEffect(_endCountdownEffect);
    }
    
    public void PlayLostEnemyHit()
    {
        PlayOneShotSoundEffect(_lostEnemyHit);
    }
    
    public void PlayLostSelfHit()
    {
        PlayOneShotSoundEffect(_lostSelfHit);
    }
    
    public void PlayLostTimeOut()
    {
        PlayOneShotSoundEffect(_lostTimeOut);
    }

    public void SetBackgroundMusicVolume(float volume)
    {
        // The volume only takes effect once PlayMusic has set ignoreListenerVolume. Before the
        // first track starts, the call does nothing.
        if (_backgroundMusicAudioSource.ignoreListenerVolume)
            _backgroundMusicAudioSource.volume = volume;
    }

    public void SetSoundEffectsVolume(float volume)
    {
        // This global volume scales every source that does not ignore the listener, which means
        // all the pooled effect sources but not the music.
        AudioListener.volume = volume; //redirect to the listener
    }

    public bool IsBackgroundMusicPlaying()
    {
        if (_backgroundMusicAudioSource.isPlaying) return true;

        return false;
    }

    private void InitializeBackgroundMusicAudioSource()
    {
        _backgroundMusicAudioSource = _audioListener.gameObject.AddComponent<AudioSource>();
    }

    private void PlayMusic(AudioClip playAudioClip)
    {
        // Stopping first means that asking for the current clip restarts it from the beginning,
        // and the block below then always runs.
        if (_backgroundMusicAudioSource.isPlaying)
        {
            _backgroundMusicAudioSource.Stop();
        }

        if (!_backgroundMusicAudioSource.isPlaying)
        {
            _backgroundMusicAudioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            _backgroundMusicAudioSource.loop = true;

            _backgroundMusicAudioSource.clip = playAudioClip;

            // This lets the music volume be controlled apart from AudioListener.volume, which
            // SetSoundEffectsVolume uses for effects.
            _backgroundMusicAudioSource.ignoreListenerVolume = true;

            _backgroundMusicAudioSource.playOnAwake = false;

            _backgroundMusicAudioSource.Play();
        }
    }

    private void PlayOneShotSoundEffect(AudioClip playAudioClip)
    {
        //dont play sound effect when restarting the game
        if (Time.timeSinceLevelLoad < _waitTimeSinceLevelLoad)
        {
            return;
        }

        var result = false;

        if (_soundEffectsAudioSourceList.Count > 0)
        {
            // is any of the audio sources in audiosourcelist available
            for (var i = 0; i < _soundEffectsAudioSourceList.Count; i++)
            {
                // The first idle source wins. A source still playing an earlier one-shot is
                // skipped, so overlapping effects each get their own source.
                if (!_soundEffectsAudioSourceList[i].isPlaying)
                {
                    _soundEffectsAudioSourceList[i].PlayOneShot(playAudioClip);
                    result = true;
                    break;
                }
            }
        }

        //if there's no single audio source available, make a new one
        if (result == false && _soundEffectsAudioSourceList.Count < 10)
        {
            // Reached only when no pooled source was idle. Once ten exist and all are busy, the
            // effect is dropped without a sound.
            var generatedPlayerObject = _audioListener.gameObject.AddComponent<AudioSource>();
            generatedPlayerObject.rolloffMode = AudioRolloffMode.Logarithmic;
            generatedPlayerObject.playOnAwake = false;

            generatedPlayerObject.PlayOneShot(playAudioClip);

            //update the sfx count
            _soundEffectsAudioSourceList.Add(generatedPlayerObject);
        }
    }

    public void MuteAudioSource( float time, int index)
    {
        StartCoroutine(AudioSourceMuteAmbient( time, index));
    }

    private IEnumerator AudioSourceMuteAmbient( float time, int index)
    {
        float timeElapsed = 0;
        // The starting volume is saved so it can be restored after the fade.
        float volume = _backgroundMusicAudioSource.volume;
        while (timeElapsed < time)
        {
            timeElapsed += Time.unscaledDeltaTime;
            // Each frame lerps from the already reduced volume toward zero by a growing fraction,
            // so the fade speeds up. With time 0.3, after 0.1 s the volume is cut by a third of
            // what is left, and it reaches zero once elapsed time hits 0.3. Unscaled time keeps it
            // running while paused.
            _backgroundMusicAudioSource.volume = Mathf.Lerp(_backgroundMusicAudioSource.volume, 0, timeElapsed / time);
            yield return null;
        }
        
        // The saved volume is restored before the next track starts, so the new track plays at the
        // user's chosen level rather than silent.
        _backgroundMusicAudioSource.volume = volume;
        PlayBackgroundMusic(index);
    }
}
