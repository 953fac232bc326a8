using System;
using System.IO;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks the UnityHelpers math, XML, process, mesh and text helpers and MaterialFactory, one
/// behaviour per test. Each test builds its own objects. DataPathIsRelativeUntilInit clears a
/// private static field by reflection before checking, and ExecuteRunsAProgramToItsEnd needs echo
/// and sh on the host, along with a writable temp folder.
/// </summary>
public class HelperTests
{
    [Fact]
    public void ModuloWrapsNegativesAndGivesZeroForZero()
    {
        // Unlike C#'s %, which gives -1 here, the result takes the divisor's sign: -1 mod 3 is 2
        // and -1.5 mod 1 is 0.5. A zero divisor gives 0 instead of throwing.
        Assert.Equal(2, UnityHelpers.Modulo(-1, 3));
        Assert.Equal(0, UnityHelpers.Modulo(5, 0));
        Assert.Equal(0.5f, UnityHelpers.Modulo(-1.5f, 1f));
        Assert.Equal(0f, UnityHelpers.Modulo(2f, 0f));
    }

    [Fact]
    public void SignedAngleTakesItsSignFromY()
    {
        var forward = new Vector3(0f, 0f, 1f);
        // The angle is signed around y: +z to +x is +90 and the reverse is -90. Length does not
        // matter, so forward and twice forward give 0, and opposite vectors give +180.
        Assert.Equal(90f, UnityHelpers.SignedAngle(forward, new Vector3(1f, 0f, 0f)), 3);
        Assert.Equal(-90f, UnityHelpers.SignedAngle(new Vector3(1f, 0f, 0f), forward), 3);
        Assert.Equal(0f, UnityHelpers.SignedAngle(forward, forward * 2f), 3);
        Assert.Equal(180f, UnityHelpers.SignedAngle(forward, forward * -1f), 3);
    }

    [Fact]
    public void HorizontalFieldOfViewAtSixteenByNine()
    {
        // Worked through: tan(30°) × 16/9 = 0.57735 × 1.77778 = 1.02640, and 2 × atan(1.02640) = 2
        // × 45.745° = 91.49°, checked to two decimals.
        Assert.Equal(91.49f, UnityHelpers.ComputeHorizontalFieldOfView(60f, 16f / 9f), 2);
    }

    [Fact]
    public void ReadXmlReadsValuesAndStructs()
    {
        var doc = new XmlDocument();
        // Covers a number, an empty element, a three-field vector and a colour whose alpha, 300,
        // does not fit a byte.
        doc.LoadXml("<r><n>42</n><e></e><v><x>1</x><y>2</y><z>3</z></v><c><r>1</r><g>2</g><b>3</b><a>300</a></c></r>");
        XmlNode root = doc.DocumentElement;
        int number = 0;
        string text = "x";
        Assert.True(UnityHelpers.ReadXML(ref number, root, "n"));
        Assert.Equal(42, number);
        // With the last argument false, an empty element fails for an int but reads as "" for a
        // string. A missing element returns false.
        Assert.False(UnityHelpers.ReadXML(ref number, root, "e", false));
        Assert.True(UnityHelpers.ReadXML(ref text, root, "e"));
        Assert.Equal("", text);
        Assert.False(UnityHelpers.ReadXML(ref number, root, "missing", false));

        Vector3 v = default;
        Assert.True(UnityHelpers.ReadXMLStruct(ref v, root, "v"));
        Assert.Equal(new Vector3(1f, 2f, 3f), v);
        Color32 c = default;
        // Color32 fields are bytes, so alpha 300 raises OverflowException instead of wrapping to
        // 44.
        Assert.Throws<OverflowException>(() => UnityHelpers.ReadXMLStruct(ref c, root, "c"));
    }

    [Fact]
    public void CurveValueIsTheBezierPoint()
    {
        // The points 0, 1, 0 at t = 0.5 give 0.25·0 + 0.5·1 + 0.25·0 = 0.5, the quadratic Bézier
        // midpoint. An empty point list throws IndexOutOfRangeException.
        Assert.Equal(0.5f, UnityHelpers.ComputeCurveValue(0.5f, new[] { 0f, 1f, 0f }));
        Assert.Throws<IndexOutOfRangeException>(() => UnityHelpers.ComputeCurveValue(0.5f, new float[0]));
    }

    [Fact]
    public void ExecuteRunsAProgramToItsEnd()
    {
        // echo adds the trailing newline, so the output must come back whole and unchanged.
        Assert.Equal("hello\n", UnityHelpers.ExecuteSyncWithOutput("echo", "hello"));
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // The child sleeps 0.2 s before creating the file, so the file exists at this point only
        // if ExecuteSync waited for the process to exit.
        UnityHelpers.ExecuteSync("sh", $"-c \"sleep 0.2; touch {file}\"");
        Assert.True(File.Exists(file));
    }

    [Fact]
    public void LerpsClampAndQuaternionsAddBack()
    {
        // The amount is clamped to 0..1. Here 2 gives the end value 10, -1 gives the start value,
        // and 5 gives the end rect's width of 20.
        Assert.Equal(10f, UnityHelpers.Lerp(0f, 10f, 2f));
        Assert.Equal(Vector3.zero, UnityHelpers.Lerp(Vector3.zero, Vector3.one, -1f));
        Assert.Equal(20f, UnityHelpers.Lerp(new Rect(0f, 0f, 10f, 10f), new Rect(0f, 0f, 20f, 20f), 5f).width);

        var helpers = new UnityHelpers();
        Quaternion a = Quaternion.Euler(new Vector3(10f, 20f, 30f)), b = Quaternion.Euler(new Vector3(-40f, 5f, 60f));
        // Adding back the difference b to a must return a, allowing 1e-5 per component for float
        // rounding.
        Quaternion sum = helpers.QuaternionAdd(b, helpers.QuaternionSub(a, b));
        Assert.Equal(new[] { a.x, a.y, a.z, a.w }, new[] { sum.x, sum.y, sum.z, sum.w }, (p, q) => Math.Abs(p - q) < 1e-5f);
        // Dividing by zero leaves the quaternion unchanged instead of producing infinities.
        Assert.Equal(a, helpers.QuaternionDiv(a, 0f));
    }

    [Fact]
    public void DataPathIsRelativeUntilInit()
    {
        // Reflection clears the cached private base path, so the check starts from the state
        // before Init whatever earlier tests did.
        typeof(UnityHelpers).GetField("_BasePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Equal("Data/", UnityHelpers.GetDataPath());
        UnityHelpers.Init();
        // After Init, the path is two folders above Application.dataPath, plus Data/.
        Assert.Equal(Application.dataPath + "/../../Data/", UnityHelpers.GetDataPath());
    }

    [Fact]
    public void TextGrowsTallerAsItNarrows()
    {
        Text text = new GameObject("Text", typeof(Text)).GetComponent<Text>();
        text.text = "a few words that wrap at narrow widths";
        // TextGenerator here counts each character as half the default 14 size, 7 units, so 50
        // units hold 7 characters a line and 500 hold 71.
        Assert.True(UnityHelpers.ComputeTextHeight(text, 50f) > UnityHelpers.ComputeTextHeight(text, 500f));
    }

    [Fact]
    public void PlanesAreCentredOrCorneredAndFlipped()
    {
        var filter = new GameObject("Plane", typeof(MeshFilter)).GetComponent<MeshFilter>();
        // A centred 4 by 2 plane runs from (-2, -1) to (2, 1). It faces -z, and its first vertex
        // has uv (0, 0).
        UnityHelpers.CreatePlane(ref filter, 4f, 2f);
        Assert.Equal(new Vector3(-2f, -1f, 0f), filter.mesh.vertices[0]);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, filter.mesh.triangles);
        Assert.Equal(new Vector2(0f, 0f), filter.mesh.uv[0]);
        Assert.Equal(-1f, filter.mesh.normals[0].z);

        // With these two flags the plane has a corner at the origin, so vertex 2 is (4, 2). The
        // winding is reversed, u is mirrored so uv 0 is (1, 0), and the normal turns to +z.
        UnityHelpers.CreatePlane(ref filter, 4f, 2f, false, true);
        Assert.Equal(new Vector3(4f, 2f, 0f), filter.mesh.vertices[2]);
        Assert.Equal(new[] { 0, 2, 1, 0, 3, 2 }, filter.mesh.triangles);
        Assert.Equal(new Vector2(1f, 0f), filter.mesh.uv[0]);
        Assert.Equal(1f, filter.mesh.normals[0].z);
    }

    [Fact]
    public void TheScreenFillsTheViewJustInsideTheFarPlaneWithItsOwnMaterial()
    {
        var camera = new GameObject("Camera", typeof(Camera));
        var shared = new Material(Shader.Find("Unlit/Texture"));
        GameObject screen = UnityHelpers.CreateScreen(camera, shared);
        Assert.Same(camera.transform, screen.transform.parent);
        // The first mesh vertex must land on the camera's bottom-left screen corner at this same
        // depth, so the quad covers the whole view.
        Assert.Equal(999f, screen.transform.localPosition.z);
        Vector3 corner = camera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0f, 0f, 999f));
        Vector3 vertex = screen.transform.localToWorldMatrix.MultiplyPoint(screen.GetComponent<MeshFilter>().mesh.vertices[0]);
        Assert.Equal(corner.x, vertex.x, 1);
        Assert.Equal(corner.y, vertex.y, 1);
        // The screen renders from its own material with queue 100, and the material passed in
        // keeps its queue of 2000.
        Assert.Equal(100, screen.GetComponent<MeshRenderer>().material.renderQueue);
        Assert.Equal(2000, shared.renderQueue);
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialAShaderUntilDisposed()
    {
        var factory = new MaterialFactory();
        // Materials are cached by shader name and named "PostFX - " plus the last part of the
        // shader path. A missing shader throws every time, so a failure is never cached. Dispose
        // destroys the cached materials, so uber then equals null, and a later Get makes a new
        // one.
        Material uber = factory.Get("Hidden/Post FX/Uber Shader");
        Assert.Same(uber, factory.Get("Hidden/Post FX/Uber Shader"));
        Assert.NotSame(uber, factory.Get("Standard"));
        Assert.Equal("PostFX - Uber Shader", uber.name);
        Assert.Throws<ArgumentException>(() => factory.Get("Missing/Shader"));
        Assert.Throws<ArgumentException>(() => factory.Get("Missing/Shader"));
        factory.Dispose();
        Assert.True(uber == null);
        Assert.NotSame(uber, factory.Get("Hidden/Post FX/Uber Shader"));
    }
}
