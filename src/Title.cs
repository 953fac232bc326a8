/*
 * Each frame emits 5000 particles at random pixels of Tex, each coloured by the matching pixel of
 * the shared video Texture2D. Where Tex's red channel is above 0.5, that colour is doubled, so the
 * shape in Tex shows as brighter video. The script also copies RandomTextSrc into a TextMeshPro
 * and prints one console line after four seconds.
 */
using UnityEngine;
using TMPro;

public class Title : Scene
{
    public Texture2D Tex;
    public ParticleSystem Part;
    public Camera Cam;
    public TextMeshPro RandomText;
    public UnityEngine.UI.Text RandomTextSrc;

    Texture2D _Texture;
    float _TextTimer;
    bool _PrintText;

    void Start()
    {
        _Texture = Demo.Get().GetVideoTexture2D();
    }

    void Update()
    {
        RandomText.text = RandomTextSrc.text;

        // _PrintText makes the line print only once.
        if (!_PrintText)
        {
            _TextTimer += Time.deltaTime;
            if (_TextTimer > 4f)
            {
                TextManager.Get().ConsoleText("2018", 4f);
                _PrintText = true;
            }
        }

        for (int i = 0; i < 5000; ++i)
        {
            int x = (int)(Random.value * (Tex.width - 1));
            int y = (int)(Random.value * (Tex.height - 1));

            Color color = Tex.GetPixel(x, y);
            if (color.r > 0.5f)
            {
                // Integer arithmetic maps the Tex pixel onto the video texture: with Tex 1000 wide
                // and the video 1920 wide, x=500 becomes 500*1919/999 = 960.
                color = _Texture.GetPixel(x * (_Texture.width - 1) / (Tex.width - 1), y * (_Texture.height - 1) / (Tex.height - 1));
                // Doubling can push channels above 1; alpha is kept unchanged.
                color = new Color(color.r * 2f, color.g * 2f, color.b * 2f, color.a);
            }
            else
            {
                color = _Texture.GetPixel(x * (_Texture.width - 1) / (Tex.width - 1), y * (_Texture.height - 1) / (Tex.height - 1));
            }

            Vector3 o1 = Cam.ScreenToWorldPoint(new Vector3(0f, 0f, Cam.farClipPlane / 2f));
            Vector3 o2 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, 0f, Cam.farClipPlane / 2f));
            Vector3 o3 = Cam.ScreenToWorldPoint(new Vector3(0f, _Texture.height, Cam.farClipPlane / 2f));
            Vector3 o4 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, _Texture.height, Cam.farClipPlane / 2f));

            // Placement uses Tex's size for the weights, so the whole of Tex stretches across the
            // screen plane.
            Vector3 o = UnityHelpers.Lerp(UnityHelpers.Lerp(o1, o2, x / (Tex.width - 1f)), UnityHelpers.Lerp(o3, o4, x / (Tex.width - 1f)), y / (Tex.height - 1f));

            // Velocity is up to ±50 per axis and size up to 20.
            Part.Emit(o, new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * 100f, Random.value * 20f, 0.3f, color);
        }
    }
}
