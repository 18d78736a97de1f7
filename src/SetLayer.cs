/*
 * Copies the inspector layer value into this MeshRenderer's sorting order on Start.
 */
using UnityEngine;

public class SetLayer : MonoBehaviour
{
    public int layer;
	void Start ()
	{
	    this.GetComponent<MeshRenderer>().sortingOrder = layer;
	}
}
