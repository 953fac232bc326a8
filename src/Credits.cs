/*
 * Shows a fixed credits texture whose alpha is set each frame from Music.Get().GetLowpass().
 */
using UnityEngine;
using UnityEngine.UI;

public class Credits : Scene
{
    public RawImage RenderTex;
    public Texture2D CreditsTex;

    void Start()
    {
        RenderTex.texture = CreditsTex;
    }
    void Update()
    {
        RenderTex.material.SetColor("_Color", new Color(1f, 1f, 1f, Music.Get().GetLowpass()));
    }
}
