/*
 * Drives audio-reactive visuals: each frame it reads the newest output sample from Source and
 * passes it through a lowpass and a highpass filter. The scaled magnitudes size two UI bars and,
 * when Demo has a scene, set grain and chromatic aberration strength on that scene's
 * post-processing profile. Awake registers the single instance that Get returns. Start creates the
 * filters that Update uses.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class Music : MonoBehaviour
{
    public AudioSource Source;
    public RectTransform HighpassTRS;
    public RectTransform LowpassTRS;
    /// <summary>
    /// Set in Awake; a second instance logs an error but still replaces the first.
    /// </summary>
    private static Music _Instance;
    private FilterLowpass _LowpassFilter;
    private FilterHighpass _HighpassFilter;
    private float _Lowpass;
    private float _Highpass;

    public static Music Get()
    {
        return _Instance;
    }

    public float GetLowpass()
    {
        return _Lowpass;
    }

    public float GetHighpass()
    {
        return _Highpass;
    }

    void Awake()
    {
        if (_Instance != null)
        {
            Debug.LogError("Music is already instantiated");
        }
        _Instance = this;
    }

    void Start()
    {
        UnityHelpers.Init();
        _LowpassFilter = new FilterLowpass();
        _HighpassFilter = new FilterHighpass();
    }

    void Update()
    {
        // A one-element buffer makes GetOutputData return only the latest sample of channel 0, so
        // each frame reacts to a single value.
        float[] samples = new float[1];
        Source.GetOutputData(samples, 0);
        // The absolute value makes the level a magnitude, so a filter output of -0.02 gives 0.02 *
        // 30 = 0.6.
        _Lowpass = Mathf.Abs(_LowpassFilter.Compute(samples[0])) * 30f;
        _Highpass = Mathf.Abs(_HighpassFilter.Compute(samples[0])) * 20f;
        // The highpass bar's height is half its width times the level, so a width of 40 and a
        // level of 0.5 give 10.
        HighpassTRS.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _Highpass * HighpassTRS.rect.width * 0.5f);
        LowpassTRS.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _Lowpass * LowpassTRS.rect.width);

        // With no scene, only the bars update and the post-processing settings stay as they were.
        Scene scene = Demo.Get().GetScene();
        if (scene != null)
        {
            PostProcessingBehaviour postProcessingBehaviour = scene.GetComponentInChildren<PostProcessingBehaviour>();
            // Each settings value is read into a local, changed and then assigned back through the
            // profile.
            GrainModel.Settings grain = postProcessingBehaviour.profile.grain.settings;
            grain.intensity = _Lowpass * 0.5f;
            postProcessingBehaviour.profile.grain.settings = grain;

            ChromaticAberrationModel.Settings chromaticAberration = postProcessingBehaviour.profile.chromaticAberration.settings;
            chromaticAberration.intensity = _Highpass;
            postProcessingBehaviour.profile.chromaticAberration.settings = chromaticAberration;

            VignetteModel.Settings vignette = postProcessingBehaviour.profile.vignette.settings;
            // The vignette is switched on with a fixed intensity every frame, whatever the audio
            // is doing.
            postProcessingBehaviour.profile.vignette.enabled = true;
            vignette.intensity = 0.4f;
            postProcessingBehaviour.profile.vignette.settings = vignette;
        }
    }
}
