/*
 * Emits 5000 video-coloured particles per frame on a plane at half the far clip distance, each
 * thrown along its pixel's colour offset. A text transform climbs at 10 units per second, and one
 * console line shows after four seconds.
 */
using UnityEngine;

public class Scene111 : Scene
{
  public UnityEngine.ParticleSystem Part;
  public Camera Cam;
  public Transform Text;
  private Texture2D _Texture;
  private float _TextTimer = 0f;
  private bool _PrintText = false;

  void Start()
  {
    // Fetched once; every Update samples its width, height and pixels.
    _Texture = Demo.Get().GetVideoTexture2D();
  }

  void Update()
  {
    // The rise is scaled by deltaTime, so speed stays 10 units per second whatever the frame rate.
    Text.transform.position += new Vector3( 0f, Time.deltaTime * 10f, 0f );

    if ( !_PrintText )
    {
      _TextTimer += Time.deltaTime;
      if ( _TextTimer > 4f )
      {
        // The flag set next stops this from firing again.
        TextManager.Get().ConsoleText( "A random sequence of events has no order.", 4f );
        _PrintText = true;
      }
    }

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
      // Velocity is (colour − 0.5) × 600, so a mid-grey pixel barely moves; size is Random⁴ × 40,
      // so most particles are tiny.
      Part.Emit( 
      v,
      new Vector3( c.r - 0.5f, c.g - 0.5f, c.b - 0.5f ) * 600f,
      Mathf.Pow( Random.value, 4f ) * 40f,
      0.3f, c );
    }
  }
}
