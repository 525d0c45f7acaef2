/*
 * Drives the game host through text commands (scene, wait, key, keyup, click, send, hit) and
 * checks what it writes to the console, the scene objects it leaves and the values it saves in
 * PlayerPrefs. Capture points the console at a fresh writer and returns what an action printed.
 * Run feeds each command line to Host.Run in order. Every test instance clears the saved values
 * and the web root first, so no test inherits another's progress, sound setting or icon list. The
 * host's boot log is captured once, because booting happens only when the class is first used.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of shared/DESIGN.md driven through the host's scenes and commands, then the rules they rest on.
public class JobTests {
    /// <summary>
    /// Boot runs in the static initializer, before the first test instance exists, so its ads lines
    /// are only seen through this saved log and not in any later Capture.
    /// </summary>
    private static readonly string _bootLog = Capture(Host.Boot);

    /// <summary>
    /// xUnit builds a new instance for each test, so this constructor resets shared state per test;
    /// reading _bootLog also confirms that boot has run.
    /// </summary>
    public JobTests() {
        Assert.NotNull(_bootLog);
        PlayerPrefs.values.Clear();
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", null);
    }

    /// <summary>
    /// Console stays pointed at this writer after the call returns, so every Capture starts from an
    /// empty log and sees only its own action's output.
    /// </summary>
    private static string Capture(Action action) {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        action();
        return output.ToString();
    }

    /// <summary>
    /// Each argument is one host command; the returned log covers all of them together, so a sound
    /// asserted on it may come from any one of the lines.
    /// </summary>
    private static string Run(params string[] lines) {
        return Capture(() => Array.ForEach(lines, Host.Run));
    }

    /// <summary>
    /// Finds a scene object by its name and returns the component of type T that the test reads
    /// state from.
    /// </summary>
    private static T Get<T>(string name) {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// Name of the active scene, used to check which screen a transition reached and when.
    /// </summary>
    private static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void StartUpLoadsClipsAndAds() {
        Assert.Contains("ads: started ANDROID_ADMOB_APP_ID", _bootLog);
        Assert.Contains("ads: banner ANDROID_ADMOB_BANNER_UNIT_ID loaded at Top", _bootLog);
        Assert.Contains("ads: interstitial ANDROID_ADMOB_INTERSTITIAL_UNIT_ID loaded", _bootLog);
        // Trim drops the line break, so the clap call must print exactly this one line.
        Assert.Equal("sound Clapping_short", Capture(AudioManager.GetInstance().SoundClap).Trim());
    }

    [Fact]
    public void TitleShowsListedIconsAndOpensTheirStore() {
        // Points the title screen at the web folder copied next to the test binaries, so the icon
        // list is read from disk.
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", Path.Combine(AppContext.BaseDirectory, "web"));
        Run("scene Title", "wait 0.1");
        string[] names = Enumerable.Range(1, 4).Select(i => Get<Text>("IconName" + i).text).ToArray();
        // The own app and the short line are skipped, the first line comes first with NEW, no repeats.
        Assert.Equal("SkyJump", names[0]);
        // Sorting checks which four names are shown without fixing the order of slots two to four.
        Assert.Equal(new[] { "KiteFlyer", "RowBoat", "SkyJump", "SnowBall" }, names.OrderBy(n => n));
        Assert.Equal("skyjump.png", Get<RawImage>("Icon1").texture.name);
        Assert.NotNull(GameObject.Find("IconNew"));
        // The BtnIcon argument is a zero-based slot index, so 0 opens the store page of the first
        // slot.
        Assert.Contains("open https://play.google.com/store/apps/details?id=com.example.skyjump", Run("send Main Camera BtnIcon 0"));
    }

    [Fact]
    public void TitleFallsBackWhenTheListOrAnImageCannotBeHad() {
        // With no web root the title uses its built-in entries: slot three keeps its local name
        // and the LocalIcon3 texture, and BtnIcon 2 opens that slot's page.
        Run("scene Title", "wait 0.1");
        Assert.Equal("達人サーブ", Get<Text>("IconName3").text);
        Assert.Equal("LocalIcon3", Get<RawImage>("Icon3").texture.name);
        Assert.Contains("open https://play.google.com/store/apps/details?id=com.example.expert", Run("send Main Camera BtnIcon 2"));

        string root = Directory.CreateTempSubdirectory().FullName;
        string list = Path.Combine(root, "icons.example/icon/txt/list_android.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(list));
        // Four entries whose image address cannot be loaded, so the names still fill the slots.
        File.WriteAllText(list, string.Concat(Enumerable.Range(1, 4).Select(i => $"app{i} App{i} https://icons.example/none.png https://store.example/{i} 1\n")));
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", root);
        Run("scene Title", "wait 0.1");
        Assert.Equal("App1", Get<Text>("IconName1").text);
        // A slot whose image fails loses its icon object, and no NEW marker is shown for this
        // list.
        Assert.Null(GameObject.Find("Icon1"));
        Assert.Null(GameObject.Find("IconNew"));

        // Fewer other apps than free slots: those are shown once each, and the title does not hang.
        File.WriteAllText(list, "app1 App1 https://icons.example/none.png https://store.example/1 1\napp2 App2 https://icons.example/none.png https://store.example/2 3\n");
        Run("scene Title", "wait 0.1");
        Assert.Equal("App2", Get<Text>("IconName2").text);
        Assert.Contains("open https://store.example/2", Run("send Main Camera BtnIcon 1"));
    }

    [Fact]
    public void SelectOpensUnlockedStagesOnly() {
        // With DB_MAX_STAGE_NO at 3, stage 2 shows its own sprite, stage 3 the red one, and stage
        // 4 the key sprite with an empty label.
        PlayerPrefs.SetInt("DB_MAX_STAGE_NO", 3);
        Run("scene Select");
        Assert.Equal("Btn2", Get<Image>("Btn2").sprite.name);
        Assert.Equal("BtnRed", Get<Image>("Btn3").sprite.name);
        Assert.Equal("BtnKey", Get<Image>("Btn4").sprite.name);
        Assert.Equal("", Get<Button>("Btn4").GetComponentInChildren<Text>().text);
        // A locked stage button plays no scene change.
        Run("click Btn4", "wait 0.1");
        Assert.Equal("Select", Scene);
        Assert.Contains("sound cursor27", Run("click Btn2", "wait 0.1"));
        Assert.Equal("Stage2", Scene);
    }

    [Fact]
    public void PlayHopsPushesFollowsAndGoesBack() {
        Run("scene Stage5");
        Assert.False(Get<Image>("TestBanner").enabled);
        Rigidbody2D body = Get<Rigidbody2D>("PlayerObj");
        // Pressing f plays the hop sound within one short wait.
        Assert.Contains("sound buble03", Run("key f", "wait 0.02"));
        // After a push left and one second, horizontal speed lies between -1.46 and -1.2, the
        // sprite faces left, and the camera sits half a unit below the player within 0.2.
        Run("keyup f", "wait 0.02", "send GameCamera BtnLeft", "wait 1");
        Assert.InRange(body.velocity.x, -1.46f, -1.2f);
        Assert.Equal("left", Get<SpriteRenderer>("PlayerObj").sprite.name);
        Assert.InRange(body.transform.position.y, 5, 7);
        Assert.Equal(body.transform.position.y - 0.5f, Get<Camera>("GameCamera").transform.position.y, 0.2f);
        // Escape leaves the stage for the Result screen.
        Run("key Escape", "wait 0.1");
        Assert.Equal("Result", Scene);
    }

    [Fact]
    public void SpringBouncesAndNeedlePops() {
        // The hit arguments give a tag, the contact normal's x and y, and a third number.
        Run("scene Stage1", "send GameCamera BtnRight");
        Assert.Contains("sound buble03", Run("hit Spring 0 1 -2"));
        // A spring touched from above sets vertical speed to exactly 8.
        Assert.Equal(8, Get<Rigidbody2D>("PlayerObj").velocity.y);
        Transform spring = GameObject.Find("Spring").transform;
        // The spring stretches past 1.25 in height by 0.05 s, then is below its rest height by
        // 0.35 s.
        Run("wait 0.05");
        Assert.True(spring.localScale.y > 1.25f);
        Run("wait 0.3");
        Assert.True(spring.localScale.y < 1);
        // A needle touched from the side pops the player: sound, particle, a miss sprite facing
        // right and a disabled collider.
        string log = Run("hit Needle 1 0 0");
        Assert.Contains("sound gun21", log);
        Assert.Contains("particle ParticleBomb3", log);
        Assert.Equal("miss_right", Get<SpriteRenderer>("PlayerObj").sprite.name);
        Assert.False(Get<Collider2D>("PlayerObj").enabled);
    }

    [Fact]
    public void TouchesAreToldByTheirNormal() {
        Run("scene Stage1", "send GameCamera BtnRight");
        Rigidbody2D body = Get<Rigidbody2D>("PlayerObj");
        // A spring from the side does not bounce.
        Assert.Contains("sound buble02", Run("hit Spring 0.3 0.96 -2"));
        Assert.NotEqual(8, body.velocity.y);
        // With normal (0, 1) the third number picks the result: 2 plays buble02, 0.5 plays gun21;
        // a downward normal plays ball.
        Assert.Contains("sound ball", Run("hit Untagged 0 -1 0"));
        Assert.Contains("sound buble02", Run("hit Untagged 0 1 2"));
        Assert.Contains("sound gun21", Run("hit Untagged 0 1 0.5"));
        // After the gun21 touch, the same touch that gave buble02 reports no contact.
        Assert.Contains("no contact", Run("hit Untagged 0 1 2"));
    }

    [Fact]
    public void ClearUnlocksTheNextStageThenSelect() {
        // Clearing stage 4 with progress at 4 raises it to 5; the stage is still shown at 1.4 s
        // and Select by 1.6 s.
        PlayerPrefs.SetInt("DB_MAX_STAGE_NO", 4);
        string log = Run("scene Stage4", "send GameCamera BtnRight", "hit Goal 0 1 0");
        Assert.Contains("sound power32", log);
        Assert.Contains("particle ParticleClear", log);
        Assert.NotNull(GameObject.Find("MojiClear"));
        Assert.Equal(5, PlayerPrefs.GetInt("DB_MAX_STAGE_NO", 1));
        Run("wait 1.4");
        Assert.Equal("Stage4", Scene);
        Run("wait 0.2");
        Assert.Equal("Select", Scene);
    }

    [Fact]
    public void ReplayKeepsProgressIgnoresMissAndLastStageGoesToClearScreen() {
        // Replaying stage 20 with progress at 21 leaves it at 21, a miss after the goal plays no
        // miss sound, and this stage leads to Clear.
        PlayerPrefs.SetInt("DB_MAX_STAGE_NO", 21);
        string log = Run("scene Stage20", "send GameCamera BtnRight", "hit Goal 0 1 0", "send GameCamera Miss", "wait 1.6");
        Assert.Equal(21, PlayerPrefs.GetInt("DB_MAX_STAGE_NO", 1));
        Assert.DoesNotContain("sound fm007", log);
        Assert.Equal("Clear", Scene);
    }

    [Fact]
    public void FallingOutMissesThenResult() {
        // Falling out shows nothing at 2.2 s, the miss sound and MojiMiss by 2.4 s, and Result
        // between 4.1 s and 4.3 s.
        Run("scene Stage2", "send GameCamera BtnRight", "wait 2.2");
        Assert.Null(GameObject.Find("MojiMiss"));
        Assert.Contains("sound fm007", Run("wait 0.2"));
        Assert.NotNull(GameObject.Find("MojiMiss"));
        Run("wait 1.7");
        Assert.Equal("Stage2", Scene);
        Run("wait 0.2");
        Assert.Equal("Result", Scene);
    }

    [Fact]
    public void EveryFourthResultShowsAnInterstitial() {
        // Eight visits to Result must show exactly two interstitials, four visits apart.
        string[] logs = Enumerable.Range(0, 8).Select(i => Run("scene Result")).ToArray();
        int[] shown = Enumerable.Range(0, 8).Where(i => logs[i].Contains("ads: interstitial shown")).ToArray();
        Assert.Equal(2, shown.Length);
        Assert.Equal(4, shown[1] - shown[0]);
        // The visit that shows an interstitial also loads the next one.
        Assert.Contains("ads: interstitial ANDROID_ADMOB_INTERSTITIAL_UNIT_ID loaded", logs[shown[0]]);
    }

    [Fact]
    public void GameClearClapsThenFlingsTheAudience() {
        // Clear claps on load; audience member 19 is still at 0.9 s and is flung by 1.1 s with
        // spin 500 and x speed -6.
        Assert.Contains("sound Clapping_short", Run("scene Clear"));
        Rigidbody2D audien = Get<Rigidbody2D>("audien_19");
        Run("wait 0.9");
        Assert.Equal(0, audien.angularVelocity);
        Run("wait 0.2");
        Assert.Equal(500, audien.angularVelocity);
        Assert.Equal(-6, audien.velocity.x);
    }

    [Fact]
    public void HelpIsRecordedAsSeen() {
        Run("scene Help");
        // Opening Help stores 1 under DB_HELP_LAYER.
        Assert.Equal(1, PlayerPrefs.GetInt("DB_HELP_LAYER", 0));
    }

    [Fact]
    public void SoundOffSwapsTheButtonsAndSilencesEverySound() {
        // BtnSoundOff stores 0 under DB_SOUND_MUTE, and 0 is the value that silences sound here.
        Run("scene Edit", "click BtnSoundOff");
        Assert.Equal(0, PlayerPrefs.GetInt("DB_SOUND_MUTE", 1));
        Assert.Equal("BtnOn0", Get<Image>("BtnSoundOn").sprite.name);
        Assert.Equal("BtnOff1", Get<Image>("BtnSoundOff").sprite.name);
        // No line starting with "sound " may appear across scenes that normally clap or pop.
        Assert.DoesNotContain("sound ", Run("scene Clear", "scene Stage1", "send GameCamera BtnRight", "hit Needle 1 0 0", "wait 0.5"));
        Run("scene Edit", "click BtnSoundOn");
        Assert.Equal(1, PlayerPrefs.GetInt("DB_SOUND_MUTE", 1));
        Assert.Equal("BtnOn1", Get<Image>("BtnSoundOn").sprite.name);
        Assert.Equal("BtnOff0", Get<Image>("BtnSoundOff").sprite.name);
    }
}
