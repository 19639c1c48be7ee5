/*
 * Plays the game's sound effects and music by name through AudioManager. Clips load from
 * Resources: "Sounds/SE/<name>" and "Sounds/BGM/<name>". SE plays a sound once, NSE plays one that
 * can loop and be stopped, BGM switches the music. The volumes scale what is played from then on
 * and what is playing now, and are kept in PlayerPrefs across runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Beltelio.Singleton<SoundManager>
{
	const string SEPath = "Sounds/SE/";
	const string BGMPath = "Sounds/BGM/";

	private Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
	private string _currentBGM = string.Empty;
	private float _bgmVolume = 1f;
	private float _seVolume = 1f;

	public override void Init()
	{
		_bgmVolume = PlayerPrefs.GetFloat("BGMVolume", 1f);
		_seVolume = PlayerPrefs.GetFloat("SEVolume", 1f);
	}

	public float BGMVolume
	{
		get { return _bgmVolume; }
		set
		{
			_bgmVolume = value;
			AudioManager.SetAudioMusicVolume(value);
			PlayerPrefs.SetFloat("BGMVolume", value);
			Debug.Log("[Sound] BGM volume " + value);
		}
	}

	public float SEVolume
	{
		get { return _seVolume; }
		set
		{
			_seVolume = value;
			AudioManager.SetAudioSoundVolume(value);
			PlayerPrefs.SetFloat("SEVolume", value);
			Debug.Log("[Sound] SE volume " + value);
		}
	}

	public void SE(string name)
	{
		SE(name, 1f);
	}

	public void SE(string name, float volume)
	{
		AudioClip clip = Load(SEPath + name);
		if (clip != null)
		{
			AudioManager.PlayOneShot(clip, transform, volume * _seVolume);
		}
	}

	public void NSE(string name, float volume, bool loop)
	{
		AudioClip clip = Load(SEPath + name);
		if (clip != null)
		{
			AudioManager.Play(clip, transform, volume * _seVolume, loop);
		}
	}

	public void Stop(string name)
	{
		AudioClip clip = Load(SEPath + name);
		if (clip != null)
		{
			AudioManager.Stop(clip);
		}
	}

	/// <summary>
	/// With isReset false, the music already chosen goes on (or resumes) instead of restarting.
	/// </summary>
	public void BGM(string name, bool isReset)
	{
		if (!isReset && name == _currentBGM && AudioManager.ResumeBGM())
		{
			return;
		}

		AudioClip clip = Load(BGMPath + name);
		if (clip != null)
		{
			_currentBGM = name;
			AudioManager.PlayBGM(clip, _bgmVolume);
			Debug.Log(string.Format("[Sound] BGM {0} at volume {1}", name, _bgmVolume));
		}
	}

	public void StopBGM()
	{
		AudioManager.StopBGM();
	}

	public void PauseBGM()
	{
		AudioManager.PauseBGM();
	}

	/// <summary>
	/// Lets go of every audio source; the next sound or music starts afresh.
	/// </summary>
	public void Format()
	{
		AudioManager.Format();
		_currentBGM = string.Empty;
	}

	private AudioClip Load(string path)
	{
		AudioClip clip;
		if (!_clips.TryGetValue(path, out clip))
		{
			clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			if (clip == null)
			{
				Debug.LogWarning("Sound not found: " + path);
			}
			_clips[path] = clip;
		}
		return clip;
	}
}
