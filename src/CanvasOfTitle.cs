using UnityEngine;

/// <summary>
/// The title stays visible behind the difficulty choice, so both canvases show in that state.
/// </summary>
public class CanvasOfTitle : MonoBehaviour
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
        if (GameStatus.currentSceneState == SceneState.title || GameStatus.currentSceneState == SceneState.difficultyChoose)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
