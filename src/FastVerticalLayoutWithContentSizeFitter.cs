/*
 * Stacks child objects vertically in fixed Height steps. Any change to the child list marks the
 * layout dirty, and the next LateUpdate puts child i at y = -Height * i; with Height 50 the third
 * child sits at -100.
 */
using UnityEngine;

public class FastVerticalLayoutWithContentSizeFitter : MonoBehaviour
{
    public float Height;

    private bool _needRebuild = true;

    public void OnTransformChildrenChanged()
    {
        _needRebuild = true;
    }

    private void LateUpdate()
    {
        if (_needRebuild)
        {
            var i = 0;
            foreach (Transform child in transform)
            {
                child.transform.localPosition = new Vector3(0, Height * -i, 0);
                i++;
            }
            _needRebuild = false;
        }
    }
}
