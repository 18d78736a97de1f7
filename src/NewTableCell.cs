/*
 * Base for pooled table rows, which caches its RectTransform on first access and reports the row's
 * height on screen so blocks can stack rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class NewTableCell : InstantiatableInPool
{
    private RectTransform _rectTransform;

    public bool deleted;
    public int index;


    public RectTransform rect {
        get {
            if (this._rectTransform == null) {
                this._rectTransform = base.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    /// <summary>
    /// Returns the unscaled height times the vertical scale, so a 100-high cell scaled to 0.5
    /// counts as 50.
    /// </summary>
    public Single GetSize() {
        return rect.sizeDelta.y * rect.localScale.y;
    }
}
