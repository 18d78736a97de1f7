/*
 * Each time this object is enabled, it hides the table and then switches its own GameObject off
 * again after two seconds.
 */
using System.Collections;
using UnityEngine;
using Zenject;

public class FXObservibleLoop : MonoBehaviour {

    [Inject] public GuiController GuiController;
    void OnEnable()
    {
        GuiController.ShowTable.Value = false;
        StartCoroutine(Coro());
    }

    IEnumerator Coro()
    {
        yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
    }
}
