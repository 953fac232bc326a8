/*
 * Singleton that spawns console lines: ConsoleText instantiates the prefab, parents it to Canvas
 * and calls Create with the line and hold time, which defaults to four seconds.
 */
using UnityEngine;

public class TextManager : MonoBehaviour
{
	public RectTransform Canvas;
    public GameObject ConsoleTextPrefab;
    static TextManager _Instance;

    public static TextManager Get()
    {
        return _Instance;
    }

	void Awake()
    {
        // A second instance logs an error and still replaces the first.
        if (_Instance != null)
            UnityEngine.Debug.LogError("TextManager is already instantiated");

        _Instance = this;
    }

	void Update()
    {
    }

    public void ConsoleText(string line, float time = 4f)
    {
        GameObject go = Instantiate(ConsoleTextPrefab);
        go.transform.SetParent(Canvas);
        var text = go.GetComponent<ConsoleText>();
        text.Create(line, time);
    }
}
