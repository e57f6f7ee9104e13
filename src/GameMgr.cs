/*
 * Runs a lane-hopping drift game on Curvy splines. Start waits for the road generators, hooks
 * every drift-area event to a handler, links the splines into a loop and parks the car on the
 * waiting path. StartGame picks random splines for roads A and B and resets life, combo and score.
 * Drift events then change combo, life and coins; at zero life StopGame ends the run, and
 * ContinueGame resumes it with one life. ConnectToNext moves the car between splines at
 * connections and rebuilds the road it has just left. While GodMode is true, most event handlers
 * do nothing; the panel's countdown callback clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator;
using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.Curvy.Generator.Modules;
using UnityEngine.SceneManagement;


public class GameMgr : MonoBehaviour
{
    /// <summary>
    /// Start overwrites any inspector value with the life count of car config 0.
    /// </summary>
    public int LIFE_MAX;

    public CarMgr carController;
    public DriftAreaMgr roadEffectArea;

    public InputSplinePath roadA;
    public InputSplinePath roadB;

    public CurvySpline[] startPathList;

    public CurvySpline[] pathAList;
    public CurvySpline[] pathBList;
    public CurvySpline pathJumpAB;
    public CurvySpline pathJumpBA;
    public CurvySpline pathWait;
    public GameObject roadWait;
    
    public PanelMain panelMain;
    public PanelGameing panelGameing;
    public PanelGameOver panelGameOver;
    public PanelShop panelShop;
    
    public float[] AudioStep;

    /// <summary>
    /// The splines currently shown on roads A and B. StartGame sets them and ConnectToNext replaces
    /// them as the car jumps between roads.
    /// </summary>
    CurvySpline pathA;
    CurvySpline pathB;
    int curLife;
    int curCombo;

    /// <summary>
    /// The car's absolute spline position when the current drift began; the drift score is the
    /// distance travelled since then.
    /// </summary>
    float carDriftBeginPos;
    /// <summary>
    /// curScore is the score of the drift in progress; curGameScore sums finished drifts for this
    /// run and is passed to the game-over panel.
    /// </summary>
    int curScore;
    int curGameScore;

    /// <summary>
    /// While true, every drift handler except OnSpeed returns at once. It is set by StartGame and
    /// ContinueGame and cleared by panelGameing's countdown callback.
    /// </summary>
    bool GodMode = false;

    AudioSource audioSourceComb;
    AudioSource audioSourceTips;
    AudioSource audioSourceBGM;
    AudioSource audioSourceStart;
    AudioSource audioSourceSpeed;
    AudioSource audioSourceCrash;
    AudioSource audioSourceLine;
    AudioSource audioSourceBGMRun;
    AudioSource audioSourceError;
    AudioSource audioSourceLand;

    IEnumerator Start()
    {
        LIFE_MAX = DataModel.Instance.GetCarCfg(0).life;
        Ads.RequestAds(Ads.AdsType.interstitial);
        Ads.RequestAds(Ads.AdsType.rewardVideo);

        // The roles come from component order on this object, so at least ten AudioSources are
        // needed, and reordering them in the inspector swaps the sounds.
        AudioSource[] audios = GetComponents<AudioSource>();
        audioSourceComb = audios[0];
        audioSourceTips = audios[1];
        audioSourceBGM = audios[2];
        audioSourceStart = audios[3];
        audioSourceSpeed = audios[4];
        audioSourceCrash = audios[5];
        audioSourceLine = audios[6];
        audioSourceBGMRun = audios[7];
        audioSourceError = audios[8];
        audioSourceLand = audios[9];
        SetAudio();

        roadEffectArea.OnDriftBegin = new DriftAreaMgr.D_OnEnter(OnDriftBegin);
        roadEffectArea.OnDrift = new DriftAreaMgr.D_Event(OnDrift);
        roadEffectArea.OnDriftEnd = new DriftAreaMgr.D_Event(OnDriftEnd);
        roadEffectArea.OnDriftLine = new DriftAreaMgr.D_OnLine(OnDriftLine);
        roadEffectArea.OnEnterCombo = new DriftAreaMgr.D_Event(OnEnterCombo);
        roadEffectArea.OnOutCombo = new DriftAreaMgr.D_Event(OnOutCombo);
        roadEffectArea.OnComboLost = new DriftAreaMgr.D_Event(OnComboLost);
        roadEffectArea.OnTooSoon = new DriftAreaMgr.D_Event(OnTooSoon);
        roadEffectArea.OnTooLate = new DriftAreaMgr.D_Event(OnTooLate);
        roadEffectArea.OnMiss = new DriftAreaMgr.D_Event(OnMiss);
        roadEffectArea.OnSpeed = new DriftAreaMgr.D_Event(OnSpeed);

        // The coroutine yields one frame at a time until both roads and the effect-area generator
        // are ready, because init and the connections below need built spline data.
        while (!roadA.IsInitialized)
            yield return null;
        while (!roadB.IsInitialized)
            yield return null;
        while (!roadEffectArea.curvyGenerator.IsInitialized)
            yield return null;

        roadEffectArea.init();

        // The connections form a loop: each start path and each A path leads into jumpAB, jumpAB
        // fans out to every B path, each B path leads into jumpBA, and jumpBA fans out to every A
        // path.
        foreach (var startPath in startPathList)
            startPath.LastVisibleControlPoint.ConnectTo(pathJumpAB.FirstVisibleControlPoint, true, false, ConnectionHeadingEnum.Auto);

        foreach (var pathB in pathBList)
        {
            pathJumpAB.LastVisibleControlPoint.ConnectTo(pathB.FirstVisibleControlPoint, true, false, ConnectionHeadingEnum.Auto);
            pathB.LastVisibleControlPoint.ConnectTo(pathJumpBA.FirstVisibleControlPoint, true, false, ConnectionHeadingEnum.Auto);
        }
        foreach (var pathA in pathAList)
        {
            pathJumpBA.LastVisibleControlPoint.ConnectTo(pathA.FirstVisibleControlPoint, true, false, ConnectionHeadingEnum.Auto);
            pathA.LastVisibleControlPoint.ConnectTo(pathJumpAB.FirstVisibleControlPoint, true, false, ConnectionHeadingEnum.Auto);
        }

        panelMain.gameObject.SetActive(true);
        panelGameing.gameObject.SetActive(false);
        panelGameOver.gameObject.SetActive(false);
        panelShop.gameObject.SetActive(false);

        // When the countdown ends, GodMode turns off, so drift events start to score and to cost
        // lives.
        panelGameing.OnCutDown = delegate
        {
            GodMode = false;
        };

        // WaitGame puts the car on pathWait, so that spline must be initialized first.
        while (!pathWait.IsInitialized)
            yield return null;
        WaitGame();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Setting both roads' splines to null and refreshing clears their meshes while the car idles
    /// on the waiting path at relative position 0.2.
    /// </summary>
    public void WaitGame()
    {
        roadWait.gameObject.SetActive(true);
        roadA.Spline = null;
        roadB.Spline = null;
        roadA.Generator.Refresh(false);
        roadB.Generator.Refresh(false);
        roadEffectArea.Clear();

        carController.Spline = pathWait;
        carController.InitialPosition = 0.2f;
        carController.StartWait();

        audioSourceBGM.Play();

        Ads.RequestAds(Ads.AdsType.banner);
    }

    public void StartGame()
    {
        audioSourceStart.Play();
        audioSourceBGM.Stop();
        audioSourceBGMRun.Play();

        carDriftBeginPos = 0.0f;
        curScore = 0;
        curGameScore = 0;
        curLife = LIFE_MAX;
        curCombo = 0;
        panelGameing.SetLife(curLife);
        panelGameing.SetCombo(curCombo);
        panelGameing.SetDriftScore(0);
        panelGameing.SetTotalScore(DataModel.Instance.coin);

        // The effect area follows road A, so drift zones are laid on the same spline the car
        // starts on.
        pathA = startPathList[Random.Range(0, startPathList.Length)];
        roadA.Spline = pathA;
        roadA.Generator.Refresh(true);
        roadEffectArea.inputSplinePath.Spline = pathA;

        pathB = pathBList[Random.Range(0, pathBList.Length)];
        roadB.Spline = pathB;
        roadB.Generator.Refresh(true);

        carController.Spline = pathA;
        carController.StartRun();

        roadEffectArea.ResetAreas();
        panelMain.gameObject.SetActive(false);
        panelGameing.gameObject.SetActive(true);
        panelGameOver.gameObject.SetActive(false);
        roadWait.gameObject.SetActive(false);

        // Penalties and scoring are suspended until panelGameing's countdown calls OnCutDown.
        GodMode = true;

        Ads.RequestAds(Ads.AdsType.banner);

        // Interstitial and reward-video ads are requested again only if none is loaded yet.
        if(!Ads.IsLoad(Ads.AdsType.interstitial))
            Ads.RequestAds(Ads.AdsType.interstitial);
        if (!Ads.IsLoad(Ads.AdsType.rewardVideo))
            Ads.RequestAds(Ads.AdsType.rewardVideo);
    }

    /// <summary>
    /// The reason text and run score go to the game-over panel at once, but the panel appears 1.5
    /// seconds later. Invoke finds DelayStop by its string name, so renaming that method breaks
    /// this call.
    /// </summary>
    public void StopGame(string str)
    {
        curCombo = 0;
        audioSourceSpeed.Stop();
        audioSourceBGMRun.Pause();
        roadEffectArea.Stop();
        carController.StopRun();
        audioSourceCrash.Play();
        panelGameOver.SetWhy(str, curGameScore);
        Invoke("DelayStop", 1.5f);
    }
    void DelayStop()
    {
        panelGameing.gameObject.SetActive(false);
        panelGameOver.OnGameOver();
    }

    /// <summary>
    /// A continued run gets exactly one life whatever LIFE_MAX is, and GodMode is set again for a
    /// new countdown.
    /// </summary>
    public void ContinueGame()
    {
        curLife = 1;
        panelGameing.SetLife(curLife);
        audioSourceBGMRun.Play();
        roadEffectArea.Run();
        panelMain.gameObject.SetActive(false);
        panelGameing.gameObject.SetActive(true);
        panelGameOver.gameObject.SetActive(false);
        carController.ContinueRunReset();
        carController.Play();
        GodMode = true;
    }

    public void PauseGame()
    {

    }

    public void ResumeGame()
    {

    }

    public void OnDriftBegin(float dir)
    {
        if (GodMode)
            return;

        // The sign of dir picks the turn: positive turns left, negative turns right, and zero
        // centres the car.
        if (dir > 0)
            carController.TurnLeft(true);
        else if (dir < 0)
            carController.TurnRight(true);
        else
            carController.TurnMid();

        carDriftBeginPos = carController.AbsolutePosition;
    }

    public void OnDrift()
    {
        if (GodMode)
            return;

        // The distance is truncated to an int. For example, a drift begun at 120.4 that is now at
        // 135.9 scores 15.
        curScore = (int)(carController.AbsolutePosition - carDriftBeginPos);

        panelGameing.SetDriftScore(curScore);
    }

    public void OnDriftEnd()
    {
        if (GodMode)
            return;

        // An unfinished combo is broken before the drift's points are banked.
        if (curCombo > 0)
            OnComboLost();
        
        carController.ResetTurn(0, true);
        // Drift points count toward this run's score and are also added to the stored coin total.
        curGameScore += curScore;
        DataModel.Instance.coin += curScore;
        panelGameing.SetTotalScore(DataModel.Instance.coin);
        panelGameing.SetDriftScore(0);
        PlayOnDriftEnd();
    }

    void OnDriftLine(int lineIdx)
    {
        if (GodMode)
            return;

        carController.OnHitLine(lineIdx);
        PlayOnLine(lineIdx);
    }

    void OnEnterCombo()
    {
    }

    void OnOutCombo()
    {
        if (GodMode)
            return;

        // A combo counts up when the car leaves a combo zone. The new count sets the chime pitch
        // and is passed to ResetTurn.
        curCombo++;
        panelGameing.SetCombo(curCombo);
        PlayOnCombo();

        carController.ResetTurn(curCombo, true);

        panelGameing.SetDriftScore(0);
    }

    /// <summary>
    /// Does nothing when there is no combo, so OnDriftEnd calling it twice cannot replay the tip
    /// sound.
    /// </summary>
    void OnComboLost()
    {
        if (GodMode)
            return;

        if (curCombo > 0)
        {
            curCombo = 0;
            panelGameing.SetCombo(curCombo);
            audioSourceTips.Play();
            panelGameing.OnComboLost();
        }
    }

    /// <summary>
    /// A too-soon, too-late or missed drift each breaks the combo and costs one life, with a short
    /// vibration, or a long one when the run ends. Unlike the other two, this handler leaves the
    /// car's turn and the drift score unchanged.
    /// </summary>
    void OnTooSoon()
    {
        if (GodMode)
            return;

        curCombo = 0;
        panelGameing.SetCombo(curCombo);
        curLife--;
        panelGameing.SetLife(curLife);
        panelGameing.OnTooSoon();

        audioSourceError.Play();
        if (curLife <= 0)
        {
            VibrateHelper.Vibrate(100);
            StopGame("TOO SOON");
        }
        else
            VibrateHelper.Vibrate(30);
    }

    void OnTooLate()
    {
        if (GodMode)
            return;

        curCombo = 0;
        panelGameing.SetCombo(curCombo);
        curLife--;
        panelGameing.SetLife(curLife);
        panelGameing.OnTooLate();

        audioSourceError.Play();

        carController.ResetTurn(0, true);

        panelGameing.SetDriftScore(0);
        if (curLife <= 0)
        {
            VibrateHelper.Vibrate(100);
            StopGame("TOO LATE");
        }
        else
            VibrateHelper.Vibrate(30);
    }

    void OnMiss()
    {
        if (GodMode)
            return;

        curCombo = 0;
        panelGameing.SetCombo(curCombo);
        curLife--;
        panelGameing.SetLife(curLife);
        panelGameing.OnMiss();
        audioSourceError.Play();

        carController.ResetTurn(0, true);

        if (curLife <= 0)
        {
            VibrateHelper.Vibrate(100);
            StopGame("MISS");
        }
        else
            VibrateHelper.Vibrate(30);
    }

    /// <summary>
    /// Not gated by GodMode, so the speed effect plays during the countdown too.
    /// </summary>
    void OnSpeed()
    {
        audioSourceSpeed.Play();
        
        carController.OnSpeed();
    }

    void PlayOnCombo()
    {
        // The combo count is capped at the last AudioStep entry. With five entries, a combo of 7
        // uses index 4.
        int idx = curCombo;
        if (idx >= AudioStep.Length)
            idx = AudioStep.Length - 1;
        audioSourceComb.pitch = AudioStep[idx];
        audioSourceComb.Play();
    }
    void PlayOnDriftEnd()
    {
        audioSourceComb.pitch = 1.0f;
        audioSourceComb.Play();
    }
    void PlayOnLine(int level)
    {
        // Line levels count from 1, so level n uses AudioStep[n-1], capped at the last entry. With
        // five entries, level 8 uses index 4.
        if (level > AudioStep.Length)
            level = AudioStep.Length;
        audioSourceLine.pitch = AudioStep[level - 1];
        audioSourceLine.Play();
    }

    public void ConnectToNext(CurvySplineMoveEventArgs e)
    {
        // Only spline-controller moves that reach a control point with a connection are handled;
        // any other move passes through unchanged.
        if (e.Sender is SplineController && e.ControlPoint.Connection)
        {
            CurvySplineSegment cp = e.ControlPoint;
            SplineController ctrl = e.Sender as SplineController;
            List<CurvySplineSegment> NextCps = null;

            // At the end of jumpAB the car lands on the current B path. Road A, now behind it,
            // gets a new random A path from jumpBA's connections, and the drift zones move to the
            // landing spline.
            if (cp.Spline == pathJumpAB)
            {
                NextCps = pathJumpBA.LastVisibleControlPoint.Connection.OtherControlPoints(pathJumpBA.LastVisibleControlPoint);
                pathA = NextCps[Random.Range(0, NextCps.Count)].Spline;
                roadA.Spline = pathA;
                roadA.Generator.Refresh(false);

                //Move Spline
                e.Follow(pathB.FirstVisibleControlPoint, ConnectionHeadingEnum.Auto);
                // Follow updates the event's spline and TF, which are copied to the controller so
                // it continues from the new position.
                ctrl.Spline = e.Spline;
                ctrl.RelativePosition = e.TF;
                
                roadEffectArea.inputSplinePath.Spline = e.Spline;
                roadEffectArea.ResetAreas();

                audioSourceLand.Play();
                carController.OnLand();
            }
            else if (cp.Spline == pathJumpBA)
            {
                // Mirrors the jumpAB case: the car lands on pathA, and road B is rebuilt with a
                // random B path from jumpAB's connections.
                NextCps = pathJumpAB.LastVisibleControlPoint.Connection.OtherControlPoints(pathJumpAB.LastVisibleControlPoint);
                pathB = NextCps[Random.Range(0, NextCps.Count)].Spline;
                roadB.Spline = pathB;
                roadB.Generator.Refresh(false);

                //Move Spline
                e.Follow(pathA.FirstVisibleControlPoint, ConnectionHeadingEnum.Auto);
                ctrl.Spline = e.Spline;
                ctrl.RelativePosition = e.TF;

                roadEffectArea.inputSplinePath.Spline = e.Spline;
                roadEffectArea.ResetAreas();

                audioSourceLand.Play();
                carController.OnLand();
            }
            else
            {
                NextCps = e.ControlPoint.Connection.OtherControlPoints(cp);

                //Remove variants with greater angle than 90 degrees
                for (int i = NextCps.Count - 1; i >= 0; i--)
                {
                    if (e.AngleTo(NextCps[i]) > 90.0f)
                        NextCps.RemoveAt(i);
                }

                //Move Spline
                e.Follow(NextCps[Random.Range(0, NextCps.Count)], ConnectionHeadingEnum.Auto);
                ctrl.Spline = e.Spline;
                ctrl.RelativePosition = e.TF;

                carController.OnFly();
            }
        }
    }

    public void OnRoadMeshRefush(CurvyCGEventArgs curvyCGEventArgs)
    {
        // The generator's first child holds the generated mesh. It is marked static and placed on
        // layer 10 after each refresh.
        Transform obj = curvyCGEventArgs.Sender.transform.GetChild(0);
        if (obj != null)
        {
            obj.gameObject.isStatic = true;
            obj.gameObject.layer = 10;
        }
    }

    /// <summary>
    /// Only the two music tracks follow the audio setting. The menu music restarts if it is enabled
    /// and not already playing.
    /// </summary>
    public void SetAudio()
    {
        audioSourceBGM.enabled = DataModel.Instance.isAudioOn;
        audioSourceBGMRun.enabled = DataModel.Instance.isAudioOn;
        if (audioSourceBGM.enabled)
        {
            if (!audioSourceBGM.isPlaying)
                audioSourceBGM.Play();
        }
    }
}
