// Stand-in for the MeshSerializer community script: writes a UnityEngine.Mesh to bytes and reads it back,
// in a binary format of its own: the tag "MESH", a version, the name, then vertices, normals, uv and
// triangles, each as a count followed by its values (little-endian, floats and ints).
using System.IO;
using UnityEngine;

public static class MeshSerializer
{
    const string Tag = "MESH";
    const int Version = 1;

    // The Mesh stand-in keeps no tangents, so saveTangents has nothing to add; a mesh read back gets
    // its tangents from RecalculateTangents like any other.
    public static byte[] WriteMesh(Mesh mesh, bool saveTangents)
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Tag.ToCharArray());
                writer.Write(Version);
                writer.Write(mesh.name ?? "");

                Write(writer, mesh.vertices);
                Write(writer, mesh.normals);

                Vector2[] uv = mesh.uv ?? new Vector2[0];
                writer.Write(uv.Length);
                foreach (Vector2 t in uv)
                {
                    writer.Write(t.x);
                    writer.Write(t.y);
                }

                int[] triangles = mesh.triangles ?? new int[0];
                writer.Write(triangles.Length);
                foreach (int index in triangles)
                    writer.Write(index);
            }
            return stream.ToArray();
        }
    }

    public static Mesh ReadMesh(byte[] bytes)
    {
        using (var reader = new BinaryReader(new MemoryStream(bytes)))
        {
            if (new string(reader.ReadChars(Tag.Length)) != Tag)
                throw new InvalidDataException("Not a mesh written by MeshSerializer");
            int version = reader.ReadInt32();
            if (version != Version)
                throw new InvalidDataException("Unknown MeshSerializer version " + version);

            var mesh = new Mesh();
            mesh.name = reader.ReadString();

            Vector3[] vertices = ReadVector3s(reader);
            Vector3[] normals = ReadVector3s(reader);

            var uv = new Vector2[reader.ReadInt32()];
            for (int i = 0; i < uv.Length; i++)
                uv[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());

            var triangles = new int[reader.ReadInt32()];
            for (int i = 0; i < triangles.Length; i++)
                triangles[i] = reader.ReadInt32();

            // Vertices first: the triangles index into them.
            mesh.vertices = vertices;
            if (normals.Length > 0)
                mesh.normals = normals;
            if (uv.Length > 0)
                mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            return mesh;
        }
    }

    static void Write(BinaryWriter writer, Vector3[] values)
    {
        values = values ?? new Vector3[0];
        writer.Write(values.Length);
        foreach (Vector3 v in values)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
        }
    }

    static Vector3[] ReadVector3s(BinaryReader reader)
    {
        var values = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < values.Length; i++)
            values[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        return values;
    }
}
