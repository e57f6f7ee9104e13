/*
 * A ScrollRect that snaps its content to the target position held by the required
 * ScrollRectCenterProxy. In each LateUpdate, while the content sits more than one unit off target
 * on the scroll axis, it asks the proxy to update. Unless the proxy reports a drag, it then eases
 * the content toward the target; the base LateUpdate is not called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRectCenterProxy))]
public class ScrollRectCenter : ScrollRect
{
    protected override void Awake()
    {
        content.transform.localPosition = Vector3.zero;
    }

    public ScrollRectCenterProxy scrollRectCenterProxy
    {
        get
        {
            // Looked up on each access; RequireComponent keeps the component on the same object.
            return this.GetComponent<ScrollRectCenterProxy>();
        }
    }

    void Update()
    {
        // Debug.DrawLine draws only in the Scene view, not in the game.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            //Draws a line to all my childs
            Debug.DrawLine(scrollRectCenterProxy.centerTransform.position, content.transform.GetChild(i).position, Color.green);
        }
    }

    /// <summary>
    /// SmoothDamp carries this velocity between frames, and both axes share it.
    /// </summary>
    Vector3 currentVelocity = Vector3.zero;

    protected override void LateUpdate()
    {
        if (!content)
        {
            return;
        }

        //Update the position
        if (vertical)
        {
            // Vertical takes precedence if both axes are enabled; within one unit of the target,
            // the method returns and nothing moves.
            if (Mathf.Abs(content.localPosition.y - scrollRectCenterProxy.targetPosition) > 1)
            {
                OnUpdatePositionVer();
            }
            else
                return; // Don't do anything if close enough
        }
        else if (horizontal)
        {
            if (Mathf.Abs(content.localPosition.x - scrollRectCenterProxy.targetPosition) > 1)
            {
                OnUpdatePositionHor();
            }
            else
                return; // Don't do anything if close enough
        }

        //if not dragging then auto move
        if (!scrollRectCenterProxy.isDrag)
        {
            if (vertical)
            {
                Vector3 pos = new Vector3(this.content.localPosition.x, scrollRectCenterProxy.targetPosition, this.content.localPosition.z);
                // A 0.05-second smoothing time on unscaled time, so snapping still runs while
                // Time.timeScale is 0.
                this.content.localPosition = Vector3.SmoothDamp(this.content.localPosition, pos, ref currentVelocity, 0.05f, Mathf.Infinity, Time.unscaledDeltaTime);
            }
            else if (horizontal)
            {
                Vector3 pos = new Vector3(scrollRectCenterProxy.targetPosition, this.content.localPosition.y, this.content.localPosition.z);
                this.content.localPosition = Vector3.SmoothDamp(this.content.localPosition, pos, ref currentVelocity, 0.05f, Mathf.Infinity, Time.unscaledDeltaTime);
            }
        }
    }

    void OnUpdatePositionHor()
    {
        scrollRectCenterProxy.OnUpdatePositionHor();
    }

    void OnUpdatePositionVer()
    {
        scrollRectCenterProxy.OnUpdatePositionVer();
    }
}
