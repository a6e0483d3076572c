// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture) and NGUITools: plain
// components that hold what the game sets; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = new Color { r = 1, g = 1, b = 1, a = 1 };
}

public class UILabel : UIWidget
{
    public string text;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UITexture : UIWidget
{
    public float fillAmount = 1;
}

public static class NGUITools
{
    public static void DestroyChildren(Transform parent)
    {
        foreach (Transform child in parent)
            Object.Destroy(child.gameObject);
    }
}
