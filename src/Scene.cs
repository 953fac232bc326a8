/*
 * Base for the demo scenes. Load and Loaded let subclasses report readiness. A scene with a Clip
 * adds its own VideoPlayer to the Demo object when enabled, rendering into the shared video
 * texture, and destroys it when disabled.
 */
using UnityEngine;
using UnityEngine.Video;

public class Scene : MonoBehaviour
{
    public VideoClip Clip;

    VideoPlayer _Player;
    /// <summary>
    /// Demo uses Length as the run time only when Clip is null.
    /// </summary>
    public float Length = -1f;

    public VideoPlayer GetPlayer()
    {
        return _Player;
    }

    public virtual void Load()
    {
    }

    public virtual bool Loaded()
    {
        return true;
    }
	void OnEnable()
    {
        if (Clip != null)
        {
            _Player = Demo.Get().gameObject.AddComponent<VideoPlayer>();

            _Player.clip = Clip;
            _Player.playOnAwake = false;
            _Player.Play();

            _Player.targetTexture = Demo.Get().GetVideoTexture();
        }
    }
    protected virtual void OnDisable()
    {
        if (Clip != null)
        {
            DestroyImmediate(_Player);
        }
    }
}
