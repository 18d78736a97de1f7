/*
 * Holds an injected GameController. Its Start and Update are empty.
 */
using UnityEngine;
using Zenject;

public class RateScreenOpener : MonoBehaviour {
    [Inject]
    public GameController GameController;

	private void Start () {
    }
    
	private void Update () {
    }
}
