/*
 * Plays effects and music through AudioSource components added lazily to the main camera's
 * GameObject, one per clip name. They are kept in two static maps, so a clip name reuses its
 * source after its first play. The music side also records the last started track, and the stop,
 * pause and resume calls act on that track alone. Init and Format destroy the created sources and
 * empty both maps; InitSE does so for effects only.
 */
using System.Collections.Generic;
using UnityEngine;


public class AudioManager : Object
{
	/// <summary>
	/// These are initial dictionary capacities only, not caps: a 101st distinct effect clip still
	/// gets its own source.
	/// </summary>
	private const int MAX_SUPPORT_SE = 100;
	private const int MAX_SUPPORT_BGM = 2;

	private static Dictionary<string, AudioSource> _audioSounds = new Dictionary<string, AudioSource>(MAX_SUPPORT_SE);
	/// <summary>
	/// Init and Format do not clear this. After them the map checks fail, so the BGM controls do
	/// nothing and ResumeBGM returns false.
	/// </summary>
	private static string _currentBGM = string.Empty;
	private static Dictionary<string, AudioSource> _audioMusics = new Dictionary<string, AudioSource>(MAX_SUPPORT_BGM);

    public static void PlayOneShot(AudioClip clip, Transform emitter)
    {
        // Exceptions from the four-argument overload, such as when no main camera exists, are
        // swallowed only in this overload.
        try
        {
            PlayOneShot(clip, emitter, 1, 1);
        }
        catch
        {
        }
    }

    public static void PlayOneShot(AudioClip clip, Transform emitter, float volume)
    {
        PlayOneShot(clip, emitter, volume, 1);
    }

    public static void Play(AudioClip clip, Transform emitter, float volume)
    {
        Play(clip, emitter, volume, 1, false);
    }

    public static void Play(AudioClip clip, Transform emitter, float volume, bool loop)
    {
        Play(clip, emitter, volume, 1, loop);
    }


	public static void Init()
	{
		foreach (KeyValuePair<string, AudioSource> item in _audioSounds)
		{
			if (item.Value != null)
			{
				Destroy(item.Value);
			}
		}
		_audioSounds.Clear();
		foreach (KeyValuePair<string, AudioSource> item in _audioMusics)
		{
			if (item.Value != null)
			{
				Destroy(item.Value);
			}
		}
		_audioMusics.Clear();
	}

    public static void InitSE()
    {
        foreach (KeyValuePair<string, AudioSource> item in _audioSounds)
        {
            if (item.Value != null)
            {
                Destroy(item.Value);
            }
        }
        _audioSounds.Clear();
    }


	public static void Format()
	{
		foreach (KeyValuePair<string, AudioSource> item in _audioSounds)
		{
			if (item.Value != null)
			{
				Destroy(item.Value);
			}
		}
		_audioSounds.Clear();
		foreach (KeyValuePair<string, AudioSource> item in _audioMusics)
		{
			if (item.Value != null)
			{
				Destroy(item.Value);
			}
		}
		_audioMusics.Clear();
	}


    public static void PlayOneShot(AudioClip clip, Transform emitter, float volume , float pitch)
    {
		if (!_audioSounds.ContainsKey(clip.name))
		{
			// Volume and pitch are set again on the clip's shared source on every call.
			_audioSounds.Add(clip.name, Camera.main.gameObject.AddComponent<AudioSource>());
		}
		_audioSounds[clip.name].volume = volume;
		_audioSounds[clip.name].pitch = pitch;
		_audioSounds[clip.name].PlayOneShot(clip);
	}

    public static void Play(AudioClip clip, Transform emitter, float volume, float pitch, bool loop)
    {
        if (!_audioSounds.ContainsKey(clip.name))
        {
            _audioSounds.Add(clip.name, Camera.main.gameObject.AddComponent<AudioSource>());
        }

		_audioSounds[clip.name].volume = volume;
		_audioSounds[clip.name].pitch = pitch;
		_audioSounds[clip.name].loop = loop;
		// Calling Play on a source that is already playing restarts it from the beginning.
		_audioSounds[clip.name].clip = clip;
        _audioSounds[clip.name].Play();
    }


	public static void Stop(AudioClip clip)
	{
		// An unknown or idle name is a no-op.
		if (_audioSounds.ContainsKey(clip.name))
		{
			if (_audioSounds[clip.name].isPlaying)
			{
				_audioSounds[clip.name].Stop();
			}
		}
	}


    public static void PlayBGM(AudioClip clip, float volume = 1)
    {

		if (!_audioMusics.ContainsKey(clip.name))
        {
            _audioMusics.Add(clip.name, Camera.main.gameObject.AddComponent<AudioSource>());
		}
		// Requesting the current track again, e.g. "A" while "A" plays, stops it and restarts it
		// from the start.
		if (_currentBGM != string.Empty && _audioMusics.ContainsKey(_currentBGM))
		{
			_audioMusics[_currentBGM].Stop();
		}
		_currentBGM = clip.name;
		_audioMusics[_currentBGM].clip = clip;
		_audioMusics[_currentBGM].volume = volume;
		_audioMusics[_currentBGM].loop = true;
		_audioMusics[_currentBGM].Play();
	}
	
	public static void SetAudioMusicVolume(float volume)
	{
		// This reaches every registered music source, playing or not, until PlayBGM sets the
		// started track's volume from its own argument.
		foreach(var a in _audioMusics)
		{
			a.Value.volume = volume;
		}
	}
	
	public static void SetAudioSoundVolume(float volume)
	{
		foreach(var a in _audioSounds)
		{
			a.Value.volume = volume;
		}
	}
	

	public static void StopBGM()
	{
		if (_currentBGM != string.Empty && _audioMusics.ContainsKey(_currentBGM) && _audioMusics[_currentBGM].isPlaying)
		{
			_audioMusics[_currentBGM].Stop();
		}
	}


	public static void StopAllBGM()
	{
		foreach(var s in _audioMusics.Values)
		{
			if(s.isPlaying)
			{
				s.Stop();
			}
		}
	}


	public static void PauseBGM()
	{
		if (_currentBGM != string.Empty && _audioMusics.ContainsKey(_currentBGM) && _audioMusics[_currentBGM].isPlaying)
		{
			_audioMusics[_currentBGM].Pause();
		}
	}


	public static bool ResumeBGM()
	{
		// Returns true whenever the current track is registered, even if it was already playing.
		if (_currentBGM != string.Empty && _audioMusics.ContainsKey(_currentBGM))
		{
			if (!_audioMusics[_currentBGM].isPlaying)
			{
				_audioMusics[_currentBGM].Play();
			}
			return true;
		}
		return false;
	}
}
