// Stand-in for UnityEngine.Transform and RectTransform: parent and ordered children, local and world
// position / rotation / scale, Find by path, sibling order. A RectTransform's anchoredPosition is its pivot's local
// x, y measured from its anchor point in the parent's rect (the parent's centre by default); its rect is sizeDelta
// around its pivot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Transform _parent;

        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            var wasActive = gameObject.activeInHierarchy;
            var oldParent = _parent;
            if (_parent != null) Detach();
            if (p != null) Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = _parent != null ? _parent.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            var isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive && !Engine.loading) gameObject.Activate();
            oldParent?.ChildrenChanged();
            _parent?.ChildrenChanged();
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        internal void Attach(Transform p)
        {
            _parent = p;
            p.children.Add(this);
        }

        internal void Detach()
        {
            _parent.children.Remove(this);
            _parent = null;
        }

        internal void ChildrenChanged()
        {
            if (destroyed || !gameObject.activeInHierarchy) return;
            foreach (var c in gameObject.components.OfType<MonoBehaviour>().ToList())
                if (c.isActiveAndEnabled)
                    Message.Send(c, "OnTransformChildrenChanged");
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// A root transform gives 0 here, unlike Unity, which gives its place among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is here, unlike Unity, which reorders it among the
            // scene's root objects.
            if (_parent == null) return;
            var list = _parent.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants())
                    yield return d;
        }

        /// <summary>The object's path from its root, e.g. "Canvas/Top/Money".</summary>
        public string path => _parent == null ? gameObject.name : _parent.path + "/" + gameObject.name;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        /// <summary>The point of the parent's rect that the anchors name (between them at the pivot's place).</summary>
        Vector2 anchorPoint
        {
            get
            {
                if (!(parent is RectTransform p)) return Vector2.zero;
                var r = p.rect;
                return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                    r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y) - anchorPoint;
            set
            {
                var a = anchorPoint;
                localPosition = new Vector3(value.x + a.x, value.y + a.y, localPosition.z);
            }
        }

        /// <summary>
        /// The rect is sizeDelta alone, even with anchors apart, unlike Unity, whose rect width and
        /// height also add the parent's size times anchorMax minus anchorMin.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        /// <summary>The screen-space rectangle this transform covers (a Canvas root sits at the screen's centre).</summary>
        internal Rect screenRect
        {
            get
            {
                var p = position;
                var s = lossyScale;
                var w = sizeDelta.x * Math.Abs(s.x);
                var h = sizeDelta.y * Math.Abs(s.y);
                return new Rect(p.x - w * pivot.x, p.y - h * pivot.y, w, h);
            }
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size => new Vector2(width, height);

        /// <summary>
        /// Points on the right and top edges count as inside here, unlike Unity, whose Contains
        /// leaves out xMax and yMax.
        /// </summary>
        public bool Contains(Vector2 p) => p.x >= x && p.x <= x + width && p.y >= y && p.y <= y + height;
    }
}
