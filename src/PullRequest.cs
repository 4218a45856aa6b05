/*
 * Extends ScrollRect so that releasing a drag at the far end fires onBeginRequestNext, and at the
 * near end fires onBeginRequestPre. onValueChanged keeps the latest normalized position, which
 * OnEndDrag checks. A pending flag then blocks further requests until EndRequest or Reset clears
 * it. While a request is pending, movement is clamped, and EndRequest returns it to elastic half a
 * second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PullRequest : ScrollRect {

    [SerializeField]
    private bool _isHorizontalMode = false;

    public UnityEvent onBeginRequestNext = new UnityEvent();

    public UnityEvent onBeginRequestPre = new UnityEvent();

    private bool _isPending = false;

    // Use this for initialization
    void Awake () {
        onValueChanged.AddListener(OnProgressUpdate);
    }

    private void OnProgressUpdate(Vector2 progress)
    {
        _progress = progress;
    }

    public void Reset()
    {
        _isPending = false;
    }

    private Vector2 _progress;
    private bool _dragging;
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        _dragging = true;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        _dragging = false;

        // A vertical normalized y of 0 is the bottom and a horizontal x of 1 is the right end, so
        // this branch is the "next" side; the else branch is the top or left edge.
        if ((_progress.y <= 0 && vertical) || (_progress.x >= 1 && horizontal))
        {
            BeginRequestNext();
        }
        else if ((_progress.y >= 1 && vertical) || (_progress.x <= 0 && horizontal))
        {
            BeginRequestPre();
        }
    }

    private void BeginRequestNext()
    {
        if (_isPending)
        {
            return;
        }
        Debug.Log("BeginRequest");
        _isPending = true;
        // Clamping removes the elastic bounce-back, so the content stays at the edge while the
        // request is outstanding.
        movementType = MovementType.Clamped;
        StopMovement();
        if (onBeginRequestNext != null)
        {
            onBeginRequestNext.Invoke();
        }
    }

    private void BeginRequestPre()
    {
        if (_isPending)
        {
            return;
        }
        Debug.Log("BeginRequest");

        _isPending = true;
        movementType = MovementType.Clamped;
        StopMovement();
        if (onBeginRequestPre != null)
        {
            onBeginRequestPre.Invoke();
        }
    }

    public void EndRequest()
    {
        _isPending = false;
        // Cancels an earlier revert that has not run yet, so repeated EndRequest calls leave a
        // single timer.
        StopAllCoroutines();
        StartCoroutine(RevertMovementType());
        Debug.Log("EndRequest");
    }

    private IEnumerator RevertMovementType()
    {
        yield return new WaitForSeconds(0.5f);
        movementType = MovementType.Elastic;
        StopMovement();
    }
}
