/*
 * Plays the game's music and sound effects by name and keeps the music and sound switches that
 * the options and pause screens toggle and the profile saves. There is no audio device here, so
 * nothing is heard: a played effect is an AudioSource with no clip, which callers may stop.
 * Turning music off stops the current track; turning it on restarts the last one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	// Saved in the profile as "Music" and "Sound".
	public static bool _enableBGM = true;
	public static bool _enableSFX = true;

	private static SoundManager _instance = null;

	private string _currentBGM = string.Empty;
	private bool _bgmPlaying = false;
	private Dictionary<string, AudioSource> _playingEffects = new Dictionary<string, AudioSource>();

	public static SoundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("SoundManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<SoundManager>();
				}
			}
			return _instance;
		}
	}

	public bool EnableBGM
	{
		get { return _enableBGM; }
		set
		{
			_enableBGM = value;
			if (!value)
			{
				_bgmPlaying = false;
			}
			else if (_currentBGM != string.Empty)
			{
				_bgmPlaying = true;
			}
		}
	}

	public bool EnableSFX
	{
		get { return _enableSFX; }
		set { _enableSFX = value; }
	}

	public string CurrentBGM
	{
		get { return _bgmPlaying ? _currentBGM : string.Empty; }
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void PlayBGM(string name, float volume)
	{
		_currentBGM = name;
		_bgmPlaying = _enableBGM;
	}

	/// <summary>
	/// Fades the music out over fadeTime; with no audio the track simply ends.
	/// </summary>
	public void StopBGM(float fadeTime)
	{
		_bgmPlaying = false;
		_currentBGM = string.Empty;
	}

	public AudioSource PlaySoundEffect(string name)
	{
		return PlaySoundEffect(name, false);
	}

	public AudioSource PlaySoundEffect(string name, bool loop)
	{
		if (!_enableSFX)
		{
			return null;
		}
		AudioSource source;
		if (!_playingEffects.TryGetValue(name, out source) || source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			_playingEffects[name] = source;
		}
		return source;
	}

	public void StopSoundEffect(string name)
	{
		AudioSource source;
		if (_playingEffects.TryGetValue(name, out source) && source != null)
		{
			source.Stop();
		}
	}

	/// <summary>
	/// Drops the effect sources kept for replay, as scene changes do with loaded clips.
	/// </summary>
	public void ClearSoundClipResource()
	{
		foreach (AudioSource source in _playingEffects.Values)
		{
			if (source != null)
			{
				Destroy(source);
			}
		}
		_playingEffects.Clear();
	}
}
