/*
 * Drives the example drift scene through Play's helpers. Each test starts from Play.Fresh, which
 * points PlayerPrefs at a new temporary file, seeds the coins, forgets the DataModel singleton and
 * builds the scene, so no progress carries over between tests. Time moves only through Run or
 * Until, and input only through Click, Down, Up and Drag. Shows matches one whole line of the
 * scene's text dump. Engine and DataModel are static, so the tests rely on Play.cs turning off
 * parallel runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void StartShowsSavedCoinsIdlesOnTheLoopAndPlaysMusic()
    {
        // The 42 is written into the fresh preferences before the scene is built, so the main
        // canvas reads it on start.
        var s = Play.Fresh(42);
        Assert.True(s.Shows("canvas/main/coin: 42"));
        Assert.False(s.hud.gameObject.activeSelf);
        Assert.Same(s.game.pathWait, s.car.Spline);
        float at = s.car.AbsolutePosition;
        s.Run(1);
        // Compared to one decimal place: one second on the wait path adds exactly waitSpeed to the
        // position.
        Assert.Equal(at + s.car.waitSpeed, s.car.AbsolutePosition, 1);
        Assert.True(s.Audio(2).isPlaying);
    }

    [Fact]
    public void SoundToggleIsSavedAndSwitchesIconAndMusic()
    {
        var s = Play.Fresh();
        Assert.True(s.Click("btn_sound"));
        // A new Model reads the preferences again, so this checks that the toggle reached
        // PlayerPrefs and not just the live instance.
        Assert.False(new Model().isAudioOn);
        Assert.Equal("soundOff", s.main.sound.sprite.name);
        Assert.False(s.Audio(2).isPlaying);
        Assert.True(s.Click("btn_sound"));
        Assert.Equal("soundOn", s.main.sound.sprite.name);
        Assert.True(s.Audio(2).isPlaying && s.Audio(7).enabled);
    }

    [Fact]
    public void RunCountsDownWithTheCarsLivesAndIgnoresTouchesUntilGo()
    {
        var s = Play.Fresh();
        Assert.True(s.Click("btn_start"));
        Assert.True(s.Shows("hud/lifeNode/num_life: 3"));
        var touch = s.hud.touchImg.GetComponent<UnityEngine.EventSystems.EventTrigger>();
        Assert.False(touch.enabled);
        // The extra 0.05 s keeps each check clear of the moment the countdown text changes.
        s.Run(2.05f);
        Assert.True(s.Shows("hud/text: 2"));
        s.Run(1);
        Assert.True(s.Shows("hud/text: 1"));
        s.Run(1);
        Assert.True(s.Shows("hud/text: GO") && touch.enabled);
        // A press made right at GO still counts as too soon.
        s.Down();
        Assert.True(s.Shows("hud/txt_toosoon: TOO SOON"));
    }

    [Fact]
    public void ReleasedDriftBanksItsDistance()
    {
        var s = Play.Fresh(5);
        s.Go();
        s.Until(() => s.car.AbsolutePosition >= 112.5f);
        s.Down();
        s.Run(0.25f);
        // After a quarter second of holding, the car body is turned to -30 degrees, compared to
        // one decimal place.
        Assert.Equal(-30, s.car.GetCar().transform.localEulerAngles.y, 1);
        int score = int.Parse(s.hud.driftscore.text);
        Assert.InRange(score, 4, 5);
        s.Up();
        // Releasing adds the drift score to the coins: with the 5 from Fresh and a score of 4, the
        // total is 9, shown both in DataModel and on the HUD.
        Assert.Equal(5 + score, DataModel.Instance.coin);
        Assert.True(s.Shows("hud/totalscore: " + (5 + score)));
        Assert.DoesNotContain("driftscore", s.Show());
    }

    [Fact]
    public void PerfectsBuildAComboAndABrokenStreakIsLost()
    {
        var s = Play.Fresh();
        s.Go();
        // Presses 6 units before the given position and releases on it.
        void Perfect(float line)
        {
            s.Until(() => s.car.AbsolutePosition >= line - 6);
            s.Down();
            s.Until(() => s.car.AbsolutePosition >= line);
            s.Up();
        }
        Perfect(120);
        Assert.True(s.Shows("hud/txt_perfect: PERFECT"));
        Perfect(166);
        Assert.True(s.Shows("hud/txt_combo: COMBO"));
        s.Run(0.3f);
        Assert.True(s.Shows("hud/num_combo: 1"));
        Assert.True(s.hud.comboEffect[0].activeSelf);
        // Called directly to check that setting the combo hides the moving combo number.
        s.hud.SetCombo(2);
        Assert.False(s.hud.num_comboMove.gameObject.activeSelf);
        s.Until(() => s.game.pathBList.Contains(s.car.Spline) && s.car.AbsolutePosition >= 20);
        s.Down();
        s.Until(() => s.Shows("hud/txt_combolsot: COMBO LOST"));
        Assert.InRange(s.car.AbsolutePosition, 20.5f, 21.5f);
    }

    [Fact]
    public void MistakesCostLivesAndTheLastEndsTheRun()
    {
        var s = Play.Fresh();
        s.Go();
        // A press and release straight after GO costs a life, taking the 3 lives shown at start
        // down to 2.
        s.Down();
        s.Up();
        Assert.True(s.Shows("hud/txt_toosoon: TOO SOON"));
        Assert.True(s.Shows("hud/lifeNode/num_life: 2"));
        s.Until(() => s.car.AbsolutePosition >= 113);
        s.Down();
        s.Until(() => s.Shows("hud/txt_toolate: TOO LATE"));
        Assert.True(s.Shows("hud/lifeNode/num_life: 1"));
        s.Up();
        s.Until(() => s.Shows("hud/txt_miss: MISS"));
        Assert.InRange(s.car.AbsolutePosition, 176, 177);
        float stop = s.car.AbsolutePosition;
        // Once MISS ends the last life, the car stays where it is and the HUD gives way to the
        // game-over panel, which names the cause.
        s.Run(1.6f);
        Assert.Equal(stop, s.car.AbsolutePosition);
        Assert.False(s.hud.gameObject.activeSelf);
        Assert.True(s.Shows("over/whyText: MISS"));
    }

    [Fact]
    public void RunJumpsFromRoadToRoadAndRebuildsTheAreas()
    {
        var s = Play.Fresh();
        // Lives are raised so that a run with no input can miss many times without ending while
        // the car jumps between roads.
        s.game.LIFE_MAX = 99;
        s.Click("btn_start");
        s.Until(() => s.car.Spline == s.game.pathJumpAB);
        Assert.True(s.car.effectFly.activeSelf);
        s.Until(() => s.game.pathBList.Contains(s.car.Spline));
        Assert.True(s.car.effectLand.activeSelf && !s.car.effectFly.activeSelf);
        Assert.Same(s.car.Spline, s.game.roadB.Spline);
        Assert.Same(s.car.Spline, s.areas.inputSplinePath.Spline);
        var nextA = s.game.roadA.Spline;
        Assert.Contains(nextA, s.game.pathAList);
        s.Until(() => s.car.Spline == s.game.pathJumpBA);
        s.Until(() => s.car.Spline != s.game.pathJumpBA);
        Assert.Same(nextA, s.car.Spline);
        Assert.Same(nextA, s.areas.inputSplinePath.Spline);
        s.Until(() => s.car.AbsolutePosition > 31);
        Assert.True(s.Shows("hud/txt_miss: MISS"));
        var mesh = s.game.roadA.Generator.transform.GetChild(0).gameObject;
        Assert.True(mesh.isStatic && mesh.layer == 10);
    }

    [Fact]
    public void SpeedStripPlaysTheSpeedSoundAndEffect()
    {
        var s = Play.Fresh();
        s.Click("btn_start");
        s.Until(() => s.car.effectSpeed.activeSelf);
        Assert.InRange(s.car.AbsolutePosition, 200, 201);
        Assert.True(s.Audio(4).isPlaying);
    }

    /// <summary>
    /// Each immediate press and release costs one life as too soon, so three pairs use up the
    /// default 3 lives; the last 1.6 s lets the game-over panel appear.
    /// </summary>
    static void LoseAllLives(DriftScene s)
    {
        for (int i = 0; i < 3; i++)
        {
            s.Down();
            s.Up();
        }
        s.Run(1.6f);
    }

    [Fact]
    public void GameOverOffersAReviveThenShowsTheResult()
    {
        var s = Play.Fresh();
        s.Go();
        LoseAllLives(s);
        Assert.True(s.Shows("over/timeNode/time: REVIVE"));
        // Five seconds lets the revive offer run out, after which only the result is shown.
        s.Run(5);
        Assert.DoesNotContain("REVIVE", s.Show());
        Assert.True(s.Shows("over/title: GAME OVER"));

        Assert.True(s.Click("btn_restart"));
        // Waits through the countdown to GO, as Play.Go does.
        s.Run(4.05f);
        LoseAllLives(s);
        Assert.True(s.Click("btn_revive"));
        s.Run(0.2f);
        Assert.False(s.over.gameObject.activeSelf);
        Assert.True(s.Shows("hud/lifeNode/num_life: 1"));
        s.Run(4);
        Assert.True(s.Shows("hud/text: GO"));
        s.Until(() => s.over.gameObject.activeSelf);
        s.Run(0.3f);
        Assert.DoesNotContain("REVIVE", s.Show());
        // The second game over in the same run offers no revive, and the result shows no coins
        // earned.
        Assert.True(s.Shows("over/coinNode/coinTxt: +0"));
        Assert.True(s.Find("btn_restart").activeSelf && s.Find("btn_share").activeSelf);
    }

    [Fact]
    public void ShopSellsCarsForCoinsOrVideosAndTakesTheLastUnlockedCar()
    {
        // With 350 coins the 300 price of car2 is affordable, leaving the 50 checked after buying.
        var s = Play.Fresh(350);
        Assert.True(s.Click("btn_shop"));
        Assert.True(s.Click("car2"));
        Assert.True(s.Shows("shop/btn_coin/btn_coin_text: 300"));
        Assert.True(s.Shows("shop/btn_ads/btn_ads_text: 0/2"));
        Assert.True(s.Shows("shop/carLife: 5"));
        Assert.True(s.Click("btn_coin"));
        Assert.Equal(50, DataModel.Instance.coin);
        Assert.True(s.Shows("shop/btn_coin/btn_coin_text: UNLOCKED"));
        s.Run(1);

        s.Drag("list", 200, 500);
        s.Run(0.5f);
        Assert.True(s.Shows("shop/carLife: 4"));
        Assert.InRange(s.shop.scrollRectController.GetComponent<ScrollRectCenter>().content.localPosition.x, -301, -299);
        Assert.False(s.Click("btn_coin"));
        Assert.True(s.Click("btn_ads"));
        s.Run(0.2f);
        Assert.True(s.Shows("shop/btn_ads/btn_ads_text: 1/1"));
        Assert.True(s.Click("btn_ads"));
        Assert.True(DataModel.Instance.isCarUnlock(1));
        s.Run(1);

        s.Drag("preview", 300, 100);
        // Dragging the preview turns the car; taking the angle mod 360 ignores any full turns.
        Assert.Equal(40, s.car.GetCar().transform.localEulerAngles.y % 360, 1);
        Assert.True(s.Click("car1"));
        Assert.True(s.Find("car1").GetComponent<AudioSource>().isPlaying);
        Assert.True(s.Click("btn_close"));
        // Closing the shop takes the life count of the car chosen last, 4, as the run's lives.
        Assert.Equal(4, s.game.LIFE_MAX);
        Assert.True(s.car.cars[1].activeSelf && !s.car.cars[2].activeSelf);
    }

    [Fact]
    public void ProgressIsReadBackOnTheNextLaunch()
    {
        Play.Fresh();
        var m = DataModel.Instance;
        m.coin = 77;
        m.curScore = 500;
        m.isAudioOn = false;
        m.isGiftShow = true;
        m.SetUnlockCar(2);
        m.WatchVideoCount = 3;
        // Setting the same path drops the cached values, so the reads below come from the file and
        // pass only if the values were written there.
        PlayerPrefs.file = PlayerPrefs.file;
        var next = new Model();
        // The score set as curScore is read back as maxScore.
        Assert.Equal((77, 500, false, true, true, 3), (next.coin, next.maxScore, next.isAudioOn, next.isGiftShow, next.isCarUnlock(2), next.WatchVideoCount));
        Assert.Equal(5, next.GetCarCfg(2).life);
    }

    /// <summary>
    /// Counts its frames; only constructing one is enough for the scene to tick it, as the test
    /// below relies on.
    /// </summary>
    class Tick : ScheduleItemBase
    {
        public int frames;
        public override void Update(float dt) => frames++;
    }

    class Spawn : ScheduleItemBase
    {
        public Tick child;
        /// <summary>
        /// Makes its child during its first tick, so the child misses that frame.
        /// </summary>
        public override void Update(float dt) => child ??= new Tick();
    }

    [Fact]
    public void ScheduleTicksRegisteredItemsEachFrame()
    {
        var s = Play.Fresh();
        var spawn = new Spawn();
        var tick = new Tick();
        s.Run(0.5f);
        // Half a second of 1/60 s steps is 30 frames; the spawned child joins one frame late and
        // so counts 29.
        Assert.Equal((30, 29), (tick.frames, spawn.child.frames));
        Play.Fresh().Run(0.5f);
        // A new scene no longer ticks items from the old one, so the count stays at 30.
        Assert.Equal(30, tick.frames);
    }
}
