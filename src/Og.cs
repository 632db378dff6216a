/// <summary>
/// The Open Graph part of an object: its Graph id and its type ("namespace:Type" for custom types).
/// </summary>
[System.Serializable]
public class Og
{
    public string id;
    public string type;

    public string ID
    {
        get { return id; }
        set { id = value; }
    }
}
