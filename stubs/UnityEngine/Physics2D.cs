// Stand-in for Unity's 2D physics: box colliders with their bounds, a point raycast, and a rigid body
// that falls by its velocity. Trigger contacts are found each frame by the engine (Engine.cs).
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public virtual Bounds bounds => new Bounds((Vector2)transform.position + offset, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds => new Bounds((Vector2)transform.position + offset, size);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        /// <summary>The active, non-trigger collider under the origin point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = Engine.components.OfType<Collider2D>()
                .FirstOrDefault(c => !c.IsDestroyed && c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy && c.bounds.Contains(origin));
            return new RaycastHit2D { collider = hit };
        }
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f;
        public Vector2 velocity;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
        }

        internal void Step(float deltaTime)
        {
            velocity += new Vector2(0, -9.81f * gravityScale * deltaTime);
            transform.position += (Vector3)(velocity * deltaTime);
        }
    }
}
