// Stand-in for UnityEngine.Tilemaps: tilemaps hold no tiles here, and their colliders are flags that
// take no part in the physics.
namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component
    {
    }

    public class TilemapRenderer : Renderer
    {
    }

    public class TilemapCollider2D : Collider2D
    {
    }
}
