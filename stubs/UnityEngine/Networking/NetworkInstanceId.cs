// Stand-in for UnityEngine.Networking.NetworkInstanceId (UNet): the id that NetworkServer.Spawn gives a networked
// object; a value with equality, usable as a dictionary key, printed as its number.
namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        readonly uint m_Value;

        internal NetworkInstanceId(uint value) { m_Value = value; }

        public uint Value { get { return m_Value; } }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }

        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }

        public override bool Equals(object obj) { return obj is NetworkInstanceId other && other.m_Value == m_Value; }

        public override int GetHashCode() { return (int)m_Value; }

        public override string ToString() { return m_Value.ToString(); }
    }
}
