using UnityEngine;

/// <summary>
/// A component that posts to the scene mail: the MessageBox of the scene's BaseScene, looked up
/// on Start.
/// </summary>
public class SceneMailer : MonoBehaviour
{
    public MessageBox SceneMail;

    protected virtual void Start()
    {
        SceneMail = FindObjectOfType<BaseScene>().Mail;
    }
}
