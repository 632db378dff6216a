using UnityEngine;

public class ReApplyShaders : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{

		Renderer[] css = GetComponentsInChildren<Renderer>();
		foreach(Renderer cs in css)
		{
			// Names are collected in a first pass so null material slots are skipped in the
			// second.
			Material[] items = cs.sharedMaterials;
			string[] itemSName = new string[items.Length];
			for(int i = 0; i < items.Length; i++)
			{
				if(items[i] == null)
					itemSName[i] = null;
				else
					itemSName[i] = items[i].shader.name;
			}
			for(int i = 0; i < items.Length; i++)
			{
                // Looks the shader up again by name and reassigns it; Shader.Find returns null if
                // the shader is not available in the build.
                if(itemSName[i] != null)
				    items[i].shader = Shader.Find(itemSName[i]);
			}
		}
	}
}
