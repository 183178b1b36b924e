/*
 * Keeps a particle renderer's mesh turned toward whichever camera is drawing it. Awake gives the
 * renderer its own copy of the mesh and stores that copy's original vertices. Before each render,
 * OnWillRenderObject rotates those stored originals, not the last result, so the turns never build
 * up.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ParticleSystemRenderer))]
public class WFX_ParticleMeshBillboard : MonoBehaviour
{
	void Awake()
	{
		// Editing a copy keeps these per-frame vertex changes off the shared mesh asset.
		mesh = UnityEngine.Object.Instantiate<Mesh>(GetComponent<ParticleSystemRenderer>().mesh);
		GetComponent<ParticleSystemRenderer>().mesh = mesh;
		vertices = new Vector3[mesh.vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = mesh.vertices[i];
		}
		rvertices = new Vector3[vertices.Length];
	}

	void OnWillRenderObject()
	{
		if (mesh == null || Camera.current == null)
		{
			return;
		}
		Quaternion rotation = Quaternion.LookRotation(Camera.current.transform.forward, Camera.current.transform.up);
		// This inverse cancels the object's own rotation, which the renderer applies again when it
		// draws the mesh.
		Quaternion inverse = Quaternion.Inverse(base.transform.rotation);
		for (int i = 0; i < rvertices.Length; i++)
		{
			rvertices[i] = rotation * vertices[i];
			rvertices[i] = inverse * rvertices[i];
		}
		mesh.vertices = rvertices;
	}

	private Mesh mesh;

	private Vector3[] vertices;

	private Vector3[] rvertices;
}
