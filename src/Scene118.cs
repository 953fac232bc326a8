/*
 * Rotates a torus textured with the shared video frame, prints one console line after four
 * seconds, and each frame emits 5000 particles from random video pixels on a plane spanning the
 * screen.
 */
using UnityEngine;

public class Scene118 : Scene
{
    public ParticleSystem Part;
    public Camera Cam;
    public Transform Torus;

    Texture2D _Texture;

    float _TextTimer;
    bool _PrintText;

    void Start()
    {
        _Texture = Demo.Get().GetVideoTexture2D();
        Torus.GetComponent<Renderer>().material.mainTexture = _Texture;
    }

    void Update()
    {
        // Only the x rotation depends on time; the other two axes follow the lowpass value.
        Torus.Rotate(new Vector3(Time.deltaTime * 20f, Music.Get().GetLowpass() * 5f, Music.Get().GetLowpass() * 5f));

        if (!_PrintText)
        {
            _TextTimer += Time.deltaTime;
            if (_TextTimer > 4f)
            {
                TextManager.Get().ConsoleText("It is the result of blurring an image by a Gaussian function.", 1f);
                _PrintText = true;
            }
        }

        for (int i = 0; i < 5000; ++i)
        {
            // The pixel is sampled from the Texture2D that Demo refreshes from the video each
            // frame.
            int x = (int)(Random.value * (_Texture.width - 1));
            int y = (int)(Random.value * (_Texture.height - 1));

            Color color = _Texture.GetPixel(x, y);

            Vector3 o1 = Cam.ScreenToWorldPoint(new Vector3(0f, 0f, Cam.farClipPlane / 2f));
            Vector3 o2 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, 0f, Cam.farClipPlane / 2f));
            Vector3 o3 = Cam.ScreenToWorldPoint(new Vector3(0f, _Texture.height, Cam.farClipPlane / 2f));
            Vector3 o4 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, _Texture.height, Cam.farClipPlane / 2f));

            Vector3 o = UnityHelpers.Lerp(UnityHelpers.Lerp(o1, o2, x / (_Texture.width - 1f)), UnityHelpers.Lerp(o3, o4, x / (_Texture.width - 1f)), y / (_Texture.height - 1f));

            // Velocity is the colour's offset from 0.5 times 600, so a mid-grey pixel stays still
            // and a black one moves at (-300,-300,-300). Size is random^4*80, which favours small
            // particles.
            Part.Emit(o, new Vector3(color.r - 0.5f, color.g - 0.5f, color.b - 0.5f) * 600f, Mathf.Pow(Random.value, 4f) * 80f, 0.3f, color);
        }
    }
}
