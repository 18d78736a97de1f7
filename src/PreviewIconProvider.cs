/*
 * Instantiates a preview prefab loaded from Resources once per type name, places it under the
 * canvas found in Awake, and returns the same instance on every later call. Awake must run before
 * Get, or the new instance has no canvas to be placed under.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Класс инстанцирует префабы превью
 */
public class PreviewIconProvider {

    private Canvas _canvas;

    private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public void Awake(MonoBehaviour baseClass) {
        _canvas = baseClass.GetComponentInParent<Canvas>();
    }

    public T Get<T>(string type)
        where T : MonoBehaviour {
        GameObject prefab;
        if (!prefabs.TryGetValue(type, out prefab)) {
            prefab = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/PreviewIcons/" + type));
            prefabs[type] = prefab;
            prefab.transform.SetParent(_canvas.transform);
        }
        // Unity's GetComponent returns null when the cached instance has no component of type T.
        return prefab.GetComponent<T>();
    }
}
