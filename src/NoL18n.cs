using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs a Text on this GameObject. It sets the localized "n" string once, at Start.
/// </summary>
public class NoL18n : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        gameObject.GetComponent<Text>().text = LocalizationManager.GetString("n");
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
