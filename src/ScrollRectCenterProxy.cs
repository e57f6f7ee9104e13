/*
 * Picks which content child sits at the centre of a scroll list and stores the content offset that
 * would centre it. Dragging sets isDrag, and while it is set the update calls reselect the nearest
 * child; ending the drag reselects once more. Choosing an item records its index and passes it to
 * ScrollRectController.SelectIndex.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holds where ScrollRectCenter should move its content so that the chosen item stands on
/// centerTransform. While the list is dragged, and when the drag ends, the item nearest the centre
/// is chosen.
/// </summary>
public class ScrollRectCenterProxy : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public Transform centerTransform;
    public float targetPosition;
    public bool isDrag;

    /// <summary>
    /// Starts at -1 so the first selection always goes through.
    /// </summary>
    int curIdx = -1;

    void Awake()
    {
        ScrollCarItem.scrollRectCenterProxy = this;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        SelectNearest();
    }

    public void OnUpdatePositionHor()
    {
        if (isDrag)
            SelectNearest();
    }

    public void OnUpdatePositionVer()
    {
        if (isDrag)
            SelectNearest();
    }

    public void SetUpdateItemCenter(int idx)
    {
        Transform content = GetComponent<ScrollRectCenter>().content;
        // The content is shifted by the item's distance from the centre along the list's axis;
        // content at 0, centre at 300 and item at 600 give -300.
        targetPosition = Axis(content.localPosition + centerTransform.position - content.GetChild(idx).position);
        curIdx = idx;
        var controller = GetComponent<ScrollRectController>();
        if (controller.SelectIndex != null)
            controller.SelectIndex(idx);
    }

    void SelectNearest()
    {
        Transform content = GetComponent<ScrollRectCenter>().content;
        int best = 0;
        for (int i = 1; i < content.childCount; i++)
        {
            if (Mathf.Abs(Axis(content.GetChild(i).position - centerTransform.position)) < Mathf.Abs(Axis(content.GetChild(best).position - centerTransform.position)))
                best = i;
        }
        if (best != curIdx)
            SetUpdateItemCenter(best);
    }

    float Axis(Vector3 v)
    {
        return GetComponent<ScrollRectCenter>().vertical ? v.y : v.x;
    }
}
