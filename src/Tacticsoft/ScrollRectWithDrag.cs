/*
 * ScrollRect that can drag a preview icon instead of scrolling. While an icon is set, each drag
 * event tweens the icon toward the pointer over 0.2 seconds and the content does not scroll. When
 * the drag ends, the registered handler receives the event and the icon, or receives nulls if
 * there is no icon, and the icon is then cleared. A handler must be registered before any drag
 * ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tacticsoft
{
    public class ScrollRectWithDrag:ScrollRect
    {
        private Camera worldCamera;

        public GameObject DraggableIcon;

        private IEndDragHandlerEx endDragHandler;

        private GameObject previewIcon;
        private PreviewIconProvider previewIconProvider = new PreviewIconProvider();

        public override void OnDrag(PointerEventData eventData) {
            if (previewIcon != null) {
                // A z of 1 places the point one unit in front of the world camera of the parent
                // canvas.
                var worldPos = worldCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 1));
                previewIcon.transform.DOMove(worldPos, 0.2f);
            }
            else {
                base.OnDrag(eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData) {
            base.OnEndDrag(eventData);


            if (previewIcon != null) {
                endDragHandler.OnEndDrag(eventData, previewIcon);
            }
            if (previewIcon == null) {
                endDragHandler.OnEndDrag(null, null);
            }

            previewIcon = null;
        }

        public void RegisterDragElement<T>(T partyCellView) where T : IEndDragHandlerEx {
            endDragHandler = partyCellView;
        }

        protected override void Awake() {
            base.Awake();
            // Awake can also run in the editor outside play mode, and this guard skips the canvas
            // and camera lookups there.
            if (!Application.isPlaying)
                return;
            previewIconProvider.Awake(this);
            // Requires a parent Canvas; OnDrag uses its world camera for the conversion from
            // screen to world.
            worldCamera = GetComponentInParent<Canvas>().worldCamera;
        }
    }
}
