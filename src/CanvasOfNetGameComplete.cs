using UnityEngine;

/// <summary>
/// Visible only in the netGameComplete state; the check runs every frame.
/// </summary>
public class CanvasOfNetGameComplete : MonoBehaviour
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

        if (GameStatus.currentSceneState == SceneState.netGameComplete)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
