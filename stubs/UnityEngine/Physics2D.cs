// Stand-in for UnityEngine's 2D colliders (engine not available here): a box that keeps its size.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }
}
