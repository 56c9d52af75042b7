using UnityEngine;

/// <summary>
/// Shows this canvas only in the gameover state, checked every frame.
/// </summary>
public class CanvasOfGameover : MonoBehaviour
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
        if (GameStatus.currentSceneState == SceneState.gameover)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
