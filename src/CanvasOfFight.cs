using UnityEngine;

/// <summary>
/// The match canvas stays visible in local and network fights, and also after the network is lost.
/// </summary>
public class CanvasOfFight : MonoBehaviour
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
        // netLost is included so the match stays drawn under the lost-connection panel.
        if (GameStatus.currentSceneState == SceneState.localFight || GameStatus.currentSceneState == SceneState.lanFight || GameStatus.currentSceneState == SceneState.netLost)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
