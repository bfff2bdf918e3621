// Stand-in for the Unity engine's 2D physics queries: points tested against box colliders.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x) <= size.x / 2f && Mathf.Abs(local.y) <= size.y / 2f;
        }
    }

    public static class Physics2D
    {
        // The collider nearest the camera that holds the point (the last one made where they tie).
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D best = null;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && c.OverlapPoint(point) && (best == null || c.transform.position.z <= best.transform.position.z))
                {
                    best = c;
                }
            }
            return best;
        }
    }
}
