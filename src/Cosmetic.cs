/*
 * Describes one unlockable cosmetic: its unlock id, display name, a mesh taken from a child of the
 * cosmetics prefab in Resources, its material, slot type and rarity.
 */
using UnityEngine;

public class Cosmetic
{
	public int unlockId;
	public string name;
	public Mesh model;

	public Material material;
	public bool hideBody;
	public Cosmetic.CosmeticType type;
	public Cosmetic.Rarity rarity;
	public bool isPlayerMaterial;

	public Cosmetic(int _id, string _name, string _model, string _material, Cosmetic.CosmeticType _type, Cosmetic.Rarity _rarity, bool _hideBody = false)
	{
		this.unlockId = _id;
		this.name = _name;
		GameObject cosmeticsPrefab = Resources.Load("cosmetics") as GameObject;
		// With no model name, or no child of that name in the prefab, model is null; only that
		// child's MeshFilter shared mesh is kept.
		if (_model != string.Empty && cosmeticsPrefab.transform.Find(_model) != null)
		{
			this.model = cosmeticsPrefab.transform.Find(_model).GetComponent<MeshFilter>().sharedMesh;
		}
		else
		{
			this.model = null;
		}
		this.material = (Resources.Load(_material) as Material);
		this.type = _type;
		this.rarity = _rarity;
		this.hideBody = _hideBody;
		this.isPlayerMaterial = (_material == "Player");
	}

	public enum CosmeticType
	{
		Hat,
		Body,
		Skin,
		Shicka
	}

	public enum Rarity
	{
		Common,
		Rare,
		Epic,
		Donator
	}
}
