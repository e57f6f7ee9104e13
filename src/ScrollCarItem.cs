/*
 * One car entry in the shop scroll list. Its index is its position among its siblings. It listens
 * to the controller's selection to show the highlight and reads its lock state from DataModel.
 * Touching a centered item plays its fire and reload sounds, and touching any other item asks the
 * shared centering proxy to scroll to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollCarItem : MonoBehaviour
{
    public ScrollRectController scrollRectController = null;

    int _idx = 0;

    static Color UnselectedColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

    public bool selected = false;

    GameObject bgImg, lockImg;
    AudioSource fireAudio, reloadAudio;
    Image carImage;
    public float reloadDelayTime = 0.0f;

    /// <summary>
    /// Shared by every item and not set here; OnTouch on an unselected item needs it assigned.
    /// </summary>
    public static ScrollRectCenterProxy scrollRectCenterProxy = null;

    void Start()
    {
        // Sibling order must match the car indices the controller and DataModel use.
        _idx = transform.GetSiblingIndex();
        bgImg = transform.Find("bg").gameObject;
        lockImg = transform.Find("lock").gameObject;
        carImage = transform.Find("car").GetComponent<Image>();

        // The first AudioSource is the fire sound and the second is the reload; either may be
        // absent.
        AudioSource[] audioarray = GetComponents<AudioSource>();
        if (audioarray.Length > 0)
        {
            fireAudio = audioarray[0];
        }

        if (audioarray.Length > 1)
        {
            reloadAudio = audioarray[1];
        }

        scrollRectController.SelectIndex += OnCenter;

        _UpdateView();
    }

    private void OnDestroy()
    {
        scrollRectController.SelectIndex -= OnCenter;
    }

    void _UpdateView()
    {
        bgImg.SetActive(selected);
        // Lock state is reread only on Start and on each selection change.
        if (DataModel.Instance.isCarUnlock(_idx))
        {
            lockImg.SetActive(false);
            carImage.color = Color.white;
        }
        else
        {
            lockImg.SetActive(true);
            carImage.color = UnselectedColor;
        }
    }

    public void OnCenter(int idx)
    {
        selected = (idx == _idx);

        _UpdateView();
    }

    public void Fire()
    {

        if (fireAudio != null)
        {
            fireAudio.Play();
        }


        if (reloadAudio != null)
        {
            reloadAudio.Stop();
            // Any pending reload is cancelled, so rapid touches leave only the latest one
            // scheduled.
            CancelInvoke("_playReload");
            if (reloadDelayTime > 0.0f)
            {
                Invoke("_playReload", reloadDelayTime);
            }
            else
            {
                _playReload();
            }
        }
    }

    void _playReload()
    {
        reloadAudio.Play();
    }

    public void StopFire()
    {
        if (fireAudio != null)
        {
            fireAudio.Stop();
        }

        if (reloadAudio != null)
        {
            reloadAudio.Stop();
            CancelInvoke("_playReload");
        }
    }

    public void OnTouch()
    {
        if (selected)
        {
            Fire();
        }
        else
        {
            scrollRectCenterProxy.SetUpdateItemCenter(_idx);
        }

    }
}
