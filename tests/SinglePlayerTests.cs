using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Jobs 1 to 11 through the example's scenes, in fixed frames of 0.1 s.</summary>
public class SinglePlayerTests : IDisposable
{
    /// <summary>
    /// A fresh prefs file for each test, since xUnit builds a new instance per test; saved choices
    /// never leak from one test into the next.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    public SinglePlayerTests()
    {
        // These are set before Start() below, so the booted scenes run with them.
        Environment.SetEnvironmentVariable("STUB_PREFS", prefs);
        Environment.SetEnvironmentVariable("STUB_REACHABILITY", "ReachableViaLocalAreaNetwork");
        Environment.SetEnvironmentVariable("STUB_NET_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("STUB_MASTER_DIR", Directory.CreateTempSubdirectory().FullName);
        Start();
    }

    public void Dispose() => File.Delete(prefs);

    /// <summary>
    /// Also called in the middle of a test to simulate a restart that keeps the same prefs file.
    /// </summary>
    static void Start()
    {
        SceneManager.Reset();
        Scenes.Boot();
        // One frame so that first-frame work has run before a test looks at the scene.
        SceneManager.Step(0.1f);
    }

    /// <summary>Frames of 0.1 s; with sleep, real time passes too, for ping and HTTP replies.</summary>
    static void Run(float seconds, int sleep = 0)
    {
        // Rounded because float products can land just above a whole number; without it 0.3f would
        // run 4 frames instead of 3.
        for (var i = 0; i < Math.Round(seconds * 10); i++)
        {
            SceneManager.Step(0.1f);
            // With sleep 0 this only yields, so no real time passes.
            Thread.Sleep(sleep);
        }
    }

    /// <summary>
    /// GameObject.Find skips inactive objects, so this also tells a hidden object from a shown one.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;

    /// <summary>
    /// Substring match: "faild to connect" also counts the longer message, and "[Heyzap]
    /// interstitial" counts every interstitial line.
    /// </summary>
    static int Logged(string text) => Debug.history.Count(l => l.Contains(text));

    static void Key(string name)
    {
        Input.PressKey(name);
        SceneManager.Step(0.1f);
    }

    [Fact]
    public void SoundChoiceIsSavedRestoredAndApplied()
    {
        // Clicking SoundOnClick turns sound off, so the saved value is "False".
        Program.Click("SoundOnClick");
        SceneManager.Step(0.1f);
        Assert.Equal("False", PlayerPrefs.GetString("SoundOn"));
        Assert.True(AudioListener.pause);
        Assert.Equal(0, AudioListener.volume);

        // The restart reads the saved "False" back and applies it without another click.
        Start();
        Assert.True(Active("SoundOffObj"));
        Assert.False(Active("SoundOnObj"));
        Assert.True(AudioListener.pause);

        Program.Click("SoundOffClick");
        SceneManager.Step(0.1f);
        Assert.False(AudioListener.pause);
        Assert.Equal(1, AudioListener.volume);
        Start();
        Assert.True(Active("SoundOnObj"));
    }

    [Fact]
    public void EscapeTogglesTheQuitDialogAndYesQuits()
    {
        Key("escape");
        Assert.True(Active("QuitDailog"));
        Assert.False(Active("Menu"));
        Key("escape");
        Assert.False(Active("QuitDailog"));
        // Escape opens the dialog again so that "no" has something to close.
        Key("escape");
        Program.Click("no");
        SceneManager.Step(0.1f);
        Assert.False(Active("QuitDailog"));
        Key("escape");
        Program.Click("yes");
        Assert.True(Application.quit);
    }

    [Fact]
    public void SinglePlayerButtonsLoadTheirScenes()
    {
        Program.Click("Play");
        Assert.True(Active("singlePlayer"));
        // Order matters: each button is clicked in the scene that the previous click loaded.
        foreach (var (button, scene) in new[] { ("PlayHide", "hide"), ("Restart", "MainMenu"), ("PlaySeek", "seek"), ("BacktoMenu", "MainMenu") })
        {
            Program.Click(button);
            SceneManager.Step(0.1f);
            Assert.Equal(scene, SceneManager.current);
        }
    }

    [Fact]
    public void AReplyToThePingLoadsGamePlay()
    {
        Program.Click("LoadScene");
        // Polls for up to about 1 s of real time and stops as soon as the ping reply changes the
        // scene.
        for (var i = 0; i < 20 && SceneManager.current == "MainMenu"; i++) Run(0.1f, 50);
        Assert.Equal("GamePlay", SceneManager.current);
        // Later tests must not start with this connection still open.
        Network.Disconnect();
    }

    [Theory]
    [InlineData("NotReachable")]
    [InlineData("ReachableViaCarrierDataNetwork")]
    public void NoConnectionShowsThePanelThatEscapeCloses(string reachability)
    {
        // Only a local-area connection counts; carrier data shows the panel too.
        Environment.SetEnvironmentVariable("STUB_REACHABILITY", reachability);
        Program.Click("LoadScene");
        SceneManager.Step(0.1f);
        Assert.True(Active("NoInternetConnection"));
        Assert.False(Active("Menu"));
        // While the panel is open, escape closes only the panel; it takes a second escape to open
        // the quit dialog.
        Key("escape");
        Assert.False(Active("NoInternetConnection"));
        Assert.False(Active("QuitDailog"));
        Assert.Equal("MainMenu", SceneManager.current);
        Key("escape");
        Assert.True(Active("QuitDailog"));

        Program.Click("LoadScene");
        Program.Click("BackFromNoConnection");
        Assert.False(Active("NoInternetConnection"));
    }

    [Fact]
    public void ShareAndMoreAppsHandOnTheirText()
    {
        Program.Click("ShareFunction");
        Program.Click("Moreapps");
        Assert.Equal(1, Logged("[Share] Pets Hide N Seek - Multiplayer https://play.google.com/store/apps/details?id=com.example.multiplayer.hide.seek.pets"));
        Assert.Equal(1, Logged("[Browser] open https://play.google.com/store/apps/dev?id=DEVELOPER_ID"));
    }

    [Fact]
    public void AdsAreCachedThenShown()
    {
        Program.Click("MainMenuAD");
        Assert.Equal(1, Logged("interstitial not available"));
        // The interstitial is fetched within 3.1 s, the rewarded video only within about 5 s.
        Run(3.1f);
        Assert.Equal(1, Logged("interstitial fetched"));
        Assert.Equal(0, Logged("rewarded video fetched"));
        Run(2);
        Assert.Equal(1, Logged("rewarded video fetched"));
        Program.Click("PauseMenuAD");
        Assert.Equal(1, Logged("interstitial shown"));

        // With no connection the rewarded video is refused even though it is cached.
        Environment.SetEnvironmentVariable("STUB_REACHABILITY", "NotReachable");
        Program.Click("HeyZapShowIncentivizedVideo");
        Assert.Equal(0, Logged("rewarded video shown"));
        Environment.SetEnvironmentVariable("STUB_REACHABILITY", "ReachableViaLocalAreaNetwork");
        Program.Click("HeyZapShowIncentivizedVideo");
        Assert.Equal(1, Logged("rewarded video shown"));

        Program.Click("HeyZapShowBanner");
        Program.Click("HeyZapHideBanner");
        Assert.Equal(1, Logged("banner shown at bottom"));
        Assert.Equal(1, Logged("banner hidden"));

        // Two taps, 0.3 s apart: together they open the mediation test suite and show a second
        // interstitial.
        Input.AddTouch(100, 300, 0.1f);
        Run(0.3f);
        Input.AddTouch(100, 400, 0.1f);
        Run(0.3f);
        Assert.Equal(1, Logged("mediation test suite"));
        Assert.Equal(2, Logged("interstitial shown"));
    }

    static Vector3 PlayerPosition => GameObject.FindGameObjectWithTag("Player1").transform.position;

    [Fact]
    public void WalkingIntoTheSeekerLosesWithOneAd()
    {
        // Gives the interstitial time to be fetched, so the YouWin click at the end can show it.
        Run(3);
        Program.Click("PlayHide");
        Run(0.2f);
        Input.SetAxis("Vertical", 1);
        Run(0.5f);
        var cat = GameObject.Find("cat").GetComponent<Animation>();
        Assert.Equal("Run Cat", cat.clip);
        Assert.True(Time.time - cat.started > 0.3f, "the run is not restarted each frame");
        Assert.InRange(PlayerPosition.z, 2.3f, 3.1f);
        Run(1.5f);
        // The loss is logged at once, but its panel only appears about 2 s later.
        Assert.Equal(1, Logged("Triggered so u lose"));
        Assert.False(Active("youLoseGame"));
        Run(2);
        Assert.True(Active("youLoseGame"));
        Assert.False(Active("gamePlay"));
        Program.Click("YouWin");
        Assert.Equal(1, Logged("interstitial shown"));
    }

    [Fact]
    public void HidingTimeHidesTheMessageAndHalvesTheSpeed()
    {
        Program.Click("PlayHide");
        Run(0.3f);
        Assert.True(Active("hideYourSelf"));
        Assert.Equal("14", GameObject.Find("hidtimetxt").GetComponent<Text>().text);
        Run(15);
        Assert.False(Active("hideYourSelf"));
        Assert.Equal("0", GameObject.Find("hidtimetxt").GetComponent<Text>().text);
        Input.SetAxis("Vertical", 1);
        Run(0.5f);
        // About half the 2.3 to 3.1 reached in the same 0.5 s before the hiding time ran out.
        Assert.InRange(PlayerPosition.z, 1.1f, 1.6f);

        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", -1);
        Run(1);
        var forward = GameObject.FindGameObjectWithTag("Player1").transform.TransformDirection(Vector3.forward);
        // forward.x of 0.17 to 0.18 is the sine of a turn of about 10 degrees.
        Assert.InRange(forward.x, 0.17f, 0.18f);
    }

    [Fact]
    public void TheCountdownEndsInAWinWithOneAd()
    {
        Run(3);
        Program.Click("PlayHide");
        // The win must come between 99 and 102.5 s after PlayHide, not before.
        Run(99);
        Assert.False(Active("youWinGame"));
        Run(3.5f);
        Assert.Equal("0", GameObject.Find("txt").GetComponent<Text>().text);
        Assert.True(Active("youWinGame"));
        Assert.False(Active("Player"));
        Assert.Equal(1, Logged("interstitial shown"));
    }

    [Fact]
    public void PauseAndResumeInBothModes()
    {
        Program.Click("PlayHide");
        Run(0.2f);
        Program.Click("PauseHide");
        SceneManager.Step(0.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Active("PauseGame"));
        Assert.False(GameObject.Find("Player").GetComponent<PlayerMoveToHide>().enabled);
        Assert.False(GameObject.Find("seeked").GetComponent<SeekerChildMovement>().enabled);
        Program.Click("ResumeHide");
        Assert.Equal(1, Time.timeScale);
        Assert.True(GameObject.Find("Player").GetComponent<PlayerMoveToHide>().enabled);
        Assert.True(GameObject.Find("seeked").GetComponent<SeekerChildMovement>().enabled);

        Program.Click("PlaySeek");
        Run(0.2f);
        var seeker = GameObject.Find("SeekPlayer");
        Program.Click("PauseSeek");
        SceneManager.Step(0.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Active("Player"));
        Assert.False(seeker.GetComponent<PlayerMove>().enabled);
        Assert.False(GameObject.Find("seeked").GetComponent<HiddenChildMovement>().enabled);
        Program.Click("ResumeSeek");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Active("Player"));
        Assert.True(seeker.GetComponent<PlayerMove>().enabled);
        // Two pauses, one interstitial each.
        Assert.Equal(2, Logged("[Heyzap] interstitial"));
        Program.Click("PauseSeek");
        // Restart while paused must put timeScale back to 1, or the next scene would stay frozen.
        Program.Click("Restart");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void MovmentsMovesThePetByButtonsKeysAndTouch()
    {
        var pet = (GameObject)UnityEngine.Object.Instantiate(Scenes.PlayerPrefab(), Vector3.zero, Quaternion.identity);
        var move = pet.GetComponent<Movments>();
        Func<string, string> clip = name => pet.transform.FindChild(name).GetComponent<Animation>().clip;
        SceneManager.Step(0.1f);
        Assert.Equal("sit down 2", clip("cat"));
        move.run();
        Assert.Equal("Run Cat", clip("cat"));
        move.Stop();
        Assert.Equal("Idle 2 Cat", clip("cat"));
        move.rund();
        Assert.Equal("Run Dog", clip("dog"));
        move.Stopd();
        Assert.Equal("Idle Dog", clip("dog"));
        var z = pet.transform.position.z;
        Assert.InRange(z, 1.9f, 2.1f);

        Input.HoldKey("up", 0.45f);
        Run(1);
        Assert.InRange(pet.transform.position.z - z, 1.9f, 2.1f);

        // Static flag; it is reset at the end so other tests get keyboard control back.
        Movments.activeJoyStick = true;
        SceneManager.Step(0.1f);
        // The touch's distance across the screen sets the speed: at 15% width about 3 units in 0.3
        // s, at 3% about half that, at 27% the pet sits.
        Input.AddTouch(Screen.width * 0.15f, Screen.height * 0.65f, 0.25f);
        z = pet.transform.position.z;
        Run(0.3f);
        Assert.InRange(pet.transform.position.z - z, 2.9f, 3.1f);
        Assert.Equal("Idle 2 Cat", clip("cat"));
        Input.AddTouch(Screen.width * 0.03f, Screen.height * 0.65f, 0.25f);
        z = pet.transform.position.z;
        Run(0.3f);
        Assert.InRange(pet.transform.position.z - z, 1.4f, 1.6f);
        Input.AddTouch(Screen.width * 0.27f, Screen.height * 0.65f, 0.25f);
        Run(0.3f);
        Assert.Equal("sit down 2", clip("cat"));
        Movments.activeJoyStick = false;
    }

    [Fact]
    public void TheCameraFollowsItsTargetsXAndZ()
    {
        var camera = new GameObject("Main Camera").AddComponent<ArielViewCam>();
        camera.transform.position = new Vector3(0, 20, 0);
        SceneManager.Step(0.1f);
        camera.target = new GameObject("target").transform;
        camera.target.position = new Vector3(3, 1, 4);
        SceneManager.Step(0.1f);
        Assert.Equal("(3.00, 20.00, 4.00)", camera.transform.position.ToString());
    }

    [Fact]
    public void TheConnectionCheckPrintsAndChecksAgain()
    {
        // Takes a free port and closes it again, so the first check is refused; the same port is
        // opened for real afterwards.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Environment.SetEnvironmentVariable("STUB_NET_HOST", "127.0.0.1:" + port);
        SceneManager.LoadScene("test");
        for (var i = 0; i < 20 && Logged("faild to connect") == 0; i++) Run(0.1f, 50);
        Assert.Equal(1, Logged("faild to connect to internet, trying after 2 seconds."));
        var server = new TcpListener(IPAddress.Loopback, port);
        server.Start();
        var replies = new Thread(() =>
        {
            using var client = server.AcceptTcpClient();
            var stream = client.GetStream();
            stream.Read(new byte[4096]);
            // The smallest reply that makes the check succeed; Connection: close ends the exchange
            // at once.
            stream.Write("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"u8);
        });
        replies.Start();
        for (var i = 0; i < 40 && Logged("connected to internet") == 0; i++) Run(0.1f, 50);
        replies.Join();
        server.Stop();
        Assert.Equal(1, Logged("connected to internet"));
        // The server is gone again, so the repeated check fails a second time.
        Run(6, 50);
        Assert.Equal(2, Logged("faild to connect"));
    }
}
