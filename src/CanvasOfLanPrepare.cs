using UnityEngine;

/// <summary>
/// Visible both while preparing a network game and while waiting for it to begin.
/// </summary>
public class CanvasOfLanPrepare : MonoBehaviour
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
        if (GameStatus.currentSceneState == SceneState.lanPrepare || GameStatus.currentSceneState == SceneState.lanWaiting)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
