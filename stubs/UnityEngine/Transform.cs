// Stand-in for the Unity engine: transforms and UI rect transforms. Rotation is kept but does not
// turn positions; a child's position is its parent's position plus its local position.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 scale = localScale;
                return _parent == null ? scale : new Vector3(scale.x * _parent.lossyScale.x, scale.y * _parent.lossyScale.y, scale.z * _parent.lossyScale.z);
            }
        }

        public Transform parent => _parent;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = parent;
            _parent?.children.Add(this);
            // Only the world position is kept; local scale and rotation are left alone, so
            // lossyScale can change, unlike Unity, which also adjusts them.
            if (worldPositionStays)
            {
                position = worldPosition;
            }

            EngineHost.ActivationChanged(gameObject, wasActive);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// Bottom-left, top-left, top-right, bottom-right, around the pivot at the centre.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Vector3 centre = position;
            Vector3 scale = lossyScale;
            float halfWidth = sizeDelta.x * scale.x / 2f;
            float halfHeight = sizeDelta.y * scale.y / 2f;
            fourCornersArray[0] = new Vector3(centre.x - halfWidth, centre.y - halfHeight, centre.z);
            fourCornersArray[1] = new Vector3(centre.x - halfWidth, centre.y + halfHeight, centre.z);
            fourCornersArray[2] = new Vector3(centre.x + halfWidth, centre.y + halfHeight, centre.z);
            fourCornersArray[3] = new Vector3(centre.x + halfWidth, centre.y - halfHeight, centre.z);
        }
    }

    /// <summary>
    /// Screen-space UI: a rect transform's world position is in screen pixels.
    /// </summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return corners[0].x <= screenPoint.x && screenPoint.x <= corners[2].x && corners[0].y <= screenPoint.y && screenPoint.y <= corners[2].y;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is not used and the result is always true.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
