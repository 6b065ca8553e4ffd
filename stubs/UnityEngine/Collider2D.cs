// Stand-in for UnityEngine.Collider2D and BoxCollider2D: no physics runs; only enabled is kept.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }
}
