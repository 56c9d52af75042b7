using UnityEngine;

/// <summary>
/// Follows the dialog flag rather than the scene state, so it can show on top of a match.
/// </summary>
public class CanvasOfSureToQuit : MonoBehaviour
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
        if (GameStatus.isSureToQuitDialogOn)
        {
            ca.enabled = true;
        }
        else
        {
            ca.enabled = false;
        }
    }
}
