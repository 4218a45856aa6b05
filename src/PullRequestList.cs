/*
 * Watches the ScrollRect on the same object while it scrolls and raises onRequestContent when a
 * content edge comes within activeDistance. The _active latch allows one request and stays set
 * until Deactive is called. A caller must therefore call Deactive once its new content is in
 * place, or no further requests are raised.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class PullRequestEvent : UnityEvent<PullRequestList.PullDirection>
{
}

[RequireComponent(typeof(ScrollRect))]
public class PullRequestList : MonoBehaviour
{
    public enum PullDirection
    {
        Front,
        Behind
    }

    public PullRequestEvent onRequestContent;

    private ScrollRect scroll
    {
        get { return GetComponent<ScrollRect>(); }
    }

    private bool _active;

    public float activeDistance = 100;

    private void Awake()
    {
        scroll.onValueChanged.AddListener((Vector2 progress) =>
        {
            // Content edges as anchor times viewport height plus offset; posY is the bottom edge
            // and posMaxY the top edge.
            var posY = scroll.content.anchorMin.y * scroll.viewport.rect.height + scroll.content.offsetMin.y;
            var posMaxY = scroll.content.anchorMax.y * scroll.viewport.rect.height + scroll.content.offsetMax.y;
            var contentHeight = scroll.content.rect.height;
            var viewHeight = scroll.viewport.rect.height;
            // Content shorter than the viewport never raises a request.
            if (contentHeight < viewHeight)
            {
                return;
            }
            // With activeDistance 100, a posY of -80 raises Behind; the Front test on the top edge
            // runs only when that test fails.
            if (!_active && posY > -activeDistance)
            {
                _active = true;
                onRequestContent.Invoke(PullDirection.Behind);
            }
            else if (!_active && (posMaxY - viewHeight) < -activeDistance)
            {
                _active = true;
                onRequestContent.Invoke(PullDirection.Front);
            }
        });
    }

    public void Deactive()
    {
        _active = false;
    }
}
