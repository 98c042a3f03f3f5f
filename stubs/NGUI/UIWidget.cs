// Stand-in for NGUI (widgets): written for this game, not the library. Widgets hold what they are
// given (size, colour, depth, text, sprite, atlas, material); nothing is laid out or drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Center, TopLeft }

	/// <summary>One side's anchor; a struct, so a copied widget gets its own.</summary>
	public struct AnchorPoint
	{
		public int absolute;
	}

	public int width = 100;
	public int height = 100;
	public int depth;
	public Color color = Color.white;
	public Pivot rawPivot = Pivot.Center;
	public AnchorPoint leftAnchor;
	public AnchorPoint rightAnchor;

	/// <summary>Nothing is drawn, so there is nothing to refresh.</summary>
	public void MarkAsChanged() { }

	/// <summary>Pixel snapping has no meaning without drawing; the given size is kept.</summary>
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Material material;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}
