using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Both Unity callbacks are empty; the component does nothing.
/// </summary>
public class Digital : MonoBehaviour {

    
	// Use this for initialization
	void Start () 
	{
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
