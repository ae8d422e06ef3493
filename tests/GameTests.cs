/*
 * Checks the game through the stub engine and the example's Host: each test loads GameScene with
 * Game(), advances time with Run and fakes physics contacts with Lay. The assertions read
 * positions, scores, lives, notices, panels, Time.timeScale, the volume and PlayerPrefs. Scenes,
 * Time, Input and PlayerPrefs are static and shared by all tests, so the tests run one at a time,
 * and a value such as the time scale carries over into the next test unless the game resets it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static MainLogic Game(int best = 0, int mute = 0)
    {
        // Cleared first so that LastScores and other keys left by an earlier test read as 0.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("BestScores", best);
        PlayerPrefs.SetInt("IsMute", mute);
        PlayerLoop.sceneBuilder = Build;
        SceneManager.LoadScene("GameScene");
        Run(0.1f);
        return Find<MainLogic>();
    }

    static T Find<T>() => Object.FindObjectOfType<T>();
    static Vector3 At<T>() where T : Component => Find<T>().transform.position;
    static string Notice => Find<NotificationView>().Text.gameObject.activeSelf ? Find<NotificationView>().Text.text : null;
    static bool Steering => Find<HeadController>().enabled;
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void PointerSteersAndTurnsTheHead()
    {
        Game();
        var head = Find<Pursuit>();
        head.IsRotate = true;
        head.Target.transform.rotation = Quaternion.Euler(0, 0, 30);
        Input.mouseHeld = true;
        // Pixel (700, 150) maps to world ((700 − 400)/60, (150 − 300)/60) = (5, −2.5), where the
        // head ends up after the pointer is let go.
        Input.mousePosition = new Vector3(700, 150);
        Run(0.1f);
        Input.mouseHeld = false;
        Input.mousePosition = default;
        Run(0.1f);
        Assert.Equal("(5.00, -2.50)", head.transform.position.ToString());
        Assert.Equal(30, head.transform.rotation.eulerAngles.z, 3);
    }

    [Fact]
    public void HeadSpawnsASlackRopeOfLinks()
    {
        Game();
        var links = Object.FindObjectsOfType<DistanceJoint2D>();
        // Link 149 spawns at −0.075 × 149 = −11.175, so links start 0.075 apart, half the 0.15
        // that the later joints allow.
        Assert.Equal(150, links.Length);
        Assert.Equal(-0.075f * 149, links[149].transform.position.y, 3);
        Assert.Equal((0f, Find<Head>().GetComponent<Rigidbody2D>()), (links[0].distance, links[0].connectedBody));
        Assert.Equal((0.15f, links[0].GetComponent<Rigidbody2D>(), true), (links[1].distance, links[1].connectedBody, links[1].maxDistanceOnly));
    }

    [Fact]
    public void LineFollowsTheChainAndAStretchedGapIsPulledBack()
    {
        Game();
        var links = Object.FindObjectsOfType<Tail>();
        var line = Find<LineRenderer>();
        // The line has 300 points for 150 links, and point 80 sits at link 40's spawn height,
        // −0.075 × 40 = −3.
        Assert.Equal((300, "(0.00, -3.00)"), (line.positionCount, line.GetPosition(80).ToString()));
        for (var i = 41; i < 150; i++)
        {
            // This opens a 0.575 gap between links 40 and 41 (0.075 + 0.5); one frame later the
            // gap is back to 0.158.
            links[i].transform.position -= new Vector3(0, 0.5f);
        }
        Run(0.02f);
        Assert.Equal(0.158f, Vector2.Distance(links[40].transform.position, links[41].transform.position), 3);
    }

    [Fact]
    public void ClampScoresOnceAndCountsOnlyRunsLeavingOnTheOtherSide()
    {
        var logic = Game();
        var clamp = Find<Clamp>();
        Lay(i => Through(At<Clamp>(), i));
        Run(0.1f);
        Assert.Equal((-1, 1, null), (clamp.PierceCount, logic.Scores, Notice));
        // Index 20 − |20 − i| takes the line down to the centre at link 20 and back up the side it
        // came in from.
        Lay(i => Through(At<Clamp>(), 20 - System.Math.Abs(20 - i)));
        Run(0.02f);
        Assert.Equal(0, clamp.PierceCount);
        // Index 40 − i starts link 0 three units below the clamp and makes the line climb through
        // it and leave above.
        Lay(i => Through(At<Clamp>(), 40 - i));
        Run(0.02f);
        Assert.Equal(1, clamp.PierceCount);
    }

    [Fact]
    public void KnobKeepsTheLargestWrapAndScoresOnceForAFullTurn()
    {
        var logic = Game();
        var knob = Find<Knob>();
        // Two runs lie on the circle, links 0–10 and 15–19; 257–259° is 4.5 radians, nine
        // 0.5-radian steps of the longer run, and the shorter run's 2 radians are not added on.
        Lay(i => i < 11 || i is >= 15 and < 20 ? Around(At<Knob>(), i) : new Vector2(5 + i * 0.15f, 0));
        Run(0.02f);
        Assert.InRange(knob.Degrees, 257, 259);
        Assert.Equal(0, logic.Scores);
        Lay(i => Around(At<Knob>(), i));
        Run(0.1f);
        Assert.True(knob.Degrees >= 360);
        Assert.Equal(1, logic.Scores);
    }

    [Fact]
    public void JellyfishStingsOnceButNotTheLastTwentyLinks()
    {
        var logic = Game();
        var line = Find<LineRenderer>();
        // Index i − 115 puts only links 133–137 in reach, all among the last 20 of 150 (130–149),
        // so no life is lost.
        Lay(i => Through(At<Medusa>(), i - 115));
        Run(0.1f);
        Assert.Equal(3, logic.Health);
        Lay(i => Through(At<Medusa>(), i));
        Run(0.1f);
        Assert.Equal(Color.red, line.colorGradient.colorKeys[0].color);
        Run(0.2f);
        Assert.Equal((Color.white, 2, "Ouch!"), (line.colorGradient.colorKeys[0].color, logic.Health, Notice));
        Run(3);
        Assert.Null(Notice);
    }

    [Fact]
    public void ScoresMovePlusOneUpdateLabelsShowTheRecordOnceAndGiveLivesOnExactMultiples()
    {
        var logic = Game(best: 2);
        logic.Mistake();
        logic.AddScores(1, new Vector3(1, 2));
        Assert.Equal((true, "(1.00, 2.00)", "Scores: 1"), (logic.PlusOneText[0].activeSelf, logic.PlusOneText[0].transform.position.ToString(), logic.ScoresLabels[1].text));
        logic.AddScores(2, default);
        Assert.Equal("New record!", Notice);
        // The total goes to 197 and then 207, stepping over 100 and 200 without landing on them,
        // and no life comes back; the next step lands exactly on 400 and brings back the third
        // life.
        logic.AddScores(194, default);
        logic.AddScores(10, default);
        Assert.Equal(2, logic.Health);
        logic.AddScores(193, default);
        logic.AddScores(1, default);
        Assert.Equal((3, "+1 HP"), (logic.Health, Notice));
        logic.AddHealth();
        Assert.Equal(3, logic.Health);
    }

    [Fact]
    public void MistakesHideLivesAndTheLastEndsTheRun()
    {
        // A best of 100 is beaten by 150, so New Record shows; a best of 200 is not beaten and
        // stays saved.
        foreach (var best in new[] { 100, 200 })
        {
            var logic = Game(best);
            logic.AddScores(150, default);
            logic.Mistake();
            Assert.Equal((false, "Ouch!", 1f), (logic.HealthObjects[2].activeSelf, Notice, Time.timeScale));
            logic.Mistake();
            logic.Mistake();
            Assert.Equal((0f, true, false), (Time.timeScale, logic.FinishPanel.activeSelf, Steering));
            Assert.Equal((150, System.Math.Max(best, 150), best < 150), (PlayerPrefs.GetInt("LastScores"), PlayerPrefs.GetInt("BestScores"), logic.NewRecordText.activeSelf));
            Input.PressKey(KeyCode.Escape);
            Run(0.02f);
            Assert.False(logic.PausePanel.activeSelf);
        }
    }

    [Fact]
    public void RunStartsTheHintLevelOnlyForALowBestAndSetsTheSound()
    {
        var logic = Game();
        var generator = logic.GetComponent<LevelGenerator>();
        // With a low best the hint part 0 is placed first, so part 1 is next, and IsMute 0 leaves
        // the sound on.
        Assert.Equal((true, 1, true, false, 1f), (generator.enabled, generator.PartIndex, logic.HpHint.gameObject.activeSelf, logic.SoundToggle.isOn, AudioListener.volume));
        Run(5);
        Assert.False(logic.HpHint.gameObject.activeSelf);
        // A best of 50 skips the hint, so part 1 comes first and 2 is next; with IsMute 1 the
        // toggle is on and the volume is 0.
        logic = Game(best: 50, mute: 1);
        Assert.Equal((2, false, true, 0f), (logic.GetComponent<LevelGenerator>().PartIndex, logic.HpHint.gameObject.activeSelf, logic.SoundToggle.isOn, AudioListener.volume));
    }

    [Fact]
    public void EscapeOrTheBackgroundPausesAndResumeUndoesIt()
    {
        var logic = Game();
        Input.PressKey(KeyCode.Escape);
        Run(0.02f);
        Assert.Equal((0f, true, false), (Time.timeScale, logic.PausePanel.activeSelf, Steering));
        logic.Resume();
        Assert.Equal((1f, false, true), (Time.timeScale, logic.PausePanel.activeSelf, Steering));
        logic.SendMessage("OnApplicationPause", true);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void BackSavesTheScoresAndLoadsTheMenuAfterAFifthOfASecond()
    {
        var logic = Game(best: 5);
        logic.AddScores(7, default);
        // The menu is not up after 0.1 seconds but is after 0.3, and the scores are saved on the
        // way.
        logic.Pause();
        logic.Back();
        Run(0.1f);
        Assert.Equal(("GameScene", true), (Scene, logic.NewRecordText.activeSelf));
        Run(0.2f);
        Assert.Equal(("MenuScene", 7, 7), (Scene, PlayerPrefs.GetInt("LastScores"), PlayerPrefs.GetInt("BestScores")));
    }

    [Fact]
    public void MenuSetsTheVolumeQuitsAndLoadsAScene()
    {
        Game();
        SceneManager.LoadScene("MenuScene");
        Run(0.02f);
        var actions = Find<Actions>();
        actions.SetVolume(true);
        Assert.Equal((0f, 1), (AudioListener.volume, PlayerPrefs.GetInt("IsMute")));
        actions.SetVolume(false);
        Assert.Equal((1f, 0), (AudioListener.volume, PlayerPrefs.GetInt("IsMute")));
        Application.hasQuit = false;
        actions.Quit();
        Assert.True(Application.hasQuit);
        // With the time scale at 0 the load still lands, so its wait does not run on scaled time.
        Time.timeScale = 0;
        actions.LoadScene("GameScene");
        Run(0.1f);
        Assert.Equal("MenuScene", Scene);
        Run(0.2f);
        Assert.Equal("GameScene", Scene);
    }

    [Fact]
    public void PartsPlaceTheirItemsAndFollowEachOtherPastTheHintPart()
    {
        var generator = Game().GetComponent<LevelGenerator>();
        Assert.True(Find<Clamp>().transform.parent.GetComponent<PrefabInstantiate>());
        Assert.Equal("(-3.00, 2.00)", At<Clamp>().ToString());
        Find<Head>().enabled = false;
        // Ten seconds on, part 1 (y = 3) is placed and part 0 deactivated, so At finds only the
        // new clamp; ten more seconds place part 2 and wrap the index back to 1.
        Run(10);
        Assert.Equal((2, "(-3.00, 3.00)"), (generator.PartIndex, At<Clamp>().ToString()));
        Run(10);
        Assert.Equal(1, generator.PartIndex);
    }
}
