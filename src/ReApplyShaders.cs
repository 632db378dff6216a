/*
 * At Start, finds every shader used by the shared materials of this object's renderers and its
 * children's renderers by name, then assigns each material the shader that Shader.Find returns for
 * that name.
 */
using UnityEngine;

public class ReApplyShaders : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{

		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers)
		{
			// sharedMaterials are the asset materials themselves, so the reassigned shader affects
			// every renderer that shares them.
			Material[] materials = rend.sharedMaterials;
			string[] shaderNames = new string[materials.Length];
			for(int i = 0; i < materials.Length; i++)
			{
				if(materials[i] == null)
					shaderNames[i] = null;
				else
					shaderNames[i] = materials[i].shader.name;
			}
			for(int i = 0; i < materials.Length; i++)
			{
                if(shaderNames[i] != null)
				    materials[i].shader = Shader.Find(shaderNames[i]);
			}
		}
	}
}
