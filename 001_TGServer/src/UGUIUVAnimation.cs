/*
 * Gives each Image its own copy of the animation material. In Start, the sprite's UV bounds are
 * sent once as _UVRectInfo. After that, _UVPlayInfo is re-sent whenever the mask or the ratio
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// NGUI-style mask animation for a uGUI Image, driven by a UV animation material.
/// </summary>
public class UGUIUVAnimation : MonoBehaviour {

	public Image ImageInst;																		///< masked image

	public Material UVAnimationMat;																///< mask animation material

	public Vector2 UVAnimMask;																	///< mask width

	public float UVAnimRatio;																	///< from 0.0f to 1.0f.mask ratio

	private Vector2 prevUVAnimMask;																///< mask width

	private float prevUVAnimRatio;																///< mask animation ratio

	private Vector4 UVRectInfo;																	///< sprite uv rect delivered to the shader.

	private Vector4 UVPlayInfo;																	///< mask ratio information deliver to shader by this information.

	void Start ()
	{
		HashSet<float> uvsXSet = new HashSet<float> ();
		HashSet<float> uvsYSet = new HashSet<float> ();
		
		// Needs a sprite with at least one UV. Otherwise the lists below are empty, and reading
		// index 0 throws.
		for (int i = 0; i < ImageInst.sprite.uv.Length; i++) 
		{
			uvsXSet.Add(ImageInst.sprite.uv[i].x);
			uvsYSet.Add(ImageInst.sprite.uv[i].y);
		}

		List<float> uvsXList = new List<float> (uvsXSet);
		List<float> uvsYList = new List<float> (uvsYSet);

		uvsXList.Sort ();
		uvsYList.Sort ();

		// The material is copied so that changing its properties never affects other images that
		// share UVAnimationMat.
		ImageInst.material = new Material (UVAnimationMat);

		// Stores the lowest u and v, then the width and height of the UV bounds. For example, UVs
		// (0.25, 0.5), (0.75, 0.5), (0.25, 1) and (0.75, 1) give (0.25, 0.5, 0.5, 0.5).
		UVRectInfo.x = uvsXList [0];
		UVRectInfo.y = uvsYList [0];
		UVRectInfo.z = uvsXList [uvsXList.Count - 1] - uvsXList [0];
		UVRectInfo.w = uvsYList [uvsYList.Count - 1] - uvsYList [0];
		ImageInst.material.SetVector ("_UVRectInfo", UVRectInfo);

		updateMaterialPropeties ();

		ImageInst.SetMaterialDirty ();
	}
	
	void LateUpdate ()
	{

		bool changed = false;

		if (prevUVAnimMask != UVAnimMask)
		{
			prevUVAnimMask = UVAnimMask;

			changed = true;
		}

		if (prevUVAnimRatio != UVAnimRatio) 
		{
			// The ratio is clamped only when it changes here. Start sends UVAnimRatio to the
			// material as it stands.
			UVAnimRatio = Mathf.Clamp01(UVAnimRatio);

			prevUVAnimRatio = UVAnimRatio;

			changed = true;
		}

		if (changed)
			updateMaterialPropeties ();
	}

	void updateMaterialPropeties ()
	{
		UVPlayInfo.x = UVAnimMask.x;
		UVPlayInfo.y = UVAnimMask.y;
		UVPlayInfo.z = UVAnimRatio;
		UVPlayInfo.w = 0;
		ImageInst.material.SetVector ("_UVPlayInfo", UVPlayInfo);
	}
}
