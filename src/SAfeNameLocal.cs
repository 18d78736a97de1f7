using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Needs a Text on this GameObject. It sets the localized "do_cell" string once, at Start.
/// </summary>
public class SAfeNameLocal : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        GetComponent<Text>().text = LocalizationManager.GetString("do_cell");
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
