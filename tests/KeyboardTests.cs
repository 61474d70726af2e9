using UnityEngine;
using Xunit;
using static PlayerTests;

public class KeyboardTests
{
    /// <summary>
    /// All the keys given land in the same frame; separate calls would spread them over separate
    /// frames.
    /// </summary>
    static void Press(params ConsoleKey[] keys)
    {
        foreach (var key in keys)
            Input.Press(key);
        Frames(1);
    }

    [Fact]
    public void KeysSetTimeScaleScreenAndQuit()
    {
        Load(FreePort());
        Press(ConsoleKey.D1);
        Assert.Equal(2, Time.timeScale);
        Press(ConsoleKey.D2);
        Assert.Equal(1, Time.timeScale);
        Press(ConsoleKey.D4);
        Assert.Equal((960, 540, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Press(ConsoleKey.D3);
        Assert.Equal((1920, 1080, FullScreenMode.ExclusiveFullScreen), (Screen.width, Screen.height, Screen.fullScreenMode));
        Press(ConsoleKey.Escape);
        Assert.True(Host.Quitting);
        // Quitting is static and shared by every test, so it is cleared here.
        Host.Quitting = false;
    }

    [Fact]
    public void ArrowsTurnAndMarchThePlayer()
    {
        var p = Player(Load(FreePort()));
        Press(ConsoleKey.LeftArrow);
        Frames(60);
        Assert.InRange(p.transform.eulerAngles.y, 270, 359);
        Press(ConsoleKey.UpArrow);
        Frames(60);
        Assert.True(p.transform.position.z > 1.5f);
    }

    [Fact]
    public void HudShowsThePlatformAndChangesPortAndRespawn()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        int port = FreePort(), newPort = FreePort();
        var hud = Load(port);
        Console.SetOut(console);
        Assert.Contains(" [0] [-14] ", output.ToString().Split('\n').Last(l => l.StartsWith("HUD")));

        // Five Backspaces empty the focused field, enough for any port up to 65535, before
        // newPort's digits are typed.
        Press(Enumerable.Repeat(ConsoleKey.Backspace, 5).Concat(newPort.ToString().Select(c => ConsoleKey.D0 + (c - '0'))).ToArray());
        Time.timeScale = 1; // the digits typed are keys 1-7 for the player too: "2" alone stops the game time
        // Tabs are counted in GUI.Begin before any control draws, so focus moves three controls
        // on, wrapping at the control count, e.g. from 0 to 3 when there are more than three, and
        // Enter presses that control in the same frame.
        Press(ConsoleKey.Tab, ConsoleKey.Tab, ConsoleKey.Tab, ConsoleKey.Enter);
        Frames(1);
        Assert.Equal(newPort, Player(hud).port);
        Assert.Contains("recompensa", Report(Agent(newPort)));

        // Focus moves first, then the newly focused field drops its last digit and gains 7; the
        // clone and the prefab must both take it.
        Press(ConsoleKey.Tab, ConsoleKey.Backspace, ConsoleKey.D7);
        Assert.Equal((7, 7), (Player(hud).respawn, hud.player_amg.GetComponent<player>().respawn));
    }
}
