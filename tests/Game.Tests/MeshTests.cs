/*
 * Tests LoadSaveMeshItem, a MeshFilter part that keeps an original copy of its mesh. It saves its
 * current vertices to a file and loads them back, and regrows through DoAppear while driving a
 * damage bar's _Range shader value. Part builds a flat unit quad and dents it, and Dent pushes the
 * quad's fourth corner along z, so a single z value shows which mesh state is present. Bar creates
 * an Image whose material starts _Range at 1, so DoAppear's effect on the bar can be read off the
 * material.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MeshTests : GameTest
{
    /// <summary>
    /// Corners of a flat unit square. Triangles 0,2,1 and 2,3,1 cover it, and vertex 3 is the
    /// corner that Dent moves.
    /// </summary>
    static readonly Vector3[] Quad = { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };

    // A car part whose mesh is kept as the original on Awake, then dented.
    static LoadSaveMeshItem Part()
    {
        var item = EngineHost.Build(() =>
        {
            var go = new GameObject("Capo", typeof(MeshFilter));
            var mesh = new Mesh { name = "Capo" };
            mesh.vertices = Quad;
            mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
            go.GetComponent<MeshFilter>().sharedMesh = mesh;
            var part = go.AddComponent<LoadSaveMeshItem>();
            // Set inside the builder, so it is in place before Dent changes the mesh. OriginalMesh
            // therefore holds the flat quad.
            part.SaveOriginal = true;
            return part;
        });
        Dent(item, 0.5f);
        return item;
    }

    static void Dent(LoadSaveMeshItem item, float depth)
    {
        // Reading .mesh gives this filter its own mesh instance, so each dent changes only this
        // part.
        var mesh = item.GetComponent<MeshFilter>().mesh;
        var v = mesh.vertices;
        v[3] = new Vector3(1f, 1f, depth);
        mesh.vertices = v;
    }

    static Vector3[] Vertices(LoadSaveMeshItem item) { return item.GetComponent<MeshFilter>().mesh.vertices; }

    static Image Bar()
    {
        var bar = new GameObject("DamageBar", typeof(Image)).GetComponent<Image>();
        bar.material = new Material(Shader.Find("UI/Damage"));
        bar.material.SetFloat("_Range", 1f);
        return bar;
    }

    [Fact]
    public void LoadSaveMeshItemSavesTheDentedMeshAndLoadsItBack()
    {
        var item = Part();
        Assert.Equal(Quad, item.OriginalMesh.vertices);
        var path = Path.Combine(Application.persistentDataPath, "capo");
        item.SaveToDisc(path);
        Dent(item, -2f);

        // Loading from a file that does not exist leaves the current dent of -2 in place.
        item.LoadFromDisk(Path.Combine(Application.persistentDataPath, "missing"));
        Assert.Equal(-2f, Vertices(item)[3].z);
        item.LoadFromDisk(path);
        // Loading the saved file restores the 0.5 dent and leaves OriginalMesh as the flat quad.
        Assert.Equal(0.5f, Vertices(item)[3].z);
        Assert.Equal(Quad, item.OriginalMesh.vertices);
    }

    [Fact]
    public void DoAppearGrowsAHiddenPartThenRepairsIt()
    {
        var item = Part();
        var bar = Bar();
        var calls = new List<object>();
        item.StartCoroutine(item.DoAppear("capo", o => calls.Add(o), bar));

        EngineHost.RunFrames(6);
        // After six frames the part is part-way grown while the bar falls from 1, so both values
        // are checked against ranges rather than exact numbers.
        Assert.InRange(item.transform.localScale.x, 0.3f, 0.7f);
        Assert.InRange(bar.material.GetFloat("_Range"), 0.75f, 0.9f);
        // Waits up to 100 frames for the callback.
        Assert.True(EngineHost.RunUntil(() => calls.Count > 0, 100));
        Assert.Equal(Vector3.one, item.transform.localScale);
        Assert.Equal(Quad, Vertices(item));
        Assert.Equal(0f, bar.material.GetFloat("_Range"));
        EngineHost.RunFrames(30);
        // The callback fires only once, with the name passed in, even after 30 more frames.
        Assert.Equal(new object[] { "capo" }, calls);
    }
}
