using UnityEngine;

/// <summary>
/// Chooses the centred item of a ScrollRectCenter list and tells the listeners which one it is.
/// </summary>
public class ScrollRectController : MonoBehaviour
{
    public delegate void D_SelectIndex(int idx);
    public D_SelectIndex SelectIndex;

    public void OnCenter(int idx)
    {
        GetComponent<ScrollRectCenterProxy>().SetUpdateItemCenter(idx);
    }
}
