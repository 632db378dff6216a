/*
 * Swaps a MeshFilter's mesh with one read from or written to disk through MeshSerializer, and
 * animates it back to an original copy. Setting SaveOriginal keeps a clone of the current mesh,
 * taken in Awake or at the first load, and OriginalMesh must exist before MorphingToOriginal runs.
 * DoAppear scales the object up from zero and then chains into MorphingToOriginal. Morphing eases
 * each vertex toward its target while driving a "_Range" float on the slider's material, and the
 * callback fires only after the whole sequence ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class LoadSaveMeshItem : MonoBehaviour {

    public delegate void Callback(System.Object obj);

    public bool SaveOriginal = false;
    public Mesh OriginalMesh;

    public void Awake()
    {
        if (SaveOriginal)
        {
            // The clone is taken before any load replaces the mesh, and clearing the flag stops a
            // later call from overwriting it.
            OriginalMesh = Instantiate(GetComponent<MeshFilter>().mesh);
            this.SaveOriginal = false;
        }        
    }

    public void SaveToDisc(string path)
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        byte[] bytes = MeshSerializer.WriteMesh(mesh, true);
        File.WriteAllBytes(path, bytes);
    }

    public void LoadFromDisk(string path)
    {
        // Because Awake clears the flag, this copy is taken only when SaveOriginal is set after
        // Awake.
        if (SaveOriginal)
        {
            OriginalMesh = Instantiate(GetComponent<MeshFilter>().mesh);
            this.SaveOriginal = false;
        }

        // A missing file leaves the current mesh untouched.
        if (File.Exists(path))
        {
            byte[] meshBytes = File.ReadAllBytes(path);
            GetComponent<MeshFilter>().mesh = MeshSerializer.ReadMesh(meshBytes);
        }
    }

    public IEnumerator DoAppear (System.Object obj, Callback onFinish, Image slider)
    {       
        float time = 0;

        float initialValue = slider.material.GetFloat("_Range");

        do
        {
            // At five times the frame time, the scale-up takes about 0.2 seconds, and "_Range"
            // falls to 75% of its starting value, for example from 1 to 0.75.
            time += 5 * Time.deltaTime;
            slider.material.SetFloat("_Range", Mathf.Lerp(initialValue, initialValue * 0.75f, time));
            transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, time);
            yield return null;

        } while (time < 1);

        // The callback is held back until the morph has finished, and null is passed on so it
        // cannot fire twice.
        yield return StartCoroutine(MorphingToOriginal(obj, null, slider));

        if (onFinish != null)
        {
            onFinish(obj);
        }
    }    

    public IEnumerator MorphingToOriginal(System.Object obj, Callback onFinish, Image slider)
    {
        yield return StartCoroutine(Morphing(new List<Vector3>(OriginalMesh.vertices), slider));

        if (onFinish != null)
        {
            onFinish(obj);
        }
    }

    /// <summary>
    /// Over about one second, "_Range" goes from its current value to 0. Each frame, every vertex
    /// moves by fraction time of its remaining gap, so it eases in and lands exactly on the target
    /// once time reaches 1.
    /// </summary>
    IEnumerator Morphing(List<Vector3> targetVertex, Image slider)
    {
        float time = 0;
        Mesh mesh = GetComponent<MeshFilter>().mesh;

        List<Vector3> currentVertex = new List<Vector3>(mesh.vertices);

        float initialValue = slider.material.GetFloat("_Range");

        do
        {
            time += Time.deltaTime;
            // Prevent overshooting
            time = Mathf.Clamp01(time);
            slider.material.SetFloat("_Range", Mathf.Lerp(initialValue, 0, time));
            // Indexing runs over the target list, so the current mesh needs at least as many
            // vertices as the target.
            for (int i = 0; i < targetVertex.Count; i++)
            {
                currentVertex[i] = Vector3.Lerp(currentVertex[i], targetVertex[i], time);
            }

            mesh.SetVertices(currentVertex);
            // Normals and tangents are rebuilt after every step so lighting follows the moved
            // vertices.
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            GetComponent<MeshFilter>().mesh = mesh;
            yield return null;

        } while (time < 1);
    }



}
