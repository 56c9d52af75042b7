/*
 * Button handlers that write shared GameStatus fields; the canvas scripts read currentSceneState
 * and isSureToQuitDialogOn every frame, so each button changes which canvas is shown on the next
 * frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BtnManager : MonoBehaviour
{
    public void startLocalFight(int mode)
    {
        GameStatus.startLocalFight(mode);
    }

    public void prepareLanFight()
    {
        GameStatus.currentSceneState = SceneState.lanPrepare;
    }

    public void gotoTitle()
    {
        GameStatus.isSureToQuitDialogOn = false;
        GameStatus.currentSceneState = SceneState.title;
    }

    public void pauseInLocalFight()
    {
        if (GameStatus.currentSceneState == SceneState.localFight)
        {
            GameStatus.isSureToQuitDialogOn = true;
        }
    }

    public void notQuitInLocalFight()
    {
        GameStatus.isSureToQuitDialogOn = false;
    }

    public void chooseDifficulty()
    {
        GameStatus.currentSceneState = SceneState.difficultyChoose;
    }

    public void restartLocalFight()
    {
        // Rebuilds the mode number from the stored settings: humanCount 2 and difficulty 1 give
        // 2*3-3+1 = 4.
        GameStatus.startLocalFight(GameStatus.humanCount * 3 - 3 + GameStatus.difficulty);
    }
}
