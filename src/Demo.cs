/*
 * Plays the scenes found as children of SceneNode one after another. Awake collects them and sets
 * the singleton, and Start creates canvas-sized textures and calls Load on each scene. Update then
 * waits until every scene reports Loaded before starting scene 0. From then on, each frame copies
 * the video render texture into a readable Texture2D for scenes to sample. A scene ends on its
 * Length timer, or, if it has a clip, once its player is prepared and no longer playing; after the
 * last scene the application quits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class Demo : MonoBehaviour
{
    public Transform SceneNode;
    public RectTransform Canvas;
    public RawImage Render;
    public Material VideoMaterial;

    /// <summary>
    /// Set in Awake; a second instance logs an error and then replaces the first.
    /// </summary>
    static Demo _Instance;

    List<Scene> _Scenes;
    RenderTexture _TargetTexture;
    RenderTexture _VideoTexture;
    Texture2D _VideoTexture2D;
    /// <summary>
    /// -1 means no scene is running, both while loading and after the last scene ends.
    /// </summary>
    int _CurrentScene;
    float _SceneTimer;
    GameObject _VideoPlane;

    bool _Loading = true;

    public static Demo Get()
    {
        return _Instance;
    }

    public RenderTexture GetVideoTexture()
    {
        return _VideoTexture;
    }

    public Texture2D GetVideoTexture2D()
    {
        return _VideoTexture2D;
    }

    public Scene GetScene()
    {
        if(_CurrentScene == -1)
            return null;

        return _Scenes[_CurrentScene];
    }

    void Awake()
    {
        Cursor.visible = false;

        Render.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));

        _Scenes = new List<Scene>();
        // Scene order is the child order under SceneNode; a child without a Scene component adds
        // null.
        for (int i = 0; i < SceneNode.childCount; ++i)
            _Scenes.Add(SceneNode.GetChild(i).GetComponent<Scene>());

        if (_Instance != null)
            UnityEngine.Debug.LogError("Demo is already instantiated");

        _Instance = this;
    }

    void Start()
    {
        // All three textures take the canvas pixel size once, at Start.
        _TargetTexture = new RenderTexture(
            (int)Canvas.rect.width,
            (int)Canvas.rect.height, 24, RenderTextureFormat.ARGB32
            );

        _TargetTexture.Create();
        Render.texture = _TargetTexture;

        _VideoTexture = new RenderTexture(
            (int)Canvas.rect.width,
            (int)Canvas.rect.height, 24, RenderTextureFormat.ARGB32
            );

        _VideoTexture.Create();
        VideoMaterial.mainTexture = _VideoTexture;

        _VideoTexture2D = new Texture2D(
            (int)Canvas.rect.width,
            (int)Canvas.rect.height, TextureFormat.RGBA32, false
            );


        _CurrentScene = -1;

        foreach(Scene scene in _Scenes)
            scene.Load();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

        // _Loading is recomputed each frame and stays true while any scene's Loaded returns false.
        if (_Loading)
        {
            _Loading = false;

            foreach (Scene scene in _Scenes)
            {
                if (!scene.Loaded())
                    _Loading = true;
            }

            if (!_Loading)
                StartScene(0);
        }
        else
        {
            // Copy current RenderTexture of camera to Texture2D

            RenderTexture.active = _VideoTexture;
            // ReadPixels reads from the active render texture, so the assignment above must come
            // first; Apply uploads the pixels so materials using the Texture2D see the new frame.
            _VideoTexture2D.ReadPixels(new Rect(0, 0, _VideoTexture.width, _VideoTexture.height), 0, 0);
            _VideoTexture2D.Apply();

            _SceneTimer += Time.deltaTime;
            if (_CurrentScene != -1)
            {
                bool finished;
                // With a clip, isPrepared keeps the scene from ending before playback begins,
                // since isPlaying is also false then.
                if (_Scenes[_CurrentScene].Clip == null)
                    finished = _SceneTimer >= _Scenes[_CurrentScene].Length;
                else
                    finished = _Scenes[_CurrentScene].GetPlayer().isPrepared && !_Scenes[_CurrentScene].GetPlayer().isPlaying;

                if (finished)
                {
                    StopScene(_CurrentScene);

                    if (_CurrentScene + 1 < _Scenes.Count)
                        StartScene(_CurrentScene + 1);
                    else
                    {
                        _CurrentScene = -1;
                        Application.Quit();
                    }
                }
            }
        }
    }

    void StartScene(int id)
    {
        _CurrentScene = id;
        _SceneTimer = 0f;
        _Scenes[id].gameObject.SetActive(true);
        // The scene camera renders into _TargetTexture, which the Render image displays.
        _Scenes[id].GetComponentInChildren<Camera>().targetTexture = _TargetTexture;

        // One plane exists per running scene; StopScene destroys it and must run before the next
        // StartScene overwrites _VideoPlane.
        _VideoPlane = UnityHelpers.CreateScreen(_Scenes[id].GetComponentInChildren<Camera>().gameObject, VideoMaterial);
    }

    void StopScene(int id)
    {
        DestroyImmediate(_VideoPlane.GetComponent<MeshFilter>().mesh, true);
        DestroyImmediate(_VideoPlane.GetComponent<MeshFilter>(), true);
        DestroyImmediate(_VideoPlane.GetComponent<MeshRenderer>(), true);
        DestroyImmediate(_VideoPlane, true);
        _VideoPlane = null;

        _Scenes[id].gameObject.SetActive(false);
    }
}
