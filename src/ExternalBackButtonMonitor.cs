using UnityEngine;


public class ExternalBackButtonMonitor : MonoBehaviour
{
    /// <summary>
    /// Starting with an empty delegate lets Update raise the event with no subscribers and no null
    /// check.
    /// </summary>
    public event System.Action OnExternalBackPressed = delegate { };

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnExternalBackPressed();
        }
    }
}
