using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Told when a drag ends, with the preview icon that was dragged (both null when there was none).
/// </summary>
public interface IEndDragHandlerEx
{
    void OnEndDrag(PointerEventData eventData, GameObject previewIcon);
}
