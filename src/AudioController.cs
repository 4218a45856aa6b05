/*
 * Plays named sound effects through one AudioSource that is created on first use. Each clip is
 * loaded from Resources/Audios the first time its name is asked for and then cached in _clipMap.
 * Nothing plays while sound is off.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioController
{
    private static AudioSource _source;

    public static AudioSource source
    {
        get
        {
            if (_source == null)
            {
                _source = new GameObject("AudioSource").AddComponent<AudioSource>();
            }

            return _source;
        }
    }

    private static Dictionary<string, AudioClip> _clipMap = new Dictionary<string, AudioClip>();

    public static void Play(string name, float volume = 1f)
    {
        if (!GameController.isSoundOn)
        {
            return;
        }

        if (!_clipMap.ContainsKey(name)) {
            var clip = Resources.Load<AudioClip>("Audios/" + name);
            if (clip != null) {
                _clipMap.Add(name, clip);
            } else {
                return;
            }
        }

        // Volume is set on the shared source, so it stays in effect for later shots until another
        // Play changes it.
        source.volume = volume;
        source.PlayOneShot(_clipMap[name]);
    }
}
