/*
 * Each frame emits 5000 particles at random pixels of LogoTex, coloured by those pixels and placed
 * on a plane at half the camera's far clip distance. It also copies RandomTextSrc's text into a
 * TextMeshPro. _Texture is used only for its width and height, which set the screen extent.
 */
using UnityEngine;
using TMPro;

public class Logo : Scene
{
    public Texture2D LogoTex;
    public ParticleSystem Part;
    public Camera Cam;
    public TextMeshPro RandomText;
    public UnityEngine.UI.Text RandomTextSrc;

    Texture2D _Texture;

    void Start()
    {
        _Texture = Demo.Get().GetVideoTexture2D();
    }

    void Update()
    {
        RandomText.text = RandomTextSrc.text;


        for (int i = 0; i < 5000; ++i)
        {
            int x = (int)(Random.value * (LogoTex.width - 1));
            int y = (int)(Random.value * (LogoTex.height - 1));

            Color color = LogoTex.GetPixel(x, y);

            // The four corners are screen points sized by the video texture and are recomputed for
            // every particle.
            Vector3 o1 = Cam.ScreenToWorldPoint(new Vector3(0f, 0f, Cam.farClipPlane / 2f));
            Vector3 o2 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, 0f, Cam.farClipPlane / 2f));
            Vector3 o3 = Cam.ScreenToWorldPoint(new Vector3(0f, _Texture.height, Cam.farClipPlane / 2f));
            Vector3 o4 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, _Texture.height, Cam.farClipPlane / 2f));

            // The weights x/(width-1) and y/(height-1) each run from 0 to 1 across LogoTex.
            Vector3 o = UnityHelpers.Lerp(UnityHelpers.Lerp(o1, o2, x / (LogoTex.width - 1f)), UnityHelpers.Lerp(o3, o4, x / (LogoTex.width - 1f)), y / (LogoTex.height - 1f));

            Part.Emit(o, new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * 100f, Random.value * 40f, 0.3f, color);
        }
    }
}
