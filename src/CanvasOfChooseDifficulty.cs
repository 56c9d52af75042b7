using UnityEngine;

/// <summary>
/// Shows this canvas only while the game is in the difficulty choice state.
/// </summary>
public class CanvasOfChooseDifficulty : MonoBehaviour
{
    Canvas ca;
    // Start is called before the first frame update
    void Start()
    {
        ca = GetComponent<Canvas>();
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the canvas follows any change of state with no extra call.
        if (GameStatus.currentSceneState == SceneState.difficultyChoose)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
