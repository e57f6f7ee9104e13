/*
 * Runs the in-race HUD. Each time the panel is enabled, it resets all feedback, plays the life
 * counter's intro animation and runs a 2, 1, GO countdown. Touch input stays off until GO, and
 * then OnCutDown is raised. During play, the game pushes lives, combo, drift and total score
 * through the Set methods. The feedback banners share one Hide invoke, so only the latest banner
 * stays up.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityEngine.EventSystems;

public class PanelGameing : MonoBehaviour
{
    
	public Transform lifeNode;
	public Text text;
    public Text num_life;
    public Text num_lifeMove;
    public GameObject effect_life;
    public Text num_combo;
	public Text num_comboMove;
	public Text driftscore;
	public Text totalscore;
	public GameObject[] comboEffect;
	public Image touchImg;

	public AudioSource audio_cutdown;
    public GameObject txt_toosoon;
    public GameObject txt_toolate;
    public GameObject txt_miss;
    public GameObject txt_combolsot;

	public GameObject txt_combo;
	public GameObject txt_perfect;

	public delegate void D_Event();
	public D_Event OnCutDown;


    int countDown = 0;
    int combVal = 0;
    int lifeVal = 0;
    /// <summary>
    /// Resting position of the life node, taken once in Awake so every intro animation starts from
    /// the same place even if the last one was cut short.
    /// </summary>
    Vector3 oldPos;

    private EventTrigger eventTrigger;

    void Awake ()
	{
		combVal = 0;
		num_combo.text = string.Empty;
        eventTrigger = touchImg.GetComponent<EventTrigger>();
        oldPos = lifeNode.localPosition;
    }

	void Update()
	{
	}

	void OnEnable()
	{
        // Kills every DOTween tween in the game, not only this panel's, so half-finished HUD
        // animations from the last run end here.
        DOTween.KillAll();
		CancelInvoke ();
		Hide ();
		for (int i = 0; i < comboEffect.Length; i++) {
			comboEffect[i].gameObject.SetActive(false);
		}

		countDown = 2;
		text.text = string.Empty;
		text.gameObject.SetActive (true);
		// With countDown at 2, the ticks at 2, 3 and 4 seconds show "2", "1" and then "GO".
		InvokeRepeating("DoCountDown", 2, 1);

        audio_cutdown.PlayDelayed(2);
		num_combo.gameObject.SetActive (false);

        // Touches stay blocked and the overlay stays half dark until the countdown ends.
        eventTrigger.enabled =false;

        touchImg.color = new Color(0,0,0,0.5f);

        MoveLife();
    }

	void DoCountDown()
	{
		text.gameObject.SetActive (false);
		text.gameObject.SetActive (true);
		if (countDown <= 0)
		{
            eventTrigger.enabled = true;
            text.text = "GO";
			CancelInvoke ("DoCountDown");

            Invoke ("Hide", 1);

			if (OnCutDown != null) {
				OnCutDown();
			}
            // The overlay fades out over the same second after which Hide clears the GO text.
            touchImg.DOFade(0,1);
		} 
		else 
		{
			text.text = countDown.ToString();
			countDown--;
		}
	}

    public void SetLifeMax(int val)
    {
        lifeVal = val;
        // lifeVal is set first, so SetLife sees no drop and shows no loss effect.
        SetLife(val);
    }

	public void SetLife(int val)
	{
        if (val < 0) val = 0;

        num_lifeMove.gameObject.SetActive(false);
        num_life.text = val.ToString();
        // Any drop shows "-1" whatever its size; going from 3 to 1 still shows "-1", and the
        // marker falls 150 units with a bounce over half a second.
        if(val < lifeVal)
        {
            effect_life.SetActive(true);
            num_lifeMove.text = "-1";
            num_lifeMove.color = Color.red;
            num_lifeMove.gameObject.SetActive(true);

            num_lifeMove.transform.localPosition = num_life.transform.localPosition;
            var move = num_lifeMove.transform.DOLocalMoveY(num_life.transform.localPosition.y - 150, 0.5f).SetEase(Ease.OutBounce);

            move.onComplete = () =>
            {
                num_lifeMove.gameObject.SetActive(false);
                effect_life.SetActive(false);
            };
        }
        lifeVal = val;
	}

    /// <summary>
    /// Pops a banner in by scaling from zero, then hides all banners one second after the pop
    /// finishes, unless another banner hid it first. Only one banner is visible at a time because
    /// Hide runs first.
    /// </summary>
    private void DOAnim(Transform trsf, float time = 0.2f)
    {
        CancelInvoke("Hide");
        DOTween.Kill(trsf);
        Hide();

        trsf.localScale = Vector3.zero;
        trsf.gameObject.SetActive(true);
        var move = trsf.DOScale(Vector3.one, time).SetEase(Ease.OutBack);

        move.onComplete = () =>
        {
            if (trsf.gameObject.activeSelf)
                Invoke("Hide", 1);
        };
    }

    private void DOAnimEx(GameObject go)
    {
        CancelInvoke("Hide");
        Hide();

        go.SetActive(true);
        // Miss and timing banners stay up for two seconds instead of one and skip the pop-in
        // scale.
        Invoke("Hide", 2);
    }

    public void OnTooLate()
    {
        DOAnimEx(txt_toolate);
    }

    public void OnTooSoon()
    {
        DOAnimEx(txt_toosoon);
    }

    public void OnMiss()
    {
        DOAnimEx(txt_miss);

    }

    public void OnComboLost()
    {
        DOAnimEx(txt_combolsot);
    }

    public void SetComboText(string why)
    {
        CancelInvoke("Hide");
        text.color = Color.white;
        text.text = why;
        text.gameObject.SetActive(true);
        Invoke("Hide", 1);
    }

    void Hide()
    {
        text.gameObject.SetActive(false);
        txt_toosoon.SetActive(false);
        txt_toolate.SetActive(false);
        txt_miss.SetActive(false);
        txt_combolsot.SetActive(false);
        txt_combo.SetActive(false);
        txt_perfect.SetActive(false);
    }

	/// <summary>
	/// Repeated values are ignored: the value passed in is stored. A rise to 1 shows only
	/// "PERFECT"; from 2 on, the shown combo is one less than the value passed in, e.g. 3 displays "2".
	/// </summary>
	public void SetCombo(int val)
	{
		if (val == combVal)
			return;
		bool add = true;
		if (val < combVal) {
			add = false;
		}
		combVal = val;
		// Completing rather than just stopping fires the pending onComplete, so the previous value
		// is written to num_combo before the new animation starts.
		DOTween.Kill (num_comboMove.transform, true);

		if (add) {
			if(val == 1)
			{
				DOAnim(txt_perfect.transform, 0.2f);
				return;
			}
			val--;

			num_combo.gameObject.SetActive (true);
			num_comboMove.text = "+1";
			num_comboMove.gameObject.SetActive (true);
			// The "+1" starts 200 units below the counter at double size and rises onto it in 0.2
			// seconds.
			num_comboMove.transform.localPosition = num_combo.transform.localPosition - new Vector3 (0, 200, 0);
			num_comboMove.transform.localScale = Vector3.one * 2;
			num_comboMove.transform.DOScale (Vector3.one, 0.2f);
			var move = num_comboMove.transform.DOLocalMoveY (num_combo.transform.localPosition.y, 0.2f).SetEase (Ease.InQuart);

			move.onComplete = () => {
				num_comboMove.gameObject.SetActive (false);
				num_combo.text = val.ToString ();
                // The lambda captures the decremented val, so a combo of 3 shows "2" and lights
                // comboEffect[1].
                OnCombo(val);
            };

            DOAnim(txt_combo.transform, 0.2f);
        } 
		else 
		{
			// On a drop, the value passed in is shown as is, and zero or less hides the counter.
			if(val <= 0)
			{
				num_combo.gameObject.SetActive(false);
			}
			else 
			{
				num_combo.text = val.ToString ();
				num_combo.gameObject.SetActive (true);
			}
		}
	}

	public void SetDriftScore(int val)
	{
		if (val <= 0) {
			driftscore.gameObject.SetActive (false);
		} else {
			driftscore.gameObject.SetActive (true);
			driftscore.text = val.ToString ();
		}
	}

	public void SetTotalScore  (int val)
	{
		totalscore.text = val.ToString ();
	}

	public void OnCombo(int level)
	{
		if (level < 1)
			return;
		// Levels past the end of the array reuse the last effect; with three effects, level 5
		// lights index 2.
		if (level > comboEffect.Length)
			level = comboEffect.Length;
		
		comboEffect [level-1].gameObject.SetActive (false);
		// Turning the effect off and then on restarts it when it is already showing.
		comboEffect [level-1].gameObject.SetActive (true);
	}

    void MoveLife()
    {
        Vector3 pos1 = oldPos;
        // Integer division: on a 1920-pixel-high screen, the node drops 384 units while growing to
        // double size, then returns and shrinks, with each leg taking one second.
        Vector3 pos2 = new Vector3(pos1.x, pos1.y - Screen.height / 5, pos1.z);
        var  ImageBK=lifeNode.GetComponent<Image>();
        ImageBK.color = new Color(1,1,1,0);
        lifeNode.localPosition = pos1;
        lifeNode.localScale = Vector3.one * 1f;
        lifeNode.DOLocalMove(pos2, 1);     
        lifeNode.DOScale(Vector3.one * 2, 1).onComplete=()=> {
            lifeNode.localPosition = pos2;
            lifeNode.localScale = Vector3.one * 2f;
            lifeNode.DOLocalMove(pos1, 1);
            lifeNode.DOScale(Vector3.one * 1f, 1).onComplete = () => {

                // The background, made transparent at the start, fades in only after both legs
                // finish.
                ImageBK.DOFade(1,0.2f);
            };
        };
    }

}
