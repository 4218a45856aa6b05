/*
 * Turns pointer drags on a block into grid moves. OnBeginDrag records which directions are
 * allowed: during the tutorial only the tutorial's direction, otherwise whatever the block's
 * neighbours allow. OnDrag previews the drag by shifting the image along one axis within those
 * directions. OnEndDrag sorts the whole swipe into a direction, makes the move, records it as a
 * step and plays a sound. Dragging the "曹" block down from cell (1,0) finishes the level instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BlockViewTouch : MonoBehaviour, IPointerDownHandler,
    IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    /// <summary>
    /// Refilled with all four directions at the start of every drag; OnDrag and OnEndDrag look up
    /// keys in it, so they depend on that refill.
    /// </summary>
    private Dictionary<Direction, bool> _canMove = new Dictionary<Direction, bool>();

    public BlockView blockView
    {
        get
        {
            return GetComponent<BlockView>();
        }
    }
    public void OnPointerDown(PointerEventData evt)
    {

    }

    public void OnBeginDrag(PointerEventData data)
    {
        _canMove.Clear();

        // In the tutorial only the instructed direction is allowed, and Down also needs the board
        // to allow it.
        if (GameController.isInTutorial) {
            _canMove.Add(Direction.Left, GameController.currentTutorialDir == Direction.Left);
            _canMove.Add(Direction.Right, GameController.currentTutorialDir == Direction.Right);
            _canMove.Add(Direction.Up, GameController.currentTutorialDir == Direction.Up);
            _canMove.Add(Direction.Down, GameController.currentTutorialDir == Direction.Down && blockView.CanMove(Direction.Down));
        } else {

            _canMove.Add(Direction.Left, blockView.CanMove(Direction.Left));
            _canMove.Add(Direction.Right, blockView.CanMove(Direction.Right));
            _canMove.Add(Direction.Up, blockView.CanMove(Direction.Up));
            _canMove.Add(Direction.Down, blockView.CanMove(Direction.Down));
        }
        
    }

    bool isValid { get {
            // During the tutorial, only the tutorial's chosen character responds to drags.
            if (GameController.isInTutorial && blockView.character != GameController.currentTutorialChara)
            {
                return false;
            }

            return true;
        } }

    public void OnDrag(PointerEventData data) {

        if (!isValid) {
            return;
        }

        Vector2 p1;
        // Both the press point and the current point are converted into the parent's local space,
        // so the offset uses the same units as anchoredPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, data.pressPosition, Camera.main, out p1);
        Vector2 p2;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, data.position, Camera.main, out p2);

        Vector2 off = p2 - p1;

        if (!_canMove[Direction.Up] && off.y > 0) {
            off.y = 0;
        }

        if (!_canMove[Direction.Down] && off.y < 0)
        {
            off.y = 0;
        }

        if (!_canMove[Direction.Left] && off.x < 0) {
            off.x = 0;
        }

        if (!_canMove[Direction.Right] && off.x > 0) {
            off.x = 0;
        }

        // The offset is clamped to one cell either way, so the preview never shifts the image more
        // than one block length.
        off.y = Mathf.Min(off.y, BlockView.BlockSize);
        off.y = Mathf.Max(off.y, -BlockView.BlockSize);

        off.x = Mathf.Min(off.x, BlockView.BlockSize);
        off.x = Mathf.Max(off.x, -BlockView.BlockSize);

        // Only the larger axis is kept; for example, a drag of (150, 40) previews as (150, 0).
        if (Mathf.Abs(off.y) > Mathf.Abs(off.x))
        {
            blockView.offset = new Vector2(0f, off.y);
        } else {
            blockView.offset = new Vector2(off.x, 0f);
        }

        
    }

    public void OnEndDrag(PointerEventData evt)
    {
        if (!isValid)
        {
            return;
        }

        var delta = evt.position - evt.pressPosition;

        var origin = blockView.position;

        Direction dir = Direction.Down;
        // Splits the plane along the diagonals. A horizontal direction wins when |y| < |x|, and
        // exact diagonals go to Up or Down; for example, (100, 100) is Up, (100, -100) is Down,
        // and a zero delta falls into the second branch as Up.
        if (delta.x > 0)
        {
            if (delta.y > -delta.x && delta.y < delta.x)
            {
                dir = Direction.Right;
            }
            else if (delta.y >= delta.x)
            {
                dir = Direction.Up;
            }
            else
            {
                dir = Direction.Down;
            }
        }
        else if (delta.x <= 0)
        {
            if (delta.y > delta.x && delta.y < -delta.x)
            {
                dir = Direction.Left;
            }
            else if (delta.y >= -delta.x)
            {
                dir = Direction.Up;
            }
            else
            {
                dir = Direction.Down;
            }
        }

        // The exit is checked before the move because canMoveDown refuses any move from row 0, so
        // this move could never go through the normal path.
        if (dir == Direction.Down && blockView.id == "曹") {
            if (blockView.position.y == 0) {
                if (blockView.position.x == 1) {
                    GameController.PassGame();
                    return;
                }
            }
        }

        // A move happens only if it was allowed when the drag began and the Character still
        // accepts it. The origin passed to GameController.AddStep was captured before the move.
        if (_canMove[dir] && blockView.Move(dir))
        {
            GameController.AddStep(origin, dir);
            if (GameController.isSoundOn) {
                GetComponent<AudioSource>().Play();
            }

            if (GameController.isInTutorial) {
                // The tutorial advances only after a move succeeds.
                GameController.NextTutorialStep();
            }
        }

    }

    public void OnPointerUp(PointerEventData evt)
    {
        
    }

}
