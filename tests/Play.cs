using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the scene that the start builds, frame by frame, in this process.</summary>
static class Play
{
    /// <summary>The game as the program starts it: the game's state of a new run, the scene, one frame run.</summary>
    public static Scene Start(bool touch = false)
    {
        GameStatus.currentSceneState = SceneState.title;
        GameStatus.isSureToQuitDialogOn = GameStatus.isLanGame = GameStatus.isHostPlayer = GameStatus.isGuestPlayer = GameStatus.humanIsMoving = false;
        GameStatus.textBulletList.Clear();
        Array.Clear(GameStatus.isSoundStart);
        Scene scene = Scene.Build(touch);
        Frames(1);
        return scene;
    }

    public static Scene Fight(int mode, bool touch = false)
    {
        Scene scene = Start(touch);
        Do(scene, "button startLocalFight " + mode);
        return scene;
    }

    /// <summary>Typed commands, each followed by one frame, as the start applies them.</summary>
    public static void Do(Scene scene, params string[] commands)
    {
        foreach (string command in commands)
        {
            scene.Command(command);
            Frames(1);
        }
    }

    /// <summary>Keys held together for that many frames, then let go.</summary>
    public static void Hold(Scene scene, int frames, params string[] keys)
    {
        foreach (string key in keys)
            scene.Command("press " + key);
        Frames(frames);
        foreach (string key in keys)
            scene.Command("release " + key);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.RunFrame();
    }

    /// <summary>What the game prints while the action runs.</summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    /// <summary>One period of a half-second game timer: the call made on 31 frames.</summary>
    public static void HalfSecond(Action step)
    {
        for (int i = 0; i < 31; i++)
            step();
    }

    public static int ClearTexels(string screen)
    {
        return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"clear (\d+)").Groups[1].Value);
    }
}
