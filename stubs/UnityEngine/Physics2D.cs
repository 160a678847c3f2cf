// Stand-in for the Unity engine: plain 2D colliders. EngineHost checks every pair at each fixed
// step and sends the trigger and collision messages; there are no forces and no pushing apart.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>
        /// The centre is the transform's position alone, and no shape test here scales or rotates
        /// with the transform; in Unity a Collider2D also adds its offset and follows the
        /// transform's scale and rotation.
        /// </summary>
        internal Vector2 Centre => transform.position;

        internal abstract bool Overlaps(Collider2D other);

        internal static bool BoxCircle(BoxCollider2D box, CircleCollider2D circle)
        {
            Vector2 b = box.Centre;
            Vector2 c = circle.Centre;
            float nearestX = Mathf.Clamp(c.x, b.x - box.size.x / 2f, b.x + box.size.x / 2f);
            float nearestY = Mathf.Clamp(c.y, b.y - box.size.y / 2f, b.y + box.size.y / 2f);
            return (new Vector2(nearestX, nearestY) - c).magnitude < circle.radius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Overlaps(Collider2D other)
        {
            if (other is BoxCollider2D box)
            {
                Vector2 d = box.Centre - Centre;
                return Mathf.Abs(d.x) < (size.x + box.size.x) / 2f && Mathf.Abs(d.y) < (size.y + box.size.y) / 2f;
            }

            return BoxCircle(this, (CircleCollider2D)other);
        }

        public bool OverlapPoint(Vector2 point)
        {
            Vector2 d = point - Centre;
            return Mathf.Abs(d.x) < size.x / 2f && Mathf.Abs(d.y) < size.y / 2f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D circle)
            {
                return (circle.Centre - Centre).magnitude < radius + circle.radius;
            }

            return BoxCircle((BoxCollider2D)other, this);
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>
    /// The 3D collider, as a type only.
    /// </summary>
    public class Collider : Component
    {
    }
}
