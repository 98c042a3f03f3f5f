using System.Linq;
using UnityEngine;
using model.vo.legomodel;
using view.components.build;

/// <summary>
/// Builds models brick by brick from their build data, and measures and fits colliders to them.
/// </summary>
public class ModelFactory
{
	public enum LOD_LEVEL
	{
		FULL
	}

	private static ModelFactory instance;

	public static ModelFactory Instance
	{
		get
		{
			if (instance == null)
				instance = new ModelFactory();
			return instance;
		}
	}

	/// <summary>
	/// The root is named after the model. It holds one child per module, named by the module id
	/// and carrying a BrickGroup, and each of those one child per brick, named by the brick id and
	/// carrying a Brick. Everything stands assembled.
	/// </summary>
	public GameObject BuildModel(LegoModelVO model, LOD_LEVEL level)
	{
		GameObject root = new GameObject(model.id);
		foreach (ModuleData module in model.modelBuildData.modules)
		{
			GameObject group = new GameObject(module.id);
			group.transform.parent = root.transform;
			group.transform.localPosition = module.localPosition;
			group.transform.localRotation = module.localRotation;
			group.AddComponent<BrickGroup>().id = module.id;
			foreach (BrickData data in module.bricks)
				AddBrick(model, data, group.transform);
		}
		return root;
	}

	/// <summary>
	/// A copy of the brick's design in its material. A decorated brick gets a "decoration" child
	/// whose material, named "DecorationBase", carries the print.
	/// </summary>
	private void AddBrick(LegoModelVO model, BrickData data, Transform group)
	{
		GameObject brick = (GameObject)Object.Instantiate(model.GetBrick(data.designId));
		brick.name = data.id;
		brick.transform.parent = group;
		brick.transform.localPosition = data.localPosition;
		brick.transform.localRotation = data.localRotation;
		Renderer renderer = brick.GetComponent<Renderer>();
		if (renderer == null)
			renderer = brick.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = model.GetMaterial(data.materialId);

		if (!string.IsNullOrEmpty(data.decoId))
		{
			GameObject decoration = new GameObject("decoration");
			decoration.transform.parent = brick.transform;
			decoration.transform.localPosition = Vector3.zero;
			decoration.transform.localRotation = Quaternion.identity;
			Material print = new Material(renderer.sharedMaterial);
			print.name = "DecorationBase";
			print.mainTexture = model.GetDecoration(data.decoId);
			decoration.AddComponent<MeshRenderer>().sharedMaterial = print;
		}

		Brick b = brick.AddComponent<Brick>();
		b.id = data.id;
		b.brickdata = data;
	}

	/// <summary>
	/// The world box around every renderer of the active objects under go (go itself included).
	/// Without renderers it is an empty box at go's position.
	/// </summary>
	public static Bounds GetBounds(GameObject go)
	{
		return GetBounds(go, false);
	}

	private static Bounds GetBounds(GameObject go, bool includeInactive)
	{
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>(includeInactive);
		if (renderers.Length == 0)
			return new Bounds(go.transform.position, Vector3.zero);
		Bounds bounds = renderers[0].bounds;
		foreach (Renderer r in renderers.Skip(1))
			bounds.Encapsulate(r.bounds);
		return bounds;
	}

	/// <summary>
	/// Fits a box collider to go's renderers, measured along go's own axes. includeInactive also
	/// measures hidden parts, so a model shown broken keeps the box of the whole model.
	/// </summary>
	public static void AddBoxCollider(GameObject go, bool includeInactive)
	{
		Quaternion rotation = go.transform.rotation;
		go.transform.rotation = Quaternion.identity;
		Bounds bounds = GetBounds(go, includeInactive);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = go.transform.InverseTransformPoint(bounds.center);
		box.size = bounds.size;
		go.transform.rotation = rotation;
	}
}
