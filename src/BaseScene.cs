using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Root component of every scene, on the same object as the scene's MessageBox. It holds the
/// game context and starts the scene when it is activated: at once, or, when the loading screen
/// waits for a key, when LoadingScreen calls Activate(true).
/// </summary>
[RequireComponent(typeof(MessageBox))]
public class BaseScene : MonoBehaviour
{
    public enum GAMECONTEXT
    {
        GC_NONE,
        GC_MAIN_MENU,
        GC_GAME,
        GC_LOADING,
    }

    /// <summary>
    /// What the game is doing now; GC_LOADING from the moment a scene is built until it is
    /// activated.
    /// </summary>
    public static GAMECONTEXT game_context = GAMECONTEXT.GC_NONE;

    /// <summary>
    /// The context this scene sets when activated, e.g. GC_GAME for a race scene.
    /// </summary>
    public GAMECONTEXT context = GAMECONTEXT.GC_NONE;

    public MessageBox Mail;

    public bool activated;

    /// <summary>
    /// Selected when focus is lost and lastSelection is gone.
    /// </summary>
    public Button initialButton;
    /// <summary>
    /// The object last given focus by the scene's screens, selected again when focus is lost.
    /// </summary>
    public GameObject lastSelection;

    void Awake()
    {
        Mail = GetComponent<MessageBox>();
        activated = false;
        game_context = GAMECONTEXT.GC_LOADING;
    }

    void Start()
    {
        LoadingScreen loading = FindObjectOfType<LoadingScreen>();
        if (loading == null || !loading.anim.GetBool("waitToUser"))
        {
            Activate(true);
        }
    }

    public void Activate(bool yes)
    {
        activated = yes;
        game_context = yes ? context : GAMECONTEXT.GC_LOADING;
    }

    /// <summary>
    /// Plays the next song of the scene's playlist.
    /// </summary>
    public void PlayNext()
    {
        MusicPlayList playList = FindObjectOfType<MusicPlayList>();
        if (playList != null)
        {
            playList.PlayNextSong();
        }
    }

    void Update()
    {
        // A click on nothing or a destroyed button leaves nothing selected, and then keys and
        // pads can no longer move through the menu.
        EventSystem system = EventSystem.current;
        if (!activated || system == null || system.currentSelectedGameObject != null)
            return;

        if (lastSelection != null && lastSelection.activeInHierarchy)
        {
            system.SetSelectedGameObject(lastSelection);
        }
        else if (initialButton != null && initialButton.gameObject.activeInHierarchy)
        {
            system.SetSelectedGameObject(initialButton.gameObject);
        }
    }
}
