using UnityEngine;

/// <summary>
/// An object of the level open in the level editor: one construction of its LevelMap. Its scale is
/// the construction's scale, so a changed scale goes into the level's CSV.
/// </summary>
public class ItemBase : MonoBehaviour {

	/// <summary>
	/// The constructions whose scale the level sheet keeps (LevelMap reads "scale" only for these).
	/// </summary>
	private static readonly ConstructionObject[] scalingConstructions = {
		ConstructionObject.Lily, ConstructionObject.Palm, ConstructionObject.Palm_2, ConstructionObject.Palm_3,
		ConstructionObject.Alligator, ConstructionObject.Statue, ConstructionObject.JungleHead,
		ConstructionObject.FishRed, ConstructionObject.FishBlue, ConstructionObject.FishYellow,
		ConstructionObject.Rock_Corner, ConstructionObject.Rock_End, ConstructionObject.Rock_1, ConstructionObject.Rock_2,
		ConstructionObject.Stone, ConstructionObject.Water, ConstructionObject.RocksEntrance
	};

	public Construction construction;

	public bool scales
	{
		get {
			return System.Array.IndexOf(scalingConstructions, construction.type) >= 0;
		}
	}

	public float scale
	{
		get {
			return construction.scale;
		}
		set {
			construction.scale = value;
			transform.localScale = value * Vector3.one;
		}
	}
}
