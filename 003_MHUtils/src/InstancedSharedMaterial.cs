using System;
using UnityEngine;

namespace MHUtils
{
/// <summary>
/// One copy of a shared material for a group of renderers (one building's walls, for example), so
/// its colour can change without touching every other user of the shared material.
/// </summary>
[Serializable]
public class InstancedSharedMaterial
{
	[SerializeField] private Material sharedMaterial;
	[SerializeField] private Renderer[] renderers;
	private Material instancedMaterial;

	/// <summary>
	/// Makes the copy on first use and puts it on every renderer.
	/// </summary>
	public void Do_SetMaterial()
	{
		if (instancedMaterial == null)
		{
			instancedMaterial = new Material(sharedMaterial);
		}
		if (renderers == null) return;

		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null) renderers[i].sharedMaterial = instancedMaterial;
		}
	}

	public void Do_SetMaterialColor(Color color)
	{
		Do_SetMaterial();
		instancedMaterial.color = color;
	}

	public Color Get_MaterialColor()
	{
		return instancedMaterial != null ? instancedMaterial.color : sharedMaterial.color;
	}
}
}
