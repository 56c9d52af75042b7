using UnityEngine;

/// <summary>
/// Visible only in the netLost state, drawn over the still-visible match canvas.
/// </summary>
public class CanvasOfNetLost : MonoBehaviour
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
        if (GameStatus.currentSceneState == SceneState.netLost)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
