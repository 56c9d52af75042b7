/*
 * Checks the fight rules by calling the game's own PlayerInfo and GameStatus methods on a game
 * reset by Play.Start, then asserting on hp, camp and tent HP, wood counts, sound flags and the
 * winner. Tests share the static GameStatus state, so each one starts a new fight before setting
 * positions and values. Play.HalfSecond makes 31 calls to a rule method, so one HalfSecond is one
 * tick of that rule's timer. The decay and footsteps tests instead run whole frames and read the
 * scene's Show text.
 */
using UnityEngine;
using Xunit;

/// <summary>The fight rules that the jobs rest on, through the game's own PlayerInfo and GameStatus.</summary>
public class RulesTests
{
    /// <summary>
    /// Unlike Play.Fight, this calls GameStatus.startLocalFight directly, so no frame runs after
    /// the fight starts.
    /// </summary>
    static Scene Fight(int mode)
    {
        Scene scene = Play.Start();
        GameStatus.startLocalFight(mode);
        return scene;
    }

    [Fact]
    public void LightHealsHumansAndHurtsGhostsTheDarkDoesTheOppositeAndTentsShelterGhosts()
    {
        Fight(4);
        PlayerInfo human = GameStatus.player[0], ghost = GameStatus.player[2];
        human.hp = 98;
        // From 98, one tick at the starting position ends at 100.
        Play.HalfSecond(human.getDamageByScene);
        Assert.Equal(100, human.hp);
        // At (5, 2.5) one tick takes the human from 100 to 97 and sets isAfraid.
        human.position = new Vector2(5f, 2.5f);
        Play.HalfSecond(human.getDamageByScene);
        Assert.Equal(97, human.hp);
        Assert.True(human.isAfraid);

        // The ghost's hp is not set here, so 65 rests on the hp the fight gives it.
        ghost.position = new Vector2(0.5f, 0f);
        Play.HalfSecond(ghost.getDamageByScene);
        Assert.Equal(65, ghost.hp);
        // Two ticks at (5, 2.5) raise the ghost from 65 to 70.
        ghost.position = new Vector2(5f, 2.5f);
        Play.HalfSecond(ghost.getDamageByScene);
        Play.HalfSecond(ghost.getDamageByScene);
        Assert.Equal(70, ghost.hp);
        // With camp HP at 400 and hp reset to 50, one tick on tent 0 gives 55.
        GameStatus.campHP = 400;
        ghost.position = GameStatus.tentPosition[0];
        ghost.hp = 50;
        Play.HalfSecond(ghost.getDamageByScene);
        Assert.Equal(55, ghost.hp);
    }

    [Fact]
    public void EachTouchingGhostOutsideATentHurtsAHumanAndTheLastHumanDownLoses()
    {
        Fight(1);
        PlayerInfo human = GameStatus.player[0];
        // Both ghosts sit 0.3 from the human, so one tick costs 2 × 7: 200 to 186.
        human.position = new Vector2(-2.1f, 1.5f);
        GameStatus.player[2].position = new Vector2(-1.8f, 1.5f);
        GameStatus.player[3].position = new Vector2(-2.1f, 1.8f);
        Play.HalfSecond(human.getDamageByTouch);
        Assert.Equal(200 - 2 * 7, human.hp);
        // At 0.4 away player 3 no longer counts, so the next tick costs only 7, ending at 200 −
        // 21.
        GameStatus.player[3].position = new Vector2(-2.5f, 1.5f);
        Play.HalfSecond(human.getDamageByTouch);
        Assert.Equal(200 - 3 * 7, human.hp);
        // One touch of 7 brings this human to 0, and the winner becomes 2.
        human.hp = 7;
        Play.HalfSecond(human.getDamageByTouch);
        Assert.Equal(2, GameStatus.decidedWinner);
    }

    [Fact]
    public void WoodCountsDoubleForALoneHumanAndNewWoodComesBelowTen()
    {
        // Runs mode 1, then mode 4; mode 1 expects one wood to count 2, mode 4 expects 1.
        for (int mode = 1; mode <= 4; mode += 3)
        {
            Fight(mode);
            PlayerInfo human = GameStatus.player[0];
            GameStatus.sceneWoodList.Clear();
            // One wood under the human and nine far away; after the pickup the list is back to 10,
            // so one new wood was added.
            GameStatus.sceneWoodList.Add(new Wood(human.position));
            for (int i = 0; i < 9; i++)
                GameStatus.sceneWoodList.Add(new Wood(new Vector2(5.5f, -3f)));
            human.checkWoodCollect();
            Assert.Equal(mode == 1 ? 2 : 1, human.woodCollectCount);
            Assert.True(GameStatus.isSoundStart[human.woodCollectCount]);
            Assert.Equal(10, GameStatus.sceneWoodList.Count);
            Assert.True(GameStatus.woodListHasChanged);
        }
    }

    [Fact]
    public void HumansFeedTheFireUpToItsCapAndGhostsPutItOut()
    {
        Fight(1);
        PlayerInfo human = GameStatus.player[0], ghost = GameStatus.player[2];
        human.position = new Vector2(0.3f, 0f);
        human.woodCollectCount = 3;
        human.checkCampInteract();
        // The camp starts at 128 here, and 3 wood add 40 each: 248.
        Assert.Equal(128 + 3 * 40, GameStatus.campHP);
        Assert.Equal(0, human.woodCollectCount);
        Assert.True(GameStatus.isSoundStart[9]);
        // From 700, three wood would give 820, but the camp stops at 735.
        GameStatus.campHP = 700;
        human.woodCollectCount = 3;
        human.checkCampInteract();
        Assert.Equal(735, GameStatus.campHP);

        ghost.position = new Vector2(-0.3f, 0f);
        GameStatus.campHP = 40;
        // One tick takes the camp from 40 to 35 with no winner; the next goes to 0 rather than 30
        // and ends the fight for 2.
        Play.HalfSecond(ghost.checkCampInteract);
        Assert.Equal(35, GameStatus.campHP);
        Assert.Equal(0, GameStatus.decidedWinner);
        Play.HalfSecond(ghost.checkCampInteract);
        Assert.Equal(0, GameStatus.campHP);
        Assert.Equal(2, GameStatus.decidedWinner);
    }

    [Fact]
    public void HumansBreakTentsFasterAloneAndGhostsBuildThemUpWithWood()
    {
        Fight(4);
        GameStatus.player[0].position = GameStatus.tentPosition[0];
        // In mode 4 one tick on tent 0 leaves 86; in mode 1 each tick takes 20 (76, then 56), and
        // the third drops it straight to 0.
        Play.HalfSecond(GameStatus.player[0].checkTentInteract);
        Assert.Equal(86, GameStatus.tentHP[0]);
        Fight(1);
        PlayerInfo human = GameStatus.player[0];
        human.position = GameStatus.tentPosition[0];
        for (int hp = 76; hp >= 56; hp -= 20)
        {
            Play.HalfSecond(human.checkTentInteract);
            Assert.Equal(hp, GameStatus.tentHP[0]);
        }
        Play.HalfSecond(human.checkTentInteract);
        Assert.Equal(0, GameStatus.tentHP[0]);
        Assert.Equal(0, human.isInTent());

        PlayerInfo ghost = GameStatus.player[2];
        ghost.position = GameStatus.tentPosition[2];
        ghost.woodCollectCount = 5;
        // Five wood raise tent 2 to 256 and one is left, so four were used.
        ghost.checkTentInteract();
        Assert.Equal(256, GameStatus.tentHP[2]);
        Assert.Equal(1, ghost.woodCollectCount);
    }

    [Fact]
    public void TheFireDecaysEveryThreeSecondsAndGoesOutBelow32()
    {
        Scene scene = Play.Fight(1);
        // Both ghosts are placed far from the camp near the origin, so only decay changes campHP.
        GameStatus.player[2].position = new Vector2(-6f, -3.2f);
        GameStatus.player[3].position = new Vector2(6f, 2.6f);
        int light = Play.ClearTexels(scene.Show());
        // 178 frames after the start command the fire is still 128; within 3 more it falls to 115,
        // and the clear-texel count of Show drops with it.
        Play.Frames(178);
        Assert.Equal(128, GameStatus.campHP);
        Play.Frames(3);
        Assert.Equal(115, GameStatus.campHP);
        Assert.True(Play.ClearTexels(scene.Show()) < light);
        // From 35, the next decay ends at 0 and gives the win to 2.
        GameStatus.campHP = 35;
        Play.Frames(180);
        Assert.Equal(0, GameStatus.campHP);
        Assert.Equal(2, GameStatus.decidedWinner);
    }

    [Fact]
    public void GameOverGoesToTheGhostsWhenBothSidesFallTogether()
    {
        Fight(4);
        // With every player at 0 the winner is 2; with only players 2 and 3 at 0 it is 1.
        foreach (PlayerInfo p in GameStatus.player)
            p.hp = 0;
        GameStatus.checkIsGameover();
        Assert.Equal(2, GameStatus.decidedWinner);
        Fight(4);
        GameStatus.player[2].hp = GameStatus.player[3].hp = 0;
        GameStatus.checkIsGameover();
        Assert.Equal(1, GameStatus.decidedWinner);
    }

    [Fact]
    public void ClosestTentIsTheNearestLiveTentInRange()
    {
        Fight(4);
        GameStatus.player[1].position = new Vector2(-3f, 1.5f);
        Assert.Equal(1, GameStatus.getClosestTentId(1));
        GameStatus.player[1].position = new Vector2(3f, 1.5f);
        Assert.Equal(3, GameStatus.getClosestTentId(1, 2));
        GameStatus.player[1].position = new Vector2(-3f, 1.5f);
        // Zeroing tentHP[0] is what changes the answer from 1 to 2.
        GameStatus.tentHP[0] = 0;
        Assert.Equal(2, GameStatus.getClosestTentId(1));
    }

    [Fact]
    public void StrongFireGhostWeighsRetreatAgainstLightDamageAndGoesForNearWood()
    {
        Fight(5);
        GameStatus.campHP = 400;
        GameStatus.player[0].position = GameStatus.tentPosition[1];
        GameStatus.player[1].position = GameStatus.tentPosition[0];
        GameStatus.player[2].position = new Vector2(-5f, 0f);
        GameStatus.sceneWoodList.Clear();
        GameStatus.sceneWoodList.Add(new Wood(new Vector2(-4.5f, 0f)));
        AIMovement best = GameActionStatus.getBestAIMovement(1);
        Assert.Equal(-4.5f, best.destination.x);
        // The expected score is 147 − 60 − 2 = 85, with the destination on the wood at x = −4.5.
        Assert.Equal(147 - 60 - 2, best.probability);
    }

    [Fact]
    public void StrongFireGhostWithNoTentLeftChasesTheClosestHuman()
    {
        Fight(4);
        GameStatus.campHP = 400;
        for (int i = 0; i < 4; i++)
            GameStatus.tentHP[i] = 0;
        GameStatus.player[3].position = new Vector2(2f, 0f);
        AIMovement best = GameActionStatus.getBestAIMovement(2);
        // With every tent at 0, the target is player 1's position and the score is 999.
        Assert.Equal(GameStatus.player[1].position, best.destination);
        Assert.Equal(999, best.probability);
    }

    [Fact]
    public void FootstepsSoundWhileAHumanWalks()
    {
        Scene scene = Play.Fight(1);
        Assert.DoesNotContain("loop footsteps", scene.Show());
        // Hold releases W with no frame after it, so Show reads the last frame in which W was
        // held.
        Play.Hold(scene, 10, "W");
        Assert.Contains("loop footsteps", scene.Show());
    }
}
