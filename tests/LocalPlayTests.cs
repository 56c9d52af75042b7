/*
 * Plays one copy of the start inside the test process. Every test begins with Play.Start or
 * Play.Fight, drives the game with typed commands through Play.Do or Scene.Command, and advances
 * time with Play.Frames or Play.Hold. Results are checked against both the static GameStatus
 * fields and the text that Scene.Show prints. Between frames the tests also write GameStatus
 * directly to set up a case, such as moving a ghost or emptying a tent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-11: local play on one running copy, through the scene and typed commands.</summary>
public class LocalPlayTests
{
    [Fact]
    public void TitleShowsCreditsFpsAndMusicOpensTheCommunityLinkAndEscapeQuits()
    {
        Scene scene = Play.Start();
        // The title is checked after 130 frames, by which time the counter must read 60.
        Play.Frames(130);
        string screen = scene.Show();
        Assert.Contains("canvas title", screen);
        Assert.Contains("ver 0.87", screen);
        Assert.Contains("label (810,680) 官方QQ群", screen);
        Assert.Contains("FPS=60", screen);
        Assert.Contains("loop menuMusic", screen);
        // Clicks at (800,20) and (900,60) must print nothing, while one at (900,20) prints exactly
        // one OpenURL line.
        Assert.Equal("", Play.Printed(() => Play.Do(scene, "click 800 20", "click 900 60")));
        Assert.Equal("OpenURL https://community.example/join", Play.Printed(() => Play.Do(scene, "click 900 20")).Trim());
        Play.Do(scene, "press Escape", "release Escape");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void DifficultyChoiceShowsOverTheTitle()
    {
        Scene scene = Play.Start();
        Play.Do(scene, "button chooseDifficulty");
        string screen = scene.Show();
        Assert.Contains("canvas title", screen);
        Assert.Contains("canvas difficulty", screen);
    }

    [Fact]
    public void EachModeSetsHumansGhostHpAndTwentyWoodAwayFromFireAndTents()
    {
        Scene scene = Play.Start();
        for (int mode = 1; mode <= 6; mode++)
        {
            // Each mode is started straight from the previous fight, without going back to the
            // title.
            scene.Command("button startLocalFight " + mode);
            Assert.Equal(SceneState.localFight, GameStatus.currentSceneState);
            Assert.Equal(mode <= 3 ? 1 : 2, GameStatus.humanCount);
            Assert.Equal(mode <= 3 ? 0 : 100, GameStatus.player[1].hp);
            // (mode − 1) % 3 cycles the ghost hp: modes 1 and 4 give 70, modes 2 and 5 give 100,
            // and modes 3 and 6 give 130.
            Assert.Equal(new[] { 70, 100, 130 }[(mode - 1) % 3], GameStatus.player[2].hpmax);
            Assert.Equal(GameStatus.player[2].hpmax, GameStatus.player[3].hp);
            Assert.Equal(20, GameStatus.sceneWoodList.Count);
            // Mathf.Max(v, −v) is |v|, so no wood may lie in the square |x| < 1, |y| < 1 around
            // the origin, nor inside a tent.
            Assert.All(GameStatus.sceneWoodList, w => Assert.False((Mathf.Max(w.position.x, -w.position.x) < 1 && Mathf.Max(w.position.y, -w.position.y) < 1) || GameStatus.positionIsInTent(w.position)));
            Play.Frames(1);
            Assert.Equal(mode > 3, scene.Show().Contains("sprite human2"));
        }
    }

    [Fact]
    public void KeysSteerBothHumansInEightDirectionsInsideTheField()
    {
        Scene scene = Play.Fight(4);
        Play.Hold(scene, 60, "D");
        Play.Hold(scene, 60, "W", "A");
        Play.Hold(scene, 60, "RightArrow");
        // Expected x is human 1's start of −0.72, plus 1.5 for a second of D, minus 1.5 × 0.7071
        // for a second of W with A, about −0.28. The diagonal also gives y ≈ 1.06, and RightArrow
        // moves only human 2, from 0.72 to 2.22.
        Assert.Equal(-0.72 + 1.5 - 1.5 * 0.7071, GameStatus.player[0].position.x, 2);
        Assert.Equal(1.5 * 0.7071, GameStatus.player[0].position.y, 2);
        Assert.Equal(0.72 + 1.5, GameStatus.player[1].position.x, 2);

        GameStatus.player[0].position = new Vector2(-5.5f, -3f);
        Play.Hold(scene, 60, "A", "S");
        // Unchecked, a second of A with S from (−5.5, −3) would end near (−6.56, −4.06); the field
        // edge stops it at x −6 and y −3.2.
        Assert.Equal(-6, GameStatus.player[0].position.x, 3);
        Assert.Equal(-3.2, GameStatus.player[0].position.y, 3);
    }

    [Fact]
    public void TouchDragsSteerEachHumanAndDrawTheJoystick()
    {
        Scene scene = Play.Fight(4, touch: true);
        Play.Do(scene, "touch 0 100 100 began", "touch 0 200 100 moved", "touch 1 1000 100 began", "touch 1 1000 200 moved");
        Play.Frames(57);
        // After the two drags, a joystick circle is drawn at (−28, 492).
        Assert.Contains("texture (-28,492) joystickCircle", scene.Show());
        Play.Do(scene, "touch 0 200 100 ended", "touch 1 1000 200 ended");
        Assert.Equal(-0.72 + 1.5, GameStatus.player[0].position.x, 1);
        Assert.Equal(1.5, GameStatus.player[1].position.y, 1);
        // A drag that begins at x 600 leaves human 1 where it was and draws no circle.
        Play.Do(scene, "touch 0 600 100 began", "touch 0 700 100 moved");
        Play.Frames(10);
        Assert.Equal(-0.72 + 1.5, GameStatus.player[0].position.x, 1);
        Assert.DoesNotContain("joystickCircle", scene.Show());
    }

    [Fact]
    public void ComputerGhostsMoveByThemselves()
    {
        Play.Fight(1);
        Vector2 ghost1 = GameStatus.player[2].position, ghost2 = GameStatus.player[3].position;
        Play.Frames(60);
        // In mode 1 both ghosts are driven by the computer, and each must travel more than one
        // unit in 60 frames.
        Assert.True(Vector2.Distance(ghost1, GameStatus.player[2].position) > 1f);
        Assert.True(Vector2.Distance(ghost2, GameStatus.player[3].position) > 1f);
    }

    [Fact]
    public void WalkingOverWoodAndBackToTheFireFeedsItAndLightsMore()
    {
        Scene scene = Play.Fight(1);
        GameStatus.sceneWoodList.Clear();
        // One piece lies to the left of the start, while twelve are piled at (5.5, −3), away from
        // the walk.
        GameStatus.sceneWoodList.Add(new Wood(new Vector2(-2f, 0f)));
        for (int i = 0; i < 12; i++)
            GameStatus.sceneWoodList.Add(new Wood(new Vector2(5.5f, -3f)));
        int lightBefore = Play.ClearTexels(scene.Show());
        Play.Do(scene, "press A");
        Play.Frames(59);
        Play.Do(scene, "release A");
        string screen = scene.Show();
        Assert.Contains("X 2", screen);
        Assert.Contains("played sound3", screen);
        Play.Do(scene, "press D");
        Play.Frames(70);
        screen = scene.Show();
        // The fire must end at 128 plus 40 for each of the two pieces counted, which is 208.
        Assert.Equal(128 + 2 * 40, GameStatus.campHP);
        Assert.Contains("X 0", screen);
        Assert.Contains("played sound10", screen);
        // After feeding, the light must show over 1000 more clear texels than before the walk.
        Assert.True(Play.ClearTexels(screen) > lightBefore + 1000);
    }

    [Fact]
    public void FightScreenShowsGhostsOnlyInLightOrNearHumansTentsByHpBarsAndWarnings()
    {
        Scene scene = Play.Fight(4);
        string screen = scene.Show();
        Assert.DoesNotContain("sprite ghost", screen);
        GameStatus.player[2].position = GameStatus.player[0].position + new Vector2(0.3f, 0f);
        // Tent 1 at 128 hp is drawn at full scale, while tent 2 at 0 hp is not drawn.
        GameStatus.tentHP[0] = 128;
        GameStatus.tentHP[1] = 0;
        // An hp of 50 shows as a bar fraction of 0.50.
        GameStatus.player[0].hp = 50;
        Play.Frames(1);
        screen = scene.Show();
        string ghost = screen.Split('\n').Single(l => l.StartsWith("sprite ghost1"));
        Assert.Contains("isAffraid1", ghost);
        Assert.Contains("isAttack1", ghost);
        Assert.Contains("抓抓1号", screen);
        Assert.Matches(@"sprite human1 .* color \(", screen);
        Assert.Contains("sprite tent1 (-3.00,1.50) scale (1.00,1.00)", screen);
        Assert.DoesNotContain("sprite tent2", screen);
        Assert.Contains("hpbar hpCoffee1 0.50", screen);
        Assert.DoesNotContain("篝 火 灭 了", screen);
        GameStatus.campHP = 0;
        Play.Frames(1);
        Assert.Contains("label (410,200) 篝 火 灭 了", scene.Show());
    }

    [Fact]
    public void PauseFreezesTheFightUntilResumedAndGotoTitleLeaves()
    {
        Scene scene = Play.Fight(4);
        Play.Do(scene, "button pauseInLocalFight", "press D");
        Vector2[] before = GameStatus.player.Select(p => p.position).ToArray();
        Play.Frames(60);
        Assert.Contains("canvas sureToQuit", scene.Show());
        // While the sureToQuit canvas is open, holding D for 60 frames moves nobody.
        Assert.Equal(before, GameStatus.player.Select(p => p.position).ToArray());
        Play.Do(scene, "button notQuitInLocalFight");
        Play.Frames(30);
        // At 1.5 units per 60 frames, 30 frames after resuming move human 1 about 0.75, more than
        // the 0.5 required.
        Assert.True(GameStatus.player[0].position.x > before[0].x + 0.5f);
        Play.Do(scene, "button pauseInLocalFight", "button gotoTitle");
        string screen = scene.Show();
        Assert.Contains("canvas title", screen);
        Assert.DoesNotContain("sureToQuit", screen);
    }

    [Fact]
    public void GameOverShowsTheWinnerTwoSecondsLaterAndRestartReplaysTheMode()
    {
        Scene scene = Play.Fight(3);
        GameStatus.player[0].hp = 1;
        GameStatus.player[0].position = new Vector2(5f, 2.5f);
        // After 31 frames the fight is still running; the game-over canvas must appear within the
        // next 121 frames.
        Play.Frames(31);
        Assert.Equal(SceneState.localFight, GameStatus.currentSceneState);
        Play.Frames(121);
        string screen = scene.Show();
        Assert.Contains("canvas gameover", screen);
        Assert.Contains("texture (96,96) ghostWin", screen);
        Assert.Contains("label (520,430) 电 脑 获 胜", screen);
        Assert.Contains("played sound16", screen);
        Assert.Contains("played sound11", screen);

        // Restart replays mode 3, so there is one human and the ghosts are back at 130 hp.
        Play.Do(scene, "button restartLocalFight");
        Assert.Equal(SceneState.localFight, GameStatus.currentSceneState);
        Assert.Equal(1, GameStatus.humanCount);
        Assert.Equal(130, GameStatus.player[2].hp);
        GameStatus.player[2].hp = GameStatus.player[3].hp = 1;
        // Both ghosts are left at 1 hp near the origin, and the humans must win within 160 frames.
        GameStatus.player[2].position = new Vector2(0.3f, 0.3f);
        GameStatus.player[3].position = new Vector2(-0.3f, -0.3f);
        Play.Frames(160);
        screen = scene.Show();
        Assert.Contains("texture (96,96) humanWin", screen);
        Assert.Contains("label (520,430) 玩 家 获 胜", screen);
        Assert.Contains("played sound15", screen);
    }

    [Fact]
    public void AFrameThatFailsToDisplayAddsAScrollingMessage()
    {
        Play.Fight(1);
        Texture2D light = GameStatus.lightTex;
        // Without the light texture, one frame fails and adds the message; the texture is then put
        // back so that later frames draw again.
        GameStatus.lightTex = null;
        Play.Frames(1);
        GameStatus.lightTex = light;
        float start = GUI.drawn.Single(d => d.text == "display update error").rect.x;
        Play.Frames(60);
        // Over 60 frames the message must move 80 pixels to the left.
        Assert.Equal(start - 80, GUI.drawn.Single(d => d.text == "display update error").rect.x, 0);
    }
}
