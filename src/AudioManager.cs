/*
 * Plays one-shot sound effects on one shared source and music on another. Both sources are created
 * on first use and kept across scenes, with their on/off state saved in PlayerPrefs. Clips come
 * from Resources and are cached by name.
 */
using UAnimation;
using UnityEngine;
using System.Collections.Generic;

public class AudioManager
{
	public static string defaultFolder;
	static AudioSource _audioSource;
	static AudioSource _musicSource;
	static Dictionary<string, AudioClip> _clips;

	static AudioManager()
	{
		_clips = new Dictionary<string, AudioClip>();
	}

	public static AudioSource audioSource
	{
		get
		{
			if (_audioSource == null)
			{
				_audioSource = new GameObject("SoundSource").AddComponent<AudioSource>();
				// A missing key defaults to 1, so sound starts on for a new install; off means the
				// source component is disabled.
				_audioSource.enabled = PlayerPrefs.GetInt("audiomanager_sound_on", 1) == 1;
                Object.DontDestroyOnLoad(_audioSource.gameObject);
			}
			return _audioSource;
		}
	}

	public static AudioSource musicSource
	{
		get
		{
			if (_musicSource == null)
			{
				_musicSource = new GameObject("MusicSource").AddComponent<AudioSource>();
				_musicSource.enabled = PlayerPrefs.GetInt("audiomanager_music_on", 1) == 1;
                Object.DontDestroyOnLoad(_musicSource.gameObject);
			}
			return _musicSource;
		}
	}

	public static bool isMusicOn
	{
		get
		{
			return musicSource.enabled;
		}

		set
		{
			musicSource.enabled = value;
			// The saved flag is what the source reads when it is next created.
			PlayerPrefs.SetInt("audiomanager_music_on", value ? 1 : 0);
		}
	}

	public static bool isSoundOn
	{
		get
		{
			return audioSource.enabled;
		}

		set
		{
			audioSource.enabled = value;
			PlayerPrefs.SetInt("audiomanager_sound_on", value ? 1 : 0);
		}
	}

	public static void PlayMusic(string name, bool loop = true)
	{
		musicSource.clip = LoadClip(name);
		musicSource.loop = loop;
		musicSource.Play();
	}

	public static void PlayMusicAt(GameObject go, string name, bool loop = true)
	{
		var source = go.GetComponent<AudioSource>();
		if (source == null)
		{
			source = go.AddComponent<AudioSource>();
		}
		source.clip = LoadClip(name);
		source.loop = loop;
		source.Play();
	}

	public static AudioClip LoadClip(string name)
	{
		// Null clips are cached too, so a missing clip is logged once and not loaded again.
		if (!_clips.ContainsKey(name))
		{
			var path = name;
			if (defaultFolder != null)
			{
				// With defaultFolder "Sfx" and name "click", the Resources path is "Sfx/click";
				// the cache key stays "click".
				path = defaultFolder + "/" + name;
			}
			var clip = Resources.Load<AudioClip>(path);
			if (clip == null)
			{
				Debug.LogError("can not load audioclip at: " + path);
			}
			_clips.Add(name, clip);
		}
		return _clips[name];
	}

	public static void Play(string name, float volume = 1f)
	{
		// Checking the flag first means no clip load or volume change happens while sound is off.
		if (!isSoundOn)
		{
			return;
		}

		audioSource.volume = volume;
		audioSource.PlayOneShot(LoadClip(name));
	}

	public static Tween FadeMusicVolumTo(float targetVolumn, float duration = 1f)
	{
		// Starts at the current music volume and writes each value the tween reports back into the
		// music source.
		return Tween.Make(musicSource.gameObject, true).ValueTo(musicSource.volume, targetVolumn, (volume) =>
		{
			musicSource.volume = volume;
		}).Duration(duration).Go();
	}
}
