// Stand-in for UnityEngine.Ray (Unity engine): the members the game's scripts call.
namespace UnityEngine
{
    // The game gets a Ray from Camera.ScreenPointToRay and hands it to Physics.Raycast.
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        // The direction is stored normalized, as in Unity.
        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
        }
    }
}
