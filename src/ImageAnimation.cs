/*
 * Cycles the sprites list through the Image on this object. A coroutine starts each time the
 * component is enabled, and each sprite gets an equal share of timePerLoop. An empty list just
 * waits one frame at a time.
 */
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImageAnimation : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();
    public float timePerLoop = 1;

    private int _index = 0;

    public Image image => GetComponent<Image>();

    private void OnEnable()
    {
        StartCoroutine(RunAnimation());
    }

    private IEnumerator RunAnimation()
    {
        while (true)
        {
            if (sprites.Count == 0)
            {
                yield return null;
                continue;
            }
            // The index is re-checked here because the list may have shrunk during the wait.
            if (_index >= sprites.Count)
            {
                _index = 0;
            }
            image.sprite = sprites[_index];
            // With timePerLoop 1 and four sprites, each sprite shows for 0.25 seconds.
            yield return new WaitForSeconds(timePerLoop / sprites.Count);
            _index++;
            if (_index >= sprites.Count)
            {
                _index = 0;
            }
        }
    }
}
