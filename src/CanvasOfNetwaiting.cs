using UnityEngine;

/// <summary>
/// Visible only while waiting, nested inside the period when the prepare canvas is shown.
/// </summary>
public class CanvasOfNetwaiting : MonoBehaviour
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

        if (GameStatus.currentSceneState == SceneState.lanWaiting)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
