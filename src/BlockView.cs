/*
 * Draws one puzzle piece on the board and animates its moves. Bind attaches a Character, then
 * places and sizes the image in grid units of BlockSize pixels. Move asks the Character to update
 * the shared map and, if it succeeds, queues the new grid cell. The _Update coroutine, started in
 * OnEnable, tweens to those cells one at a time, while offset lets drag code shift the image away
 * from its grid spot for the moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UAnimation;

public class BlockView : MonoBehaviour
{
    /// <summary>
    /// Pixel length of one grid cell; grid positions and sizes are multiplied by this.
    /// </summary>
    public const int BlockSize = 220;

    static Color[] _colors = new Color[]
    {
        Color.red,
        Color.green,
        Color.blue,
        Color.yellow,
        Color.cyan,
        Color.white,
        Color.grey,
    };

    private Character _character;

    public Character character {
        get {
            return _character;
        }
    }

    private Image _image;

    private Point2 _size;

    /// <summary>
    /// Grid cells still to animate to, oldest first; Move adds to it and _Update takes from it.
    /// </summary>
    private List<Point2> _targetPositionList = new List<Point2>();

    public void Bind(Character c)
    {
        _character = c;
        position = c.position;
        size = c.size;
    }

    void OnEnable()
    {
        StartCoroutine(_Update());
    }

    public bool CanMove(Direction dir)
    {
        switch (dir)
        {
            case Direction.Down:
                return _character.canMoveDown;
            case Direction.Up:
                return _character.canMoveUp;
            case Direction.Left:
                return _character.canMoveLeft;
            case Direction.Right:
                return _character.canMoveRight;
        }

        return false;
    }

    static string folder = "Assets/Images/avatar_v2/";

    /// <summary>
    /// For ID below 6, the sprite name gets "h_" for wide blocks, "v_" for tall ones and nothing
    /// for square ones; for example, a 2x1 piece with ID 4 loads "avatar_h_4.jpg". Higher IDs use
    /// the soilderID sprite instead. It reads size, so it must run after Bind.
    /// </summary>
    public void SetAvatarID(int ID, int soilderID)
    {
        if (ID < 6) {
            var resPath = "avatar_";
            if (size.x > size.y)
            {
                resPath = resPath + "h_";
            } else if (size.x < size.y)
            {
                resPath = resPath + "v_";
            }
            image.sprite = UAssets.LoadAsset<Sprite>(folder + resPath + ID + ".jpg");
        } else {
            image.sprite = UAssets.LoadAsset<Sprite>(folder + "avatar_s_" + soilderID + ".jpg");
        }
    }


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

    public Point2 size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
            // Shrinks each axis by 5 pixels so neighbouring blocks show a gap; for example, a 1x2
            // block becomes 215 by 435.
            image.rectTransform.sizeDelta = new Vector2(BlockSize * value.x, BlockSize * value.y) - new Vector2(5f, 5f);
        }
    }

    public Point2 position
    {
        get
        {
            return _character.position;
        }
        // The setter only moves the image; the grid position lives in the Character, so the value
        // is not stored here.
        private set
        {
            (transform as RectTransform).anchoredPosition = new Vector2(value.x * BlockSize, value.y * BlockSize);
        }
    }

    public Vector2 pixelPosition
    {
        get
        {
            return new Vector2(
                position.x * BlockSize,
                position.y * BlockSize
                );
        }
    }

    /// <summary>
    /// Places the image at the Character's grid pixel position plus the given pixel shift; used
    /// while dragging.
    /// </summary>
    public Vector2 offset
    {
        set
        {
            (transform as RectTransform).anchoredPosition = this.pixelPosition + value;
        }
    }

    public string id
    {
        get
        {
            return _character.id;
        }
    }

    void PushMovePosition(Point2 position)
    {
        _targetPositionList.Add(position);
    }

    /// <summary>
    /// The Character changes first, so position already reports the new cell while the image is
    /// still animating toward it.
    /// </summary>
    public bool Move(Direction dir) {
        bool result = _character.Move(dir);

        if (result)
        {
            PushMovePosition(_character.position);
        }

        return result;
    }

    IEnumerator _Update()
    {
        while (true)
        {
            if (_targetPositionList.Count == 0)
            {
                yield return null;
                continue;
            }

            var position = _targetPositionList[0];

            var targetPixelPosition = new Vector2(position.x * BlockSize, position.y * BlockSize);
            _targetPositionList.RemoveAt(0);
            // Duration is 0.2 seconds per cell of distance from where the image is now; for
            // example, a 220-pixel jump takes 0.2 s and a 110-pixel leftover from a drag takes 0.1
            // s.
            var time = (targetPixelPosition - (transform as RectTransform).anchoredPosition).magnitude * 0.2f / BlockSize;
            // Zero distance would give a zero-length tween, so a small minimum duration is used
            // instead.
            if (time <= 0)
            {
                time = 0.01f;
            }

            Tween tween = Tween.Make(gameObject)
                .AnchorTo(new Vector3(targetPixelPosition.x, targetPixelPosition.y, 0f))
                .Duration(time)
                .Go();

            while (tween != null)
            {
                yield return null;
            }
        }

        

        
    }
    

    
}
