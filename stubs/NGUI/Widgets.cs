// Stand-in for NGUI (Tasharen Entertainment): the widgets, atlas, grid and NGUITools members the game uses; they hold their values, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public Effect effectStyle = Effect.None;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";

	/// <summary>The atlas entry of spriteName; without an atlas, a bare entry of that name.</summary>
	public UISpriteData GetAtlasSprite()
	{
		if (atlas == null) return new UISpriteData { name = spriteName };
		return atlas.GetSprite(spriteName);
	}
}

public class UISpriteData
{
	public string name = "Sprite";
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return spriteList.Find(s => s.name == name);
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	/// <summary>The grid's children in sibling order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		return list;
	}
}

public static class NGUITools
{
	/// <summary>Destroys obj; a GameObject is first taken out of its parent, so lists no longer see it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.SetParent(null);
		Object.Destroy(obj);
	}
}
