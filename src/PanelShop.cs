/*
 * Runs the car shop. Open takes over the ad callback, pauses the car and shows a preview camera.
 * Every centered scroll item swaps the preview car through OnCenter, and dragging spins it. Cars
 * unlock with coins or after enough rewarded videos, and Close puts the last unlocked car the
 * player centered back into play with its configured life.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PanelShop : MonoBehaviour {

    public Canvas canvas;
    public GameMgr gameMgr;
    public CarMgr carMgr;
    public GameObject evnirment;

    public ScrollRectController scrollRectController;
    public Button btn_coin;
    public Button btn_ads;

    public Text btn_coin_text;
    public Text btn_ads_text;
    public Text totalCoin;
    public Text carLife;

    public GameObject carCam;

    public AudioSource unlock;

    float lastMovePos;
    int curSelected = 0;
    /// <summary>
    /// Updated only when the centered car is unlocked, so closing the shop on a locked car keeps
    /// the last unlocked one.
    /// </summary>
    int lastSelectedUnlocked = 0;

    void Start () {
        scrollRectController.SelectIndex += OnCenter;
        OnCenter(0);
    }

    public void Open()
    {
        scrollRectController.OnCenter(curSelected);
        UpdateUI();

        Ads.RequestAds(Ads.AdsType.banner);
        // Replaces any earlier handler, such as the game-over panel's, so reward results go to
        // this panel from here on.
        Ads.OnAdsFinished = OnAdsFinished;

        carCam.SetActive(true);
        carMgr.UIShadow.SetActive(true);
        carMgr.Pause();

        gameObject.SetActive(true);
        evnirment.SetActive(false);
    }

    public void OnTouch()
    {
        var wp = canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
        lastMovePos = wp.x;
    }

    public void OnDrag()
    {
        var wp = canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
        var deltaMove = lastMovePos - wp.x;

        // A world-space drag of 0.5 units to the left passes 10 to RotateLookCar.
        carMgr.RotateLookCar(deltaMove * 20.0f);

        lastMovePos = wp.x;
    }

    public void Close()
    {
        // Life comes from the config of the car being put back into play, not of the one last
        // centered.
        gameMgr.LIFE_MAX = DataModel.Instance.GetCarCfg(lastSelectedUnlocked).life;
        carMgr.ChangeCar(lastSelectedUnlocked);
        carMgr.ResetLookCar();
        
        carMgr.UIShadow.SetActive(false);
        carMgr.Play();
        gameObject.SetActive(false);
        carCam.SetActive(false);
        evnirment.SetActive(true);
    }

    public void OnCenter(int idx)
    {
        carMgr.ResetLookCar();
        carMgr.ChangeCar(idx);
        curSelected = idx;
        if (DataModel.Instance.isCarUnlock(curSelected))
        {
            lastSelectedUnlocked = curSelected;
        }

        UpdateUI();
    }

    void UpdateUI()
    {
        int needcoin = DataModel.Instance.GetCarCfg(curSelected).coin;

        if (DataModel.Instance.isCarUnlock(curSelected))
        {
            btn_coin_text.text = "UNLOCKED";
            btn_ads_text.text = "UNLOCKED";

            btn_coin.interactable = false;
            btn_ads.interactable = false;
            btn_coin_text.color = Color.gray;
            btn_ads_text.color = Color.gray;
        }
        else
        {
            btn_coin_text.text = string.Format("{0}", needcoin);
            // Shows videos watched against the car's requirement, as in "2/5"; WatchVideoCount is
            // a single counter checked against whichever car is centered.
            btn_ads_text.text = string.Format("{0}/{1}", DataModel.Instance.WatchVideoCount, DataModel.Instance.GetCarCfg(curSelected).ads);
            btn_ads.interactable = true;
            btn_ads_text.color = Color.white;
            // The ads button stays usable while the car is locked; the coin button is usable only
            // when the coins cover the price.
            if (needcoin > DataModel.Instance.coin)
            {
                btn_coin.interactable = false;
                btn_coin_text.color = Color.gray;
            }
            else
            {
                btn_coin.interactable = true;
                btn_coin_text.color = Color.white;
            }
        }

        totalCoin.text = DataModel.Instance.coin.ToString();
        carLife.text = DataModel.Instance.GetCarCfg(curSelected).life.ToString();
    }

    public void UnlockCarByCoin()
    {
        if (DataModel.Instance.isCarUnlock(curSelected))
        {
            return;
        }

        CarCfg carCfg = DataModel.Instance.GetCarCfg(curSelected);
        if (carCfg.coin > DataModel.Instance.coin)
        {
            return;
        }

        DataModel.Instance.coin -= carCfg.coin;
        DataModel.Instance.SetUnlockCar(curSelected);

        UpdateUI();
        scrollRectController.OnCenter(curSelected);

        PlayUnlock();

        UpdateUI();
    }

    public void UnlockCarByAds()
    {
        if (DataModel.Instance.isCarUnlock(curSelected))
        {
            return;
        }

        var carCfg = DataModel.Instance.GetCarCfg(curSelected);
        // Once the counter reaches the requirement, the car unlocks without another ad; otherwise
        // one rewarded video is shown and counted in OnAdsFinished.
        if (DataModel.Instance.WatchVideoCount >= carCfg.ads)
        {
            DataModel.Instance.SetUnlockCar(curSelected);

            UpdateUI();
            scrollRectController.OnCenter(curSelected);

            PlayUnlock();
        }
        else
        {
            Ads.ShowAds(Ads.AdsType.rewardVideo);
        }
    }

    void PlayUnlock()
    {
        unlock.Play();
        // LocalAxisAdd spins one full turn on top of the current angle over one second.
        carMgr.GetCar().transform.DORotate(new Vector3(0, 360, 0), 1, RotateMode.LocalAxisAdd);
    }

    void OnAdsFinished(Ads.AdsType _type, string argType = null, double argAmount = 0)
    {

        if (_type == Ads.AdsType.rewardVideo)
        {
            if (argType != null)
            {
                DataModel.Instance.WatchVideoCount += 1;
            }
            else
            {            
                // A null argType leads to a UI refresh a tenth of a second later, so the new count
                // shows.
                Invoke("UpdateUI", 0.1f);
            }
        }

    }
}
