/*
 * Keeps the player's persistent progress (coins, best score, audio and gift flags, unlocked car
 * ids, video count) in PlayerPrefs, plus read-only car settings from an XML resource. The
 * constructor loads the stored values once, on first access to Instance. Each persisted setter
 * calls Saving, which rewrites and flushes every key, not just the changed one. Car settings are
 * parsed lazily on the first GetCarCfg call.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataModel
{
    /// <summary>
    /// Set on the first read of Instance and reused after that.
    /// </summary>
    protected static DataModel _instance = null;
    
    /// <summary>
    /// bullet and bulletMax are neither loaded nor saved, so they start at zero each run.
    /// </summary>
    protected int _bullet;
    protected int _bulletMax;
    protected int _coin;
    protected int _curScore;
    protected int _max_Score;

    protected bool _audio_on = true;
    protected bool _giftShow = false;

    protected List<int> _unlockCar = new List<int>();

    protected Dictionary<int, CarCfg> _carCfg = new Dictionary<int, CarCfg>();

    protected bool hasLoadCarCfg = false;

    protected int _watch_video_count = 0;

    public static DataModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DataModel();
            }

            return _instance;
        }
    }

    protected DataModel()
    {
        _coin = PlayerPrefs.GetInt("coin", 0);
        _max_Score = PlayerPrefs.GetInt("maxScore", 0);

        // Any stored value other than 0 counts as on; a missing key defaults to 1, so audio starts
        // on.
        int audioOn = PlayerPrefs.GetInt("music", 1);
        _audio_on = !(audioOn == 0);

        int gift = PlayerPrefs.GetInt("gift", 0);
        _giftShow = !(gift == 0);

        // Ids are stored joined by underscores, e.g. "0_3_5" becomes [0, 3, 5]. An empty string
        // splits into one empty element, which fails TryParse and adds nothing.
        string unlockCarStr = PlayerPrefs.GetString("unlockcars", string.Empty);
        string[] ss = unlockCarStr.Split(new char[] {'_'});
        int val = 0;
        for (int i = 0; i < ss.Length; i++)
        {
            if (int.TryParse(ss[i], out val))
            {
                _unlockCar.Add(val);
            }
        }

        // Ensures car 0 is unlocked when nothing usable was stored.
        if (_unlockCar.Count == 0)
        {
            _unlockCar.Add(0);  // default
        }

        _watch_video_count = PlayerPrefs.GetInt("videoCount", 0);
    }

    public int bullet
    {
        get
        {
            return _bullet;
        }

        set
        {
            _bullet = value;
        }
    }

    public int bulletMax
    {
        get
        {
            return _bulletMax;
        }

        set
        {
            _bulletMax = value;
        }
    }

    public int coin
    {
        get
        {
            return _coin;
        }

        set
        {
            _coin = value;
            Saving();
        }
    }

    public int curScore
    {
        get
        {
            return _curScore;
        }

        set
        {
            _curScore = value;
            // Goes through the maxScore setter so a new best is saved at once; curScore itself is
            // never saved.
            if (_curScore > _max_Score)
            {
                maxScore = _curScore;
            }
        }
    }

    public int maxScore
    {
        get
        {
            return _max_Score;
        }

        set
        {
            _max_Score = value;
            Saving();
        }
    }

    public bool isAudioOn
    {
        get
        {
            return _audio_on;
        }

        set
        {
            _audio_on = value;
            Saving();
        }
    }

    public bool isGiftShow
    {
        get
        {
            return _giftShow;
        }

        set
        {
            _giftShow = value;
            Saving();
        }
    }

    public void SetUnlockCar(int carId)
    {
        // A repeated id returns early without saving.
        if (_unlockCar.Contains(carId))
        {
            return;
        }

        _unlockCar.Add(carId);

        Saving();
    }

    public bool isCarUnlock(int carId)
    {
        return _unlockCar.Contains(carId);
    }

    public CarCfg GetCarCfg(int carId)
    {
        if (!hasLoadCarCfg)
        {
            ReadCarCfg();
        }

        // Throws KeyNotFoundException for an id absent from the XML.
        return _carCfg[carId];
    }

    public int WatchVideoCount
    {
        get
        {
            return _watch_video_count;
        }

        set
        {
            _watch_video_count = value;

            Saving();
        }
    }

    public void Saving()
    {
        PlayerPrefs.SetInt("coin", _coin);
        PlayerPrefs.SetInt("maxScore", _max_Score);

        int audioOn = _audio_on ? 1 : 0;
        PlayerPrefs.SetInt("music", audioOn);

        int gift = _giftShow ? 1 : 0;
        PlayerPrefs.SetInt("gift", gift);
        
        // Builds the inverse of the constructor's parse, e.g. [0, 3] gives "0_3".
        string allstr = string.Empty;
        for (int i = 0; i < _unlockCar.Count; i++)
        {
            if (i > 0)
            {
                allstr += "_";
            }

            allstr += _unlockCar[i];
        }

        PlayerPrefs.SetString("unlockcars", allstr);

        PlayerPrefs.SetInt("videoCount", _watch_video_count);

        // Flushes all keys to storage, so every call to a persisted setter costs a full write.
        PlayerPrefs.Save();
    }

    void ReadCarCfg()
    {
        TextAsset configText = Resources.Load<TextAsset>("Config/car");
        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
        // Stops the parser from fetching external resources referenced by the XML.
        xml.XmlResolver = null;
        xml.LoadXml(configText.text);
        System.Xml.XmlNode rootNode = xml.SelectSingleNode("root");
        System.Xml.XmlNodeList nodeList = rootNode.ChildNodes;
        // Each child of root is cast to XmlElement and needs integer id, life, coin and ads
        // attributes; int.Parse throws on a missing or non-numeric value, and Dictionary.Add
        // throws on a repeated id.
        foreach (System.Xml.XmlElement x in nodeList)
        {
            CarCfg item = new CarCfg();
            item.id = int.Parse(x.GetAttribute("id"));
            item.life = int.Parse(x.GetAttribute("life"));
            item.coin = int.Parse(x.GetAttribute("coin"));
            item.ads = int.Parse(x.GetAttribute("ads"));

            _carCfg.Add(item.id, item);
        }

        xml = null;
        Resources.UnloadAsset(configText);
        // Set only after all entries parse, so a later GetCarCfg call does not parse the file
        // again.
        hasLoadCarCfg = true;
    }
}
