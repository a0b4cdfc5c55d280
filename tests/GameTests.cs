/*
 * Plays the game end to end through Program.Command and Engine.Frame, and checks pieces of the
 * status line that each command returns. Launch points PlayerPrefs at a fresh temporary file or at
 * a given saved one, resets the static speedrun and win state, and loads scene 0. The engine,
 * input and preferences are all static, so the tests run one at a time. Do runs commands in order.
 * Land lands the rocket and waits until the next scene's rocket replaces it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // The game's Task.Delay needs a free pool thread while a test holds one.
    static GameTests() => ThreadPool.SetMinThreads(8, 8);

    // As a new process would: the statics afresh.
    static void Launch(string saved = null)
    {
        PlayerPrefs.path = saved ?? Path.GetTempFileName();
        SpeedrunManager.UnregisterAsSpeedrunner();
        FinishScreenManager.winCounter = 0;
        Engine.Play(Program.Scenes);
    }

    /// <summary>
    /// Aggregate discards each earlier result, so only the last command's status comes back.
    /// </summary>
    static string Do(params string[] commands) => commands.Aggregate("", (_, command) => Program.Command(command));

    static string Land()
    {
        var rocket = GameObject.Find("Rocket");
        Do("hit LandingPad");
        // Steps up to 200 frames until the old rocket is destroyed by the next scene load, then
        // lets the new scene start.
        for (var i = 0; i < 200 && rocket != null; i++)
            Engine.Frame();
        return Do("wait 0.05");
    }

    [Fact]
    public void SpaceThrustsAlongTheRocketsUpAndADTurnIt()
    {
        Launch();
        Do("hold A 0.5");
        Input.held.Add(KeyCode.Space);
        Assert.Contains("flame on meshes shown | sounds Engine |", Do("wait 0.5"));
        Assert.Equal(GameObject.FindObjectOfType<Light>().color, GameObject.Find("Flame").GetComponent<ParticleSystem>().main.startColor.color);
        Input.held.Clear();
        Assert.Contains("flame off meshes shown | sounds  |", Do("wait 0.1"));
        var rocket = GameObject.Find("Rocket").transform.position;
        // Holding A for 30 frames turned the rocket 50 degrees about z. AddRelativeForce turns an
        // upward thrust (0, y, 0) by that angle into (−y sin 50°, y cos 50°), so x/y is −tan 50°.
        Assert.Equal(-MathF.Tan(50 * MathF.PI / 180), rocket.x / rocket.y, 3);
        Input.held.UnionWith(new[] { KeyCode.A, KeyCode.D });
        // With A and D both held the turn goes on as with A alone, from 50 to 100 degrees, and 36
        // frames of D take 60 off.
        Assert.Contains("turned (0.00, 0.00, 100.00)", Do("wait 0.5"));
        Input.held.Clear();
        Assert.Contains("turned (0.00, 0.00, 40.00)", Do("hold D 0.6"));
    }

    [Fact]
    public void HittingAnObstacleExplodesAndTheLevelComesBack()
    {
        Launch();
        Land();
        Input.held.Add(KeyCode.Space);
        Do("wait 0.1", "hit LaunchPad", "hit Obstacle");
        Input.held.Add(KeyCode.A);
        // With A held the rotation stays at zero, so the crashed rocket ignores input while its
        // meshes hide and only Explosion plays.
        Assert.Contains("(0.00, 0.00, 0.00) flame off meshes hidden | sounds Explosion |", Do("wait 0.2"));
        Assert.True(GameObject.Find("Debris").GetComponent<ParticleSystem>().isPlaying);
        Input.held.Clear();
        Assert.Contains("meshes shown | sounds  |", Do("wait 2"));
        SpeedrunManager.SetAsSpeedrunner();
        Assert.Contains("meshes shown | sounds Explosion | animator [] End", Do("hit Obstacle", "wait 0.3"));
    }

    [Fact]
    public void LandingLoadsTheNextSceneAndTheThirdWinUnlocksSpeedrunMode()
    {
        Launch();
        // Starting from one win makes the finish screen show Default on its first appearance below
        // and Unlocked on its second.
        FinishScreenManager.winCounter = 1;
        Assert.Contains("sounds Finish", Do("hit LandingPad"));
        Assert.StartsWith("scene 1", Do("wait 1.7"));
        Assert.StartsWith("scene 2", Do("enter LandingPad", "wait 1.7"));
        Assert.Contains("panels Default |", Land());
        // Escape does not leave the finish screen: it is still scene 3 after 1.6 seconds.
        Assert.StartsWith("scene 3", Do("press Escape", "wait 1.6"));
        Assert.StartsWith("scene 0", Land());
        Assert.Contains("panels Unlocked |", Land() + Land() + Land());
        Assert.True(SpeedrunManager.IsSpeedrunMode);
    }

    [Fact]
    public void ExitEndsPlayAndARestartKeepsOnlyWhatWasSaved()
    {
        Launch();
        Do("type skillissue");
        // Nothing was saved, since the first run never quit. The Exit trigger below ends play, and
        // Application.Quit writes the file that the third launch reads.
        Launch(PlayerPrefs.path);
        Assert.False(SpeedrunManager.IsSpeedrunMode);
        Do("type skillissue", "enter Exit");
        Assert.False(Application.isPlaying);
        Launch(PlayerPrefs.path);
        Assert.True(SpeedrunManager.IsSpeedrunMode);
    }

    [Fact]
    public void TransitionsFadeDropASecondLoadAndEscapeLeavesALevel()
    {
        Launch();
        Assert.Contains("animator []", Do("press Escape", "wait 1.6"));
        Assert.Contains("animator [Start]", Do("hit LandingPad"));
        Assert.Contains("animator [] End", Do("wait 1.6"));
        // After Escape starts a load, the landing's load is dropped and scene 0 comes up.
        Assert.StartsWith("scene 0", Do("press Escape", "hit LandingPad", "wait 1.6"));
    }

    [Fact]
    public void ASpeedrunIsTimedFromLevelOneToTheFinishAndOnlyAFasterRunIsTheRecord()
    {
        Launch();
        Assert.Contains("Timer \"\"", Do("type skillissue", "wait 1.6"));
        Land();
        Assert.Contains("Timer \"0:01.", Do("wait 1.1"));
        Assert.Contains("Timer \"0:00.02\"", Do("press R", "wait 0.02"));
        Assert.False(PlayerPrefs.HasKey("record"));
        var status = Land() + Land();
        var first = SpeedrunManager.FormatTimeString(SpeedrunManager.Instance.fullTime);
        Assert.Contains($"Times \"{first}\n{first}\" | panels Speedrun |", status);
        Assert.Contains($"\n{first}\"", Land() + Land() + Do("wait 0.5") + Land() + Land());
        Launch(PlayerPrefs.path);
        Assert.Equal(first, SpeedrunManager.FormatTimeString(SpeedrunManager.Instance.recordTime));
        // 59.996 rounds to 60.00 seconds and carries into the minute, giving 1:00.00.
        Assert.Equal(new[] { "1:15.25", "1:00.00" }, new[] { 75.25f, 59.996f }.Select(SpeedrunManager.FormatTimeString));
    }

    [Fact]
    public void TheMenuShowsSpeedrunModeAndHomeOrRClearIt()
    {
        Launch();
        Assert.Contains("panels SpeedrunMode |", Do("type skillissue", "wait 1.6", "press R", "wait 1.6"));
        // R on the menu writes a record of zero to the file before any quit.
        Assert.Contains("record=0", File.ReadAllText(PlayerPrefs.path));
        Assert.Contains("panels  |", Do("press Home", "wait 1.6"));
    }

    [Fact]
    public void EachSoundHasItsOwnSourceAndAnUnknownNamePlaysNothing()
    {
        Launch();
        var audio = AudioManager.Instance;
        // Each Sound gets an AudioSource with the same clip, volume, pitch and loop, in the same
        // order.
        Assert.Equal(audio.sounds.Select(s => (s.clip, s.volume, s.pitch, s.loop)),
            audio.GetComponentsInChildren<AudioSource>().Select(s => (s.clip, s.volume, s.pitch, s.loop)));
        audio.Play("Horn");
        // Zero seconds runs no frame, so this only reports what is playing.
        Assert.Contains("sounds  |", Do("wait 0"));
    }

    [Fact]
    public void PlatformsFollowTheirCurveAndDrawTheirPath()
    {
        Launch();
        Land();
        Assert.Contains("platform (0.00, 0.86, 0.00)", Do("wait 0.55"));
        Assert.Contains("platform (0.00, 3.14, 0.00)", Do("wait 2"));
        Assert.StartsWith("line (0.00, 0.00, 0.00) (0.00, 4.00, 0.00)", Do("gizmos"));
        GameObject.FindObjectOfType<ControllablePlatform>().isWorking = false;
        Assert.Contains("platform (0.00, 3.14, 0.00)", Do("wait 0.5"));
        Land();
        GameObject.Find("Target").transform.position = new Vector3(9, 9, 9);
        Assert.Contains("platform (4.00, 4.00, 0.00)", Do("wait 1.95"));
        Application.Quit();
        // After Quit, Frame returns at once, and the gizmo line already runs to the target's new
        // place.
        Assert.StartsWith("line (4.00, 4.00, 0.00) (9.00, 9.00, 9.00)", Do("gizmos"));
    }

    [Fact]
    public void TheLightsHueTurnsOncePerCycleAndWraps()
    {
        Launch();
        Engine.Set(LightScript.Instance, "secondsPerCycle", 2f);
        // With a 2 second cycle, 2.5 seconds wraps to a quarter turn from red: HSVToRGB(0.25, 1,
        // 1) gives (0.5, 1, 0).
        Assert.Contains("light (0.50, 1.00, 0.00)", Do("wait 2.5"));
    }

    [Fact]
    public void ALinkGoesToTheSystemOpener()
    {
        var opener = Path.Combine(Directory.CreateTempSubdirectory().FullName, "xdg-open");
        // The fake opener writes its argument to a .out file and then renames it, so the .url file
        // appears only when complete. Putting its folder first on PATH makes it the opener that is
        // found first.
        File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" > \"$0.out\" && mv \"$0.out\" \"$0.url\"\n");
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(opener) + ":" + Environment.GetEnvironmentVariable("PATH"));
        LinkOpener.OpenLink("https://example.com/a");
        SpinWait.SpinUntil(() => File.Exists(opener + ".url"), 5000);
        Assert.Equal("https://example.com/a\n", File.ReadAllText(opener + ".url"));
    }
}
