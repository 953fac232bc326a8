using System;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Stopwatch = System.Diagnostics.Stopwatch;
using Debug = UnityEngine.Debug;

public class UnityHelpers
{
	private static string _BasePath;

    public UnityHelpers()
    {
    }

    public static void Init()
    {
		// Until Init runs, _BasePath is null and GetDataPath returns just "Data/".
		_BasePath = Application.dataPath + "/../../";
	}

	public static string GetDataPath()
	{
		return _BasePath + "Data/";
	}

	public static float SignedAngle(Vector3 a, Vector3 b)
	{
		float angle = Vector3.Angle(a, b);
		// Only the sign comes from the Y axis. Mathf.Sign(0) is 1, so parallel or opposite vectors
		// give +0 or +180.
		return angle * Mathf.Sign(Vector3.Cross(a, b).y);
	}

	public static int Modulo(int x, int m)
	{
		if (m == 0)
			return 0;

		// C# % keeps the dividend's sign, so adding m moves the result into m's range. Example:
		// Modulo(-1, 3) gives -1 + 3 = 2, then 2 % 3 = 2.
		return (x%m + m) % m;
	}

	public static float Modulo(float x, float m)
	{
		if (m == 0f)
			return 0f;

		return (x%m + m) % m;
	}

	public static float ComputeHorizontalFieldOfView(float vfov, float aspect)
	{
		float vfov_rad = vfov * Mathf.Deg2Rad;
		// Example: vfov 60 at aspect 16/9 gives tan 30° * 1.778 = 1.026, atan = 45.7°, so about
		// 91.5°.
		return 2.0f * Mathf.Atan(Mathf.Tan(vfov_rad/2.0f) * aspect) * Mathf.Rad2Deg;
	}

	public static bool ReadXML<T>(ref T variable, System.Xml.XmlNode node, string child_path, bool warn = true)
	{
		System.Xml.XmlNode child = node.SelectSingleNode(child_path);
		if (child != null)
		{
			// Non-string types reject empty text, which Convert.ChangeType cannot parse. Malformed
			// non-empty text throws instead of returning false. Parsing follows the current
			// culture.
			if (child.InnerText != String.Empty || typeof(T) == typeof(string))
			{
				variable = (T) Convert.ChangeType(child.InnerText, typeof(T));
				return true;
			}
		}

		if (warn)
			Debug.Log("Failed to read " + child_path);

		return false;
	} 

	/**
	 * Read child path of xml node into a vector2
	 * @param v Variable to save to
	 * @param node XMl node
	 * @param child_path Path of xml node to search for values
	 * @param warn Display warnings
	 */
	public static bool ReadXMLStruct(ref Vector2 v, System.Xml.XmlNode node, string child_path, bool warn = true)
	{
		System.Xml.XmlNode child = node.SelectSingleNode(child_path);
		if (child != null)
		{
			// && stops at the first missing component, so earlier components may already be
			// overwritten when false is returned.
			return UnityHelpers.ReadXML(ref v.x, child, "x", warn) &&
					  UnityHelpers.ReadXML(ref v.y, child, "y", warn);
		}

		if (warn)
			Debug.Log("Failed to read " + child_path);

		return false;
	}

	/**
	 * Read child path of xml node into a vector3
	 * @param v Variable to save to
	 * @param node XMl node
	 * @param child_path Path of xml node to search for values
	 * @param warn Display warnings
	 */
	public static bool ReadXMLStruct(ref Vector3 v, System.Xml.XmlNode node, string child_path, bool warn = true)
	{
		System.Xml.XmlNode child = node.SelectSingleNode(child_path);
		if (child != null)
		{
			return UnityHelpers.ReadXML(ref v.x, child, "x", warn) &&
					  UnityHelpers.ReadXML(ref v.y, child, "y", warn) &&
					  UnityHelpers.ReadXML(ref v.z, child, "z", warn);
		}

		if (warn)
			Debug.Log("Failed to read " + child_path);

		return false;
	}

	/**
	 * Read child path of xml node into color32
	 * @param color Variable to save to
	 * @param node XMl node
	 * @param child_path Path of xml node to search for values
	 * @param warn Display warnings
	 */
	public static bool ReadXMLStruct(ref Color32 color, System.Xml.XmlNode node, string child_path, bool warn = true)
	{
		System.Xml.XmlNode child = node.SelectSingleNode(child_path);
		if (child != null)
		{
			// Components are bytes, so values outside 0..255 throw an OverflowException.
			return UnityHelpers.ReadXML(ref color.r, child, "r", warn) &&
					  UnityHelpers.ReadXML(ref color.g, child, "g", warn) &&
					  UnityHelpers.ReadXML(ref color.b, child, "b", warn) &&
					  UnityHelpers.ReadXML(ref color.a, child, "a", warn);
		}

		if (warn)
			Debug.Log("Failed to read " + child_path);

		return false;
	}

	public static float ComputeCurveValue(float t, float[] values)
	{
	    // Bezier curve - De Casteljau's algorithm
	    int num_points = values.Length;
	    // Level k of the De Casteljau pyramid lives at offset k * n. Example: values {0, 1, 0} at
	    // t = 0.5 give 0.5, 0.5, then 0.5. An empty array throws, and t is not clamped.
	    float[] points = new float[num_points * num_points];
	    for (int i = 0; i < num_points; ++i)
	        points[i] = values[i];

	    for (int column = 1; column < num_points; ++column)
	        for (int row = 0; row < num_points-column; ++row)
	            points[column * num_points + row] = points[(column-1) * num_points + row] * (1.0f-t) + points[(column-1) * num_points + row + 1] * t;

	    return points[(num_points-1) * num_points];
	}

	/**
	 * Execute a file synchronously
	 * @param exe Filename of file to execute
	 * @param parameters Command line parameters to supply to executable
	 */
	public static void ExecuteSync(string exe, string parameters)
	{
		System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();
		start.FileName = exe;
		start.Arguments = parameters;
		start.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

		using Process p = Process.Start(start);
		// Blocks the calling thread until the program exits.
		p.WaitForExit();
	}

	/**
	 * Execute a file synchronously and return its standard output
	 * @param exe Filename of file to execute
	 * @param parameters Command line parameters to supply to executable
	 */
	public static string ExecuteSyncWithOutput(string exe, string parameters)
	{
		System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();
		start.FileName = exe;
		start.Arguments = parameters;
		start.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
		start.RedirectStandardOutput = true;
		// Redirecting output requires UseShellExecute to be false.
		start.UseShellExecute = false;
		start.CreateNoWindow = true;

		using Process p = Process.Start(start);
		// Read stdout fully before waiting. A child that fills the pipe buffer would otherwise
		// block, and both processes would hang.
		string stdout = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		
		return stdout;
	}

	public static float Lerp(float from, float to, float value)
	{
		return Mathf.Lerp(from, to, Mathf.Clamp01(value));
	}

	public static Vector2 Lerp(Vector2 from, Vector2 to, float value)
	{
		return Vector2.Lerp(from, to, Mathf.Clamp01(value));
	}

	public static Vector3 Lerp(Vector3 from, Vector3 to, float value)
	{
		return Vector3.Lerp(from, to, Mathf.Clamp01(value));
	}

	public static Quaternion Lerp(Quaternion from, Quaternion to, float value)
	{
		return Quaternion.Lerp(from, to, Mathf.Clamp01(value));
	}

	public static Color Lerp(Color from, Color to, float value)
	{
		return Color.Lerp(from, to, Mathf.Clamp01(value));
	}

	/**
	 * Linearly interpolate between two rectangles
	 * @param from Start rectangle
	 * @param to Target rectangle
	 * @param value Interpolation value (0-1)
	 * @returns Interpolated rectangle
	 */
	public static Rect Lerp(Rect from, Rect to, float value)
	{
		Vector2 center = Lerp(from.center, to.center, value);
		Vector2 size = Lerp(new Vector2(from.width, from.height), new Vector2(to.width, to.height), value);
		return new Rect(center.x - size.x / 2.0f, center.y - size.y / 2.0f, size.x, size.y);
	}

	// Add two quaternions, taking their rotation sequentially
	public Quaternion QuaternionAdd(Quaternion a, Quaternion b)
	{
		return a * b;
	}
	
	// Subtract one quaternion from another, takign their rotation sequentially
	public Quaternion QuaternionSub(Quaternion a, Quaternion b)
	{
		// Returns r with b * r = a, so QuaternionAdd(b, QuaternionSub(a, b)) gives a.
		return Quaternion.Inverse(b) * a;
	}
	
	// Multiply a quaternion by a float
	public Quaternion QuaternionMul(Quaternion a, float b)
	{
		// Only the vector part is scaled and w is kept, so the result is generally not unit
		// length.
		return new Quaternion(a.x*b, a.y*b, a.z*b, a.w);
	}
	
	// Divide a quaternion by a float
	public Quaternion QuaternionDiv(Quaternion a, float b)
	{
		if (b == 0.0f)
			return a;

		return QuaternionMul(a, 1.0f/b);
	}

	public static float ComputeTextHeight(Text text_control, float width)
	{
		var generator = new TextGenerator();
		// The height of 10 does not limit the result because out-of-bounds generation is on; only
		// width controls wrapping. Dividing by pixelsPerUnit converts pixels to layout units.
		var settings = text_control.GetGenerationSettings(new Vector2(width, 10.0f));
		settings.generateOutOfBounds = true;
		settings.updateBounds = true;

		return generator.GetPreferredHeight(text_control.text, settings) / text_control.pixelsPerUnit;
	}
	
	public static Vector2 ComputeTextSize(Text text_control, float width)
	{
		var generator = new TextGenerator();
		var settings = text_control.GetGenerationSettings(new Vector2(width, 10.0f));
		settings.generateOutOfBounds = true;
		settings.updateBounds = true;

		return new Vector2(generator.GetPreferredWidth(text_control.text, settings) / text_control.pixelsPerUnit, generator.GetPreferredHeight(text_control.text, settings) / text_control.pixelsPerUnit);
	}

	/**
	 * Create a plane mesh
	 */
	public static void CreatePlane(ref MeshFilter component, float width, float height, bool centered = true, bool flip = false)
	{
		component.mesh = new Mesh();
		component.mesh.name = "Plane";

		if (centered)
		{
			component.mesh.vertices = new Vector3[]{
				new Vector3(-width/2,-height/2,0),
				new Vector3(-width/2,height/2,0),
				new Vector3(width/2,height/2,0),
				new Vector3(width/2,-height/2,0)
			};
		}
		else
		{
			// Vertex order is bottom-left, top-left, top-right, bottom-right.
			component.mesh.vertices = new Vector3[]{
				new Vector3(0,0,0),
				new Vector3(0,height,0),
				new Vector3(width,height,0),
				new Vector3(width,0,0)
			};
		}

		// Mirrors U and reverses the winding, so the face shows from the +Z side instead of -Z.
		if (flip)
		{
			component.mesh.uv = new Vector2[]{
				new Vector2(1,0),
				new Vector2(1,1),
				new Vector2(0,1),
				new Vector2(0,0)
			};			
			component.mesh.triangles = new int[]{0,2,1,0,3,2};
		}
		else
		{
			component.mesh.uv = new Vector2[]{
				new Vector2(0,0),
				new Vector2(0,1),
				new Vector2(1,1),
				new Vector2(1,0)
			};
	       component.mesh.triangles = new int[]{0,1,2,0,2,3};
   		}

        // Vertices and triangles must be assigned before normals are recalculated.
        component.mesh.RecalculateNormals();
	}
	
	public static GameObject CreateScreen(GameObject gameObject, Material material)
	{
		// gameObject must carry a Camera component.
		Camera camera = gameObject.GetComponent<Camera>();
		GameObject screen = new GameObject(gameObject.name + "_Screen");

		float width = camera.pixelWidth;
		float height = camera.pixelHeight;

		if (camera.targetTexture != null)
		{
			width = camera.targetTexture.width;
			height = camera.targetTexture.height;
		}

		// Screen y = 0 is the bottom edge in Unity, but only distances are used, so orientation
		// does not matter. Sampling at farClipPlane - 1 keeps the quad just inside the far plane,
		// behind everything else.
		Vector3 topLeft = camera.ScreenToWorldPoint(new Vector3(0,0,camera.farClipPlane-1));
	    Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(width,0,camera.farClipPlane-1));
	    Vector3 bottomLeft = camera.ScreenToWorldPoint(new Vector3(0,height,camera.farClipPlane-1));
	    float worldwidth = Vector3.Distance(topLeft, topRight);
	    float worldheight = Vector3.Distance(topLeft, bottomLeft);
		MeshFilter meshFilter = screen.AddComponent(typeof(MeshFilter)) as MeshFilter;
		CreatePlane(ref meshFilter, worldwidth, worldheight, true);

		MeshRenderer meshRenderer = screen.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		meshRenderer.material = material;
		
		screen.transform.parent = camera.transform;
		// Uses the same depth as the corner sampling above, so the quad exactly fills the camera
		// view.
		screen.transform.localPosition = new Vector3(0,0,camera.farClipPlane - 1);

		screen.transform.localRotation = Quaternion.identity;
		screen.transform.localScale = Vector3.one;

		// Queue 100 draws before the Background queue (1000). Reading meshRenderer.material gives
		// this renderer its own material instance, so the shared material keeps its queue.
		meshRenderer.material.renderQueue = 100;

		return screen;
	}
}
