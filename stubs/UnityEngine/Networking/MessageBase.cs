// Stand-in for UnityEngine.Networking.MessageBase (UNet): a message that writes itself to a NetworkWriter and
// reads itself back. A message class that has fields overrides Serialize/Deserialize (in Unity the weaver
// writes them); the base writes and reads nothing.
namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }

        public virtual void Deserialize(NetworkReader reader) { }
    }
}
