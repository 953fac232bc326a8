/*
 * Shows the credit names one at a time in the console while a cube textured with the shared video
 * frame spins. Each frame it emits 5000 particles from random video pixels on a plane spanning the
 * screen. After five seconds it also emits 2000 particles from random points on the cube's
 * triangles, coloured by the video at their blended UVs and placed in world space.
 */
using UnityEngine;

public class Scene120 : Scene
{
    public ParticleSystem Part;
    public Camera Cam;
    public Transform Cube;
    public ParticleSystem CubePart;

    Texture2D _Texture;
    float _Timer;
    string[] _Credits = {
        "blasphemy",
        "cocoon",
        "condense",
        "critical mass",
        "digital murder",
        "knights",
        "fairlight",
        "farbrausch",
        "kiki-prods",
        "titan",
        "suburban",
        "the lost souls",
        "x-men",
        "and",
        "aenima",
        "resistance",
        "still",
        "brainstorm",
        "desire",
        "ekspert",
        "adapt",
        "limp ninja"
    };
    /// <summary>
    /// Starting at -1 makes the first frame print index 0.
    /// </summary>
    int _CreditID = -1;

    void Start()
    {
        _Texture = Demo.Get().GetVideoTexture2D();
        Cube.GetComponent<Renderer>().material.mainTexture = _Texture;
        _Timer = 0f;
    }

    void Update()
    {
        // A new name appears every 2.5 seconds, so at 6 seconds id is 2; past the last index id
        // stays clamped, so the final name prints only once.
        int id = (int)(_Timer / 2.5f);
        if (id > _Credits.Length - 1)
            id = _Credits.Length - 1;

        if(_CreditID != id)
        {
            _CreditID = id;
            TextManager.Get().ConsoleText(_Credits[_CreditID].ToUpper(), 0.2f);
        }

        // The timer advances after the id check, so the first frame uses time 0.
        _Timer += Time.deltaTime;
        Cube.transform.Rotate(new Vector3(Time.deltaTime * 40f, Time.deltaTime * 40f, Time.deltaTime * 40f));

        for (int i = 0; i < 5000; ++i)
        {
            int x = (int)(Random.value * (_Texture.width - 1));
            int y = (int)(Random.value * (_Texture.height - 1));

            Color color = _Texture.GetPixel(x, y);

            Vector3 o1 = Cam.ScreenToWorldPoint(new Vector3(0f, 0f, Cam.farClipPlane / 2f));
            Vector3 o2 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, 0f, Cam.farClipPlane / 2f));
            Vector3 o3 = Cam.ScreenToWorldPoint(new Vector3(0f, _Texture.height, Cam.farClipPlane / 2f));
            Vector3 o4 = Cam.ScreenToWorldPoint(new Vector3(_Texture.width, _Texture.height, Cam.farClipPlane / 2f));

            Vector3 o = UnityHelpers.Lerp(UnityHelpers.Lerp(o1, o2, x / (_Texture.width - 1f)), UnityHelpers.Lerp(o3, o4, x / (_Texture.width - 1f)), y / (_Texture.height - 1f));

            Part.Emit(o, new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * 200f, Mathf.Pow(Random.value, 4f) * 40f, 0.3f, color);
        }

        if (_Timer > 5f)
        {
            Mesh mesh = Cube.GetComponent<MeshFilter>().mesh;
            // triangles holds three vertex indices per triangle, so count is the number of
            // triangles.
            int count = mesh.triangles.Length / 3;
            for (int i = 0; i < 2000; ++i)
            {
                int t = (int)(Random.value * (count - 1));

                float u1 = Random.value;
                float u2 = Random.value;

                // The point blends the first two vertices by u1, then moves toward the third by
                // u2; the same weights are used on the UVs so the colour matches the point.
                Vector3 o = UnityHelpers.Lerp(UnityHelpers.Lerp(mesh.vertices[mesh.triangles[t * 3 + 0]], mesh.vertices[mesh.triangles[t * 3 + 1]], u1), mesh.vertices[mesh.triangles[t * 3 + 2]], u2);

                Vector2 uv1 = mesh.uv[mesh.triangles[t * 3 + 0]];
                Vector2 uv2 = mesh.uv[mesh.triangles[t * 3 + 1]];
                Vector2 uv3 = mesh.uv[mesh.triangles[t * 3 + 2]];
                Vector2 uv = UnityHelpers.Lerp(UnityHelpers.Lerp(uv1, uv2, u1), uv3, u2);
                // Modulo by 1 is applied to each UV component before scaling, so a uv.x of 0.25 on
                // a 1920-wide texture gives column 480.
                uv = new Vector2(UnityHelpers.Modulo(uv.x, 1f), UnityHelpers.Modulo(uv.y, 1f));

                Color color = _Texture.GetPixel((int)(uv.x * _Texture.width), (int)(uv.y * _Texture.height));

                // Mesh vertices are in local space, so the cube's current transform moves the
                // point into world space.
                o = Cube.localToWorldMatrix.MultiplyPoint(o);

                CubePart.Emit(o, new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f), Random.value * 0.02f, 0.3f, color);
            }
        }
    }
}
