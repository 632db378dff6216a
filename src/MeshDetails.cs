/*
 * Pairs a mesh with the mesh filters and skinned renderers recorded against it; both lists start
 * empty for callers to fill.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MeshDetails{
    public Mesh mesh;
    public List<MeshFilter> FoundInMeshFilters = new List<MeshFilter>();
    public List<SkinnedMeshRenderer> FoundInSkinnedMeshRenderer = new List<SkinnedMeshRenderer>();
}
