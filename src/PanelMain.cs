/*
 * Refreshes the coin label from DataModel every frame. ChangeSoundStat flips the stored audio
 * flag, has gameMgr apply it, then swaps the button icon by copying the sprite of the matching
 * renderer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PanelMain : MonoBehaviour
{
	public Text coin;
    public GameMgr gameMgr;
    public SpriteRenderer soundOn;
    public SpriteRenderer soundOff;
    public SpriteRenderer sound3;
    public Image sound;

    void Start ()
	{
        UpdateSound();
    }

	void Update ()
	{
		coin.text = DataModel.Instance.coin.ToString();
    }
    public void ChangeSoundStat()
    {
        DataModel.Instance.isAudioOn = !DataModel.Instance.isAudioOn;
        gameMgr.SetAudio();
        UpdateSound();
    }

    void UpdateSound()
    {
        if (DataModel.Instance.isAudioOn)
        {
            sound.sprite = soundOn.sprite;
        }
        else
        {
            sound.sprite = soundOff.sprite;
        }
    }
}
