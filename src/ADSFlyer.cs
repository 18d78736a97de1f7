/*
 * Empty MonoBehaviour: Start and Update do nothing when Unity calls them.
 */
using UnityEngine;

public class ADSFlyer : MonoBehaviour {

	void Start () {
	}

	void Update () {
	}
}
