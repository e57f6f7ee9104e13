/*
 * Runs the game-over panel. OnGameOver opens a five-second revive offer when a rewarded video is
 * loaded, and otherwise goes straight to the results screen. During the offer, Update drains a
 * radial fill while a once-per-second invoke counts timeCut down toward ShowOver. The ad callback
 * records whether a reward arrived and then either resumes through gameMgr or shows the results.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class PanelGameOver : MonoBehaviour
{
	public Text whyText;
	public GameObject timeNode;
	public Image c;
	public Text time;
    public GameObject btn_share;
    public GameObject btn_restart;

    public GameObject coinNode;
    public Text coinTxt;
    public GameObject title;
    public GameMgr gameMgr;

    public const int maxTime = 5;
    int timeCut;
    float cutTime;
    bool watchFinished = false;

	void Start ()
	{
	}

	void Update ()
	{
        if(timeCut > 0)
        {
            cutTime -= Time.deltaTime;
            // cutTime starts at maxTime, so after 2 seconds the fill is 3/5 = 0.6.
            c.fillAmount = cutTime / maxTime;
        }
	}

	public void SetWhy(string why,int coin)
	{
		whyText.text = why;
        coinTxt.text = "+" + coin.ToString();
    }

    public void OnGameOver()
    {
        // Plain assignment replaces whatever handler was set before, such as the shop's, so ad
        // results route here from now on.
        Ads.OnAdsFinished = OnAdsFinished;

        
        watchFinished = false;
        if (Ads.IsLoad(Ads.AdsType.rewardVideo))
        {
            Ads.ShowAds(Ads.AdsType.interstitial);
            ShowContinue();
        }
        else
        {            
            ShowOver(true);
        }
    }

    void ShowContinue()
    {
        title.SetActive(false);
        coinNode.SetActive(false);

        whyText.gameObject.SetActive(true);
        timeNode.SetActive(true);
        btn_restart.SetActive(false);

        cutTime = maxTime;
        timeCut = maxTime;
        time.text = timeCut.ToString();
        // The first tick comes after one second; five ticks take timeCut from 5 to 0 and end the
        // offer.
        InvokeRepeating("TimeCutDown", 1, 1);

        time.text = "REVIVE";


        btn_share.SetActive(false);
        gameObject.SetActive(true);
    }

    void ShowOver(bool showAds)
    {
        CancelInvoke("TimeCutDown");

        title.SetActive(true);
        whyText.gameObject.SetActive(false);
        timeNode.SetActive(false);
        coinNode.SetActive(true);

        // Each button starts 200 units below its resting spot and slides back up over 0.2 seconds.
        var pos = btn_restart.transform.localPosition;
        btn_restart.transform.localPosition = pos - new Vector3(0, 200, 0);
        btn_restart.SetActive(true);
        btn_restart.transform.DOLocalMoveY(pos.y, 0.2f);

        pos = btn_share.transform.localPosition;
        btn_share.transform.localPosition = pos - new Vector3(0, 200, 0);
        btn_share.SetActive(true);
        btn_share.transform.DOLocalMoveY(pos.y, 0.2f);

        gameObject.SetActive(true);
        if (showAds)
            Ads.ShowAds(Ads.AdsType.interstitial);


    }

    void TimeCutDown()
    {
        timeCut--;
        if (timeCut <= 0)
        {
            ShowOver (false);
        }
    }

    public void ShowAds()
    {
        // The editor has no ad to play, so the revive is granted directly.
        if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
        {
            Ads.ShowAds(Ads.AdsType.rewardVideo);
        }
        else
            ContinueGame();

    }

    void OnAdsFinished(Ads.AdsType _type, string argType = null, double argAmount = 0)
    {
        if (_type == Ads.AdsType.rewardVideo)
        {
            // A non-null argType marks the reward; a later call with a null argType then decides
            // the outcome.
            if (argType != null)
            {
                watchFinished = true;
            }
            else
            {
                // Resuming waits a tenth of a second; without a recorded reward the offer ends on
                // the results screen and no interstitial is shown.
                if (watchFinished)
                    Invoke("ContinueGame", 0.1f);
                else
                    ShowOver(false);
            }
        }
    }
    void ContinueGame()
    {
        // The countdown is cancelled first so it cannot bring up the results screen after play
        // resumes.
        CancelInvoke("TimeCutDown");
        gameMgr.ContinueGame();
    }
}
