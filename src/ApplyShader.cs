/*
 * Gathers every renderer under this object on Awake, then in Start reassigns each shared
 * material's shader with whatever Shader.Find returns for that shader's own name.
 */
using System;
using UnityEngine;

public class ApplyShader : MonoBehaviour 
{
	public Renderer[] Renders;
	public Material[] Materials;
	public String[] Shaders;
	
	void Awake()
	{
		Renders = GetComponentsInChildren<Renderer>();
	}
	
	// Use this for initialization
	void Start()
	{
		foreach (Renderer rd in Renders) 
		{
			Materials = rd.sharedMaterials;
			Shaders = new string[Materials.Length];
			for(int i = 0 ;i < Materials.Length; i++)
			{
				Shaders[i] = Materials[i].shader.name;
			}
			for(int i = 0 ;i < Materials.Length; i++)
			{
				Materials[i].shader = Shader.Find(Shaders[i]);
			}
		}
	}
}
