/*
 * Shows a UI wheel while active and turns it by the music's lowpass value each frame. Two particle
 * layers are emitted: 5000 video-coloured particles at half the far clip distance, and up to 7000
 * dark particles traced from the wheel texture's opaque pixels at a quarter of that distance. A
 * TextMeshPro label mirrors a UI text every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Scene114 : Scene
{
  public UnityEngine.ParticleSystem Part;
  public Camera Cam;
  public RectTransform Wheel;
  public UnityEngine.ParticleSystem WheelPart;
  public Texture2D WheelTex;
  public TextMeshPro RandomText;
  public UnityEngine.UI.Text RandomTextSrc;
  private Texture2D _Texture;
  private float _TextTimer = 0f;
  private bool _PrintText = false;

  void Start()
  {
    _Texture = Demo.Get().GetVideoTexture2D();
    // The wheel is shown here and hidden again in OnDisable, so it is only visible while this
    // scene runs.
    Wheel.gameObject.SetActive( true );
  }
  
  /// <summary>
  /// The wheel is hidden before the base cleanup runs.
  /// </summary>
  protected override void OnDisable()
  {
    Wheel.gameObject.SetActive( false );
    base.OnDisable();
  }

  void Update()
  {
    // The text is copied every frame, so the label follows any change in the source text.
    RandomText.text = RandomTextSrc.text;

    if ( !_PrintText )
    {
      _TextTimer += Time.deltaTime;
      if ( _TextTimer > 4f )
      {
        TextManager.Get().ConsoleText( "A wheel is a circular block of a hard and durable material." , 4f );
        _PrintText = true;
      }
    }
    
    // The turn is applied per frame and is not scaled by deltaTime, so its speed depends on both
    // the frame rate and the lowpass level.
    Wheel.Rotate( new Vector3( 0, 0, Music.Get().GetLowpass() * 20f ) );

    // Par: create new particles randomly from texture
    for ( int i = 0; i < 5000; ++i )
    {
      int x = (int)( Random.value * ( _Texture.width - 1 ) );
      int y = (int)( Random.value * ( _Texture.height - 1 ) );
      Color c = _Texture.GetPixel( x, y );
      Vector3 vul = Cam.ScreenToWorldPoint( new Vector3( 0, 0, Cam.farClipPlane / 2f ) );
      Vector3 vll = Cam.ScreenToWorldPoint( new Vector3( _Texture.width, 0, Cam.farClipPlane / 2f ) );
      Vector3 vur = Cam.ScreenToWorldPoint( new Vector3( 0, _Texture.height, Cam.farClipPlane / 2f ) );
      Vector3 vlr = Cam.ScreenToWorldPoint( new Vector3( _Texture.width, _Texture.height, Cam.farClipPlane / 2f ) );
      Vector3 v = UnityHelpers.Lerp( UnityHelpers.Lerp( vul, vll, x / ( _Texture.width - 1f ) ),
                                     UnityHelpers.Lerp( vur, vlr, x / ( _Texture.width - 1f ) ),
                                     y / ( _Texture.height - 1f ) ); 
      Part.Emit( 
      v,
      new Vector3( c.r - 0.5f, c.g - 0.5f, c.b - 0.5f ) * 600f,
      Mathf.Pow( Random.value, 4f ) * 40f,
      0.3f, c );
    }

    // Par: wheel borders
    for ( int i = 0; i < 7000; ++i )
    {
      int x = (int)( Random.value * ( WheelTex.width - 1 ) );
      int y = (int)( Random.value * ( WheelTex.height - 1 ) );
      Color c = WheelTex.GetPixel( x, y );
      // Pixels with alpha at or below 0.5 are skipped, so transparent parts of the wheel texture
      // emit nothing and fewer than 7000 particles come out.
      if ( c.a > 0.5f )
      {
        // Pixel coordinates are rescaled to the rect and centred on it: for a 512-wide texture on
        // a 256-wide rect, x = 256 maps to 256·256/512 − 128 = 0. The result is stored in a
        // Vector2, which drops z.
        Vector2 v = Wheel.transform.localToWorldMatrix.MultiplyPoint( new Vector3( x * Wheel.rect.width / WheelTex.width - Wheel.rect.width / 2f,
                                                                                   y * Wheel.rect.height / WheelTex.height - Wheel.rect.height / 2f, 0f ) );
        // A quarter of the far clip distance puts this layer nearer the camera than the video
        // layer at half.
        Vector3 vul = Cam.ScreenToWorldPoint( new Vector3( 0, 0, Cam.farClipPlane / 4f ) );
        Vector3 vll = Cam.ScreenToWorldPoint( new Vector3( _Texture.width, 0, Cam.farClipPlane / 4f ) );
        Vector3 vur = Cam.ScreenToWorldPoint( new Vector3( 0, _Texture.height, Cam.farClipPlane / 4f ) );
        Vector3 vlr = Cam.ScreenToWorldPoint( new Vector3( _Texture.width, _Texture.height, Cam.farClipPlane / 4f ) );
        // The wheel point's world x and y are used directly as fractions over the texture size.
        Vector3 v3 = UnityHelpers.Lerp( UnityHelpers.Lerp( vul, vll, v.x / ( _Texture.width - 1f ) ),
                                       UnityHelpers.Lerp( vur, vlr, v.x / ( _Texture.width - 1f ) ),
                                       v.y / ( _Texture.height - 1f ) ); 
        // Spread is scaled by the lowpass value, so quiet music leaves these particles almost
        // still; all are black at 70% alpha.
        WheelPart.Emit(
        v3,
        new Vector3( Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f ) * Music.Get().GetLowpass() * 100f,
        Mathf.Pow( Random.value, 4f ) * 20,
        0.3f, new Color( 0, 0, 0, 0.7f ) );
      }
    }
  }
}
