/*
 * Passes every collider that enters this trigger to GameController.DestroyMoneyDrop.
 */
using UnityEngine;
using Zenject;

public class DropsDestroyer : MonoBehaviour
{
	[Inject]
	public GameController GameController;

	private void OnTriggerEnter(Collider other)
	{
		GameController.DestroyMoneyDrop(other.gameObject);
	}
}
