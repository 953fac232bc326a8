/*
 * Each frame emits 5000 particles at random pixels of the shared video Texture2D, coloured by
 * those pixels, on a plane at half the camera's far clip distance. Velocities range up to ±100 per
 * axis.
 */
using UnityEngine;

public class Scene122 : Scene
{
    public ParticleSystem Part;
    public Camera Cam;

    Texture2D _Texture;

    void Start()
    {
        _Texture = Demo.Get().GetVideoTexture2D();
    }

    void Update()
    {
        for (int i = 0; i < 5000; ++i)
        {
            // Pixel positions are drawn fresh for every particle, and the four corners are
            // recomputed each time.
            int x = (int)(Random.value * (_Texture.width - 1));
            int y = (int)(Random.value * (_Texture.height - 1));

            Color color = _Texture.GetPixel(x, y);

            Vector3 o1 = Cam.ScreenToWorldPoint(new Vector3(0f, 0f, Cam.farClipPlane / 2f));
            Vector3 o2 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, 0f, Cam.farClipPlane / 2f));
            Vector3 o3 = Cam.ScreenToWorldPoint(new Vector3(0f, _Texture.height, Cam.farClipPlane / 2f));
            Vector3 o4 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, _Texture.height, Cam.farClipPlane / 2f));

            Vector3 o = UnityHelpers.Lerp(UnityHelpers.Lerp(o1, o2, x / (_Texture.width - 1f)), UnityHelpers.Lerp(o3, o4, x / (_Texture.width - 1f)), y / (_Texture.height - 1f));

            // Size is random^4 times 4, so a draw of 0.5 gives 0.25 and most particles are tiny.
            Part.Emit(o, new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * 200f, Mathf.Pow(Random.value, 4f) * 4f, 0.3f, color);
        }
    }
}
