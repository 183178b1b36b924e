// Stands in for MegaShapes (Chris West): the spline shape and loft the arena border is drawn with. Plain state holders;
// no mesh is built.
using UnityEngine;

public class MegaShape : MonoBehaviour
{
	public virtual void MakeShape()
	{
	}
}

public class MegaShapeCircle : MegaShape
{
	public float Radius = 1f;
}

public class MegaLoftLayerBase : MonoBehaviour
{
}

public class MegaLoftLayerComplex : MegaLoftLayerBase
{
	public Vector2 UVScale = Vector2.one;
}

// The layers are the MegaLoftLayerBase components on the loft's own object, gathered as the loft wakes and rebuilds.
public class MegaShapeLoft : MonoBehaviour
{
	public MegaLoftLayerBase[] Layers;
	public bool rebuild = true;

	void Awake()
	{
		GatherLayers();
	}

	public void BuildMeshFromLayersNew()
	{
		GatherLayers();
		rebuild = false;
	}

	void GatherLayers()
	{
		var own = GetComponents<MegaLoftLayerBase>();
		if (own.Length > 0)
			Layers = own;
	}
}
