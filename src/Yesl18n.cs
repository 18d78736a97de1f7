using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class Yesl18n : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The label is set once at start from the key "y" and needs a Text component on the same
        // object.
        this.gameObject.GetComponent<Text>().text = LocalizationManager.GetString("y");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
