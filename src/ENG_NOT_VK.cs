using UnityEngine;

public class ENG_NOT_VK : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Runs in Awake so the wrong button is hidden before its first frame; it relies on the object
    /// being named exactly "fb" or "vk".
    /// </summary>
    void Awake()
    {
        if (LocalizationManager.UseVk() && gameObject.name == "fb")
        {
            gameObject.SetActive(false);
        }
        if (!LocalizationManager.UseVk() && gameObject.name == "vk")
        {
            gameObject.SetActive(false);
        }
    }
}
