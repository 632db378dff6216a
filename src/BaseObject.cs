/// <summary>
/// Base of the game's Open Graph objects: the subclass's name is the object type and its fields are
/// the object's properties, posted as JSON.
/// </summary>
[System.Serializable]
public class BaseObject
{
    public Og og = new Og();
}
