// Stand-in for UnityEngine.EventSystems: the current EventSystem answers whether the pointer is over an
// active UI graphic (a raycast target under an active Canvas, by its screen rectangle).
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();

        public bool IsPointerOverGameObject(int pointerId)
        {
            var p = (Vector2)Input.mousePosition;
            return FindObjectsOfType<UI.Graphic>().Any(g => g.raycastTarget && g.GetComponentInParent<Canvas>() != null
                                                             && g.transform is RectTransform r && r.screenRect.Contains(p));
        }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }
}
