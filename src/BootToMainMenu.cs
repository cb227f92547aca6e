using UnityEngine;
using System.Xml.XPath;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;

public class BootToMainMenu : MonoBehaviour
{
    private void Awake()
    {
        // opening in non-boot scene, this is debug
        // go back through the splashes so the globals get created
        if (GameObject.Find("Globals") == null)
        {
            SceneManager.LoadScene("Splashes");
            return;
        }
    }
}
