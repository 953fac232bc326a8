/*
 * Shows a logo object, scaled down on screens narrower than 1920 pixels, for as long as the scene
 * is enabled. Each frame it emits 5000 particles placed at random video-texture pixels and
 * coloured by them, and it mirrors a UI text into a TextMeshPro label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScreenParticles : Scene
{
  public UnityEngine.ParticleSystem Part;
  public Camera Cam;
  public GameObject CC2018;
  public TextMeshPro RandomText;
  public UnityEngine.UI.Text RandomTextSrc;
  private Texture2D _Texture;

  void Start()
  {
    _Texture = Demo.Get().GetVideoTexture2D();
    // Both axes scale by Screen.width/1920, which keeps the aspect ratio; at 1280 wide, a 600×300
    // rect becomes 400×200.
    if ( Screen.width < 1920 )
    {
      RectTransform rtrans = CC2018.transform as RectTransform;
      rtrans.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, rtrans.rect.width * Screen.width / 1920 );
      rtrans.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, rtrans.rect.height * Screen.width / 1920 );
    }
    // The object is activated only after resizing, so it never appears at its full size.
    CC2018.SetActive( true );
  }
  
  protected override void OnDisable()
  {
    // Unity's bool test is false for destroyed objects, which protects this during teardown when
    // the object may already be gone.
    if ( CC2018 )
    {
      CC2018.SetActive( false );
    }
    base.OnDisable();
  }
  void Update()
  {
    // Copying each frame keeps the label in step with the source text.
    RandomText.text = RandomTextSrc.text;

    // Par: create new particles randomly from texture
    for ( int i = 0; i < 5000; ++i )
    {
      // x is the truncated product of a random value and width − 1, and it indexes the pixel read
      // next.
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
      // Each velocity axis is uniform in ±50; size is Random⁴ × 10, the smallest of these scenes;
      // lifetime is 0.3 s.
      Part.Emit( 
      v,
      new Vector3( Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f ) * 100f,
      Mathf.Pow( Random.value, 4f ) * 10f,
      0.3f, c );
    }
  }
}
