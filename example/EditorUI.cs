// The host part: the circuit editor's panel in the "Editor" scene (a button per catalogue piece with its icon, take the
// last piece off, clear, the circuit's name and Save) and the "Building" sign shown while a circuit is generated.
using UnityEngine;
using UnityEngine.UI;

public static class EditorUI
{
    public static void Add(SceneCreator creator)
    {
        var ui = Build.Obj("EditorUI", creator.transform.parent, typeof(RectTransform), typeof(Canvas));
        var panel = Build.Obj("EditorPanel", ui.transform, typeof(RectTransform));
        creator.EditorPanel = panel;
        foreach (var item in creator.EditorTracks)
        {
            item.Icon = Resources.Load<Sprite>("UI/Editor/" + item.PieceType);
            var button = Build.Button("Add " + item.PieceType, panel.transform);
            button.GetComponent<Image>().sprite = item.Icon;
            EngineHost.AddPersistentListener(button.onClick, creator, "AddPiece", item.PieceType.ToString());
        }
        Build.Button("RemoveLast", panel.transform, creator, "RemoveLastPiece");
        Build.Button("Clear", panel.transform, creator, "RemoveAllCircuit");
        creator.CircuitName = Build.Add<InputField>("CircuitName", panel.transform);
        Build.Button("Save", panel.transform, creator, "SaveUserCircuit");
        creator.Building = Build.Animator(Build.Obj("Building", ui.transform), Controllers.Cycle("Building", "Show", "Hidden", "Showing", "Shown", "Hidding"));
    }
}
