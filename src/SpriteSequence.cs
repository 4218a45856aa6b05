/*
 * Ordered list of sprites saved as an asset. AddSprites appends to the end, and the indexer reads
 * by frame position, throwing when out of range.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteSequence : ScriptableObject
{
    [SerializeField]
    List<Sprite> _sprites = new List<Sprite>();

    public void AddSprites( List<Sprite> sprites )
    {
        _sprites.AddRange( sprites );
    }

    public int Count
    {
        get
        {
            return _sprites.Count;
        }
    }

    public Sprite this[int index]
    {
        get
        {
            return _sprites[index];
        }
    }

}
