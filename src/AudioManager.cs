/*
 * Keeps a set of audio sources for background music, created in Awake, kept across scene loads and
 * reached through a static instance. Only the first source plays clips, while stopping halts every
 * source. Playback requests are skipped while the global sound setting is off.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioClip[] Music;

    private static AudioManager _instance = null;
    private List<AudioSource> MusicSources;
    public int NumMusicSources = 2;

    private void Awake()
    {
        MusicSources = new List<AudioSource>();
        for (int i = 0; i < NumMusicSources; ++i)
        {
            AudioSource asrc = gameObject.AddComponent<AudioSource>();
            MusicSources.Add(asrc);
        }

        DontDestroyOnLoad(gameObject);
        // Each Awake overwrites the instance, so the most recently woken manager is the one
        // returned.
        _instance = this;
    }

    public static AudioManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public void PlayMusic(int musicIndex, bool loop = true)
    {
        if (!GlobalVars.Instance.soundsOn)
        {
            return;
        }

        // Out-of-range indices are ignored, so any music already playing keeps playing.
        if (musicIndex >= 0 && musicIndex < Music.Length)
        {
            StopMusic();
            MusicSources[0].clip = Music[musicIndex];
            MusicSources[0].loop = loop;
            MusicSources[0].Play();
        }
    }

    public void StopMusic()
    {
        for (int i = 0; i < MusicSources.Count; ++i)
        {
            if (MusicSources[i].isPlaying)
            {
                MusicSources[i].Stop();
            }
        }
    }

    public bool IsMusicPlaying(int musicIndex)
    {
        if (MusicSources[0].isPlaying && MusicSources[0].clip == Music[musicIndex])
        {
            return true;
        }
        return false;
    }

    public AudioSource GetMusicSource(int source)
    {
        // Returns null for any index outside the sources created in Awake.
        if (source >= 0 && source < MusicSources.Count)
        {
            return MusicSources[source];
        }
        return null;
    }


}
