/*
 * Sets the attached Text to the localized "and_watchVideo" string at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localithator : MonoBehaviour {

    void Start () {

        this.GetComponent<Text>().text = LocalizationManager.GetString("and_watchVideo");
    }
	
	void Update () {
	
	}
}
