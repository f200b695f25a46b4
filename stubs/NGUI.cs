// Stand-in for NGUI (UILabel, UISprite, UIAtlas, UIGrid, NGUITools, SpringPanel) and its HUD Text
// add-on, written from what the game's scripts call. Nothing is drawn: the widgets keep what they
// would show.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public float fillAmount = 1;
}

public class UIAtlas : MonoBehaviour { }

public class UIGrid : MonoBehaviour
{
    public float cellHeight = 200;

    /// <summary>Lays the children out in a column, one cell apart.</summary>
    public void Reposition()
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).localPosition = new Vector3(0, -cellHeight * i, 0);
    }
}

public static class NGUITools
{
    /// <summary>A clone of the prefab under the parent, at the parent's origin.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Host.Clone(prefab, parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static void Destroy(Object obj)
    {
        if (obj) Object.Destroy(obj is Transform t ? t.gameObject : obj);
    }
}

public static class SpringPanel
{
    /// <summary>Moves the panel to the position (the spring's end).</summary>
    public static void Begin(GameObject go, Vector3 pos, float strength) => go.transform.localPosition = pos;
}

public class HUDText : MonoBehaviour
{
    private List<(string text, Color color)> texts;
    /// <summary>The floating texts added so far.</summary>
    public List<(string text, Color color)> entries => texts ??= new List<(string, Color)>();

    public void Add(object text, Color c, float stayDuration) => entries.Add((text.ToString(), c));
}
