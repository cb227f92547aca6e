using UnityEngine;

public class Deactivator : MonoBehaviour
{
    // just shuts us off at start, used to disable things via unity when we want UI editor to stop complaining
    private void Awake()
    {
        gameObject.SetActive(false);
    }

}
