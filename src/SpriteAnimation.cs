/*
 * Plays frame animations on the Image of its own object. Play picks a named SpriteSequence, stops
 * any running coroutine and starts one that sets a sprite, waits one frame period, and advances
 * the index by the play mode. Loop wraps, PingPong bounces, Clamp stops on the last frame, and
 * Once hides the image and raises onCompleted. With auto play on, enabling the object starts the
 * first sequence in the serialized mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpriteAnimation : MonoBehaviour
{

    public enum PlayMode
    {
        Loop,
        Clamp,
        Once,
        PingPong,
    }

    SpriteSequence _currentSeq;
    int _spriteIndex;

    [SerializeField]
    List<SpriteSequence> _sequences = new List<SpriteSequence>();

    [SerializeField]
    int _frameCountPerSeconds = 1;

    [SerializeField]
    bool _autoPlay;

    [SerializeField]
    PlayMode _playMode;

    public UnityEvent onCompleted;

    Coroutine _updateCoroutine;

    void OnEnable()
    {
        if (_autoPlay)
        {
            if (SequenceCount > 0)
            {
                Play(_sequences[0].name, _playMode);
            }
        }
    }

    public int SequenceCount
    {
        get
        {
            return _sequences.Count;
        }
    }

    public SpriteSequence FindSequence(string seqName)
    {
        for (int i = 0; i < _sequences.Count; i++)
        {
            if (_sequences[i].name == seqName)
            {
                return _sequences[i];
            }
        }
        return null;
    }

    public void PlayLoop(string seqName)
    {
        Play(seqName, PlayMode.Loop);
    }

    public void Play(string seqName, PlayMode mode, bool resize = false)
    {
        Debug.Log( "Play" );
        image.enabled = true;
        _playMode = mode;
        _currentSeq = FindSequence(seqName);
        if (_currentSeq == null)
        {
            Debug.LogError("Can not find sequence by name = " + seqName);
            return;
        }
        // Stopping before starting keeps only one coroutine writing to the image.
        Stop();

        _spriteIndex = 0;
        _pingPongStep = 1;
        _updateCoroutine = StartCoroutine(_Update());
        if (resize)
        {
            // StartCoroutine runs up to the first yield at once, so the first frame is already set
            // when the native size is taken.
            image.SetNativeSize();
        }

    }

    new Image _image;

    Image image
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    public void Stop()
    {
        if (_updateCoroutine == null)
        {
            return;
        }
        StopCoroutine(_updateCoroutine);
        _updateCoroutine = null;
    }

    public int frameCountPerSeconds
    {
        get
        {
            return _frameCountPerSeconds;
        }
        set
        {
            _frameCountPerSeconds = value;
            // Clearing the cached wait makes the next frame build one for the new rate; values of
            // zero or below become 1.
            _waitForSeconds = null;
            if (_frameCountPerSeconds <= 0)
            {
                _frameCountPerSeconds = 1;
            }
        }
    }

    WaitForSeconds _waitForSeconds;

    int _pingPongStep = 1;


    IEnumerator _Update()
    {
        while (true)
        {
            image.sprite = _currentSeq[_spriteIndex];

            if (_waitForSeconds == null)
            {
                // At 12 frames per second each wait is 1/12 ≈ 0.083 s.
                _waitForSeconds = new WaitForSeconds(1f / _frameCountPerSeconds);
            }

            yield return _waitForSeconds;

            if (_playMode == PlayMode.PingPong)
            {
                _spriteIndex = _spriteIndex + _pingPongStep;
                // With four frames the index runs 0,1,2,3,2,1,0,1 and so on, the step flipping at
                // each end.
                if (_pingPongStep == 1 && _spriteIndex == _currentSeq.Count - 1)
                {
                    _pingPongStep = -1;
                }
                else if (_pingPongStep == -1 && _spriteIndex == 0)
                {
                    _pingPongStep = 1;
                }
            }
            else
            {

                _spriteIndex = (_spriteIndex + 1) % _currentSeq.Count;

                //单次播放到最后（直接In用,DOUI用这个）
                if (_playMode == PlayMode.Once && _spriteIndex == 0)
                {
                    // The wrap to 0 means the last frame has already shown for a full period; Stop
                    // clears the handle, and break ends this coroutine.
                    image.enabled = false;
                    Stop();
                    if (onCompleted != null)
                        onCompleted.Invoke();
                    break;
                }

                //单次播放到最后(default mortal kombat)
                if (_playMode == PlayMode.Clamp && _spriteIndex == 0)
                {
                    // Leaves the last sprite on the image, for example frame 2 of three, with
                    // _updateCoroutine still set.
                    break;
                }
            }

            
        }



    }
}
