/*
 * Reassigns every shader on the shared materials of the object and its children to the shader
 * found by the same name. This also affects other objects using those materials.
 */
using UnityEngine;

public static class GameObjectExtension
{
    public static void ReloadShader(this GameObject obj)
    {
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();

        foreach(Renderer r in renderers)
        {
            foreach(Material m in r.sharedMaterials)
            {
                if(m != null && m.shader != null)
                {
                    m.shader = Shader.Find(m.shader.name);
                }
            }
        }

    }
}
