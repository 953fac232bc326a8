/*
 * Resizes this RectTransform during Awake to the largest 16:9 box that fits inside its parent,
 * then offsets it by half the leftover space on each axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class Canvas169 : MonoBehaviour
{
	void Awake()
    {
        var rt = transform as RectTransform;
        var p = transform.parent as RectTransform;

        float width = p.rect.width;
        float height = width * 9f / 16f;
        // If the width-based height overflows, height becomes the limit: a 2560x1080 parent gives
        // 1440 > 1080, so the box is 1920x1080.
        if (height > p.rect.height)
        {
            height = p.rect.height;
            width = height * 16f / 9f;
        }

        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        rt.anchoredPosition = new Vector2((p.rect.width - width) / 2f, -(p.rect.height - height) / 2f);
    }
}
