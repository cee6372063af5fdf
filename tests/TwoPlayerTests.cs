/*
 * Runs two copies of the example program as separate processes with different loopback addresses
 * but one shared room folder, and checks what each prints on `look`. Each copy gets its whole
 * command script on standard input before it starts, so the two players are timed against each
 * other only by their `wait` steps. The last test runs the scenes inside this process instead,
 * stepping simulated time by hand.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Jobs 12 to 15: two example programs on this machine, each fed a whole script of commands.</summary>
public class TwoPlayerTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own empty room folder.
    /// </summary>
    readonly string rooms = Directory.CreateTempSubdirectory().FullName;

    /// <summary>Runs the example with the commands; returns all that it printed.</summary>
    Task<string> Player(string address, string commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        start.Environment["STUB_ADDRESS"] = address;
        start.Environment["STUB_MASTER_DIR"] = rooms;
        start.Environment["STUB_REACHABILITY"] = "ReachableViaLocalAreaNetwork";
        start.Environment["STUB_NET_HOST"] = "127.0.0.1";
        // The prefs file is named after the address, so the two players keep separate settings.
        start.Environment["STUB_PREFS"] = Path.Combine(rooms, address + ".prefs");
        var program = Process.Start(start);
        // Turns "; " into newlines and adds a closing quit so the program exits and the read below
        // can finish.
        program.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
        program.StandardInput.Close();
        // Returns without waiting, so both players run at once; reading Result later blocks until
        // that program exits.
        return program.StandardOutput.ReadToEndAsync();
    }

    /// <summary>What each `look` printed, in order.</summary>
    static string[] Looks(Task<string> output) => output.Result.Split("\nscene ").Skip(1).ToArray();

    [Fact]
    public void AMatchIsPlayedThroughFromTheMenu()
    {
        var host = Player("127.0.0.1", "click LoadScene; wait 10; click AcceptedRequest; wait 1; click LetsPlayClick; wait 33; "
            + "click GoClick; wait 5; look; click OKpRESS; wait 7; look");
        // The client waits 5 seconds first so that the host's room exists when the client loads
        // its scene.
        var client = Player("127.0.0.2", "wait 5; click LoadScene; wait 7; look; wait 34; look; click catchClick; wait 1; look; "
            + "wait 5; look; wait 6; look");
        var (h, c) = (Looks(host), Looks(client));

        Assert.Contains("Text_CountDown \"10\"", c[0]);
        Assert.Contains("WaitStrint", c[0]);
        Assert.Contains("CatchMeButtons", c[1]);
        Assert.Contains("FriendSeekingClue", c[1]);
        Assert.Contains("YouWinDailog", c[2]);
        Assert.Contains("YouLooseMeButtons", h[0]);
        Assert.Contains("GameQuitBtn", c[3]);
        Assert.StartsWith("MainMenu", h[1]);
        Assert.Contains("I am client", c[3]);
        Assert.DoesNotContain("I am client", c[4]);
    }

    [Fact]
    public void ARejectedClientIsToldAndTriesTheNextRoom()
    {
        var host = Player("127.0.0.1", "click LoadScene; wait 10; click RejectedRequest; wait 1; look; wait 7");
        var client = Player("127.0.0.2", "wait 5; click LoadScene; wait 7; look; click SendRequestOtherUser; wait 6; look");
        var (h, c) = (Looks(host), Looks(client));

        Assert.DoesNotContain("JoinRequestButton", h[0]);
        Assert.Contains("Remove First server RPC", host.Result);
        Assert.Contains("RequestCancelBtn", c[0]);
        // The client's second look shows it acting as server, having asked another room.
        Assert.Contains("I am server", c[1]);
    }

    [Fact]
    public void ARoomThatDoesNotAnswerIsSkippedAfterThreeSeconds()
    {
        // These variables are set for this process because the scenes run here, not in a child
        // program.
        Environment.SetEnvironmentVariable("STUB_MASTER_DIR", rooms);
        Environment.SetEnvironmentVariable("STUB_ADDRESS", "127.0.0.1");
        // Writes a room at an address that no player runs, so every attempt to connect to it
        // fails.
        File.WriteAllLines(Path.Combine(rooms, "127.0.0.9.room"), new[] { "MultiPlayerGame", "Hide And Seek Room", "127.0.0.9", "25000" });
        SceneManager.Reset();
        Scenes.Register();
        SceneManager.LoadScene("GamePlay");
        // 31 steps of 0.1 s take simulated time just past three seconds, when the failed
        // connection is logged but this player has not yet become server.
        for (var i = 0; i < 31; i++) SceneManager.Step(0.1f);
        Assert.Contains(UnityEngine.Debug.history, l => l.Contains("Could not connect to server"));
        Assert.False(Network.isServer);
        for (var i = 0; i < 3; i++) SceneManager.Step(0.1f);
        Assert.True(Network.isServer);
        // Clicking PlayAgainBtn is expected to end the server role.
        Program.Click("PlayAgainBtn");
        Assert.False(Network.isServer);
    }
}
