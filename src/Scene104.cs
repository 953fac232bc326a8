/*
 * Each frame scatters 5000 particles across a plane at half the camera's far clip distance. Each
 * particle sits at the spot of a random pixel of the video texture, takes that pixel's colour, and
 * flies off in a direction set by the colour. A text transform drifts upward, and one console line
 * appears after four seconds.
 */
using UnityEngine;

public class Scene104 : Scene
{
  public UnityEngine.ParticleSystem Part;
  public Camera Cam;
  public Transform Text;
  private Texture2D _Texture;
  private float _TextTimer = 0f;
  private bool _PrintText = false;

  void Start()
  {
    // Update reads this texture's size and pixels every frame, so it must be set here first.
    _Texture = Demo.Get().GetVideoTexture2D();
  }

  void Update()
  {
    Text.transform.position += new Vector3( 0f, Time.deltaTime * 5f, 0f );

    if ( !_PrintText )
    {
      _TextTimer += Time.deltaTime;
      // The timer stops counting once the flag is set, so the message prints only once.
      if ( _TextTimer > 4f )
      {
        TextManager.Get().ConsoleText( "In the physical sciences, a particle is a small localized object.", 4f );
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
      // The fraction across is x/(width-1); for a 1280-wide texture, x = 640 gives about 0.5.
      Vector3 v = UnityHelpers.Lerp( UnityHelpers.Lerp( vul, vll, x / ( _Texture.width - 1f ) ),
                                     UnityHelpers.Lerp( vur, vlr, x / ( _Texture.width - 1f ) ),
                                     y / ( _Texture.height - 1f ) ); 
      // Velocity is the colour minus 0.5, times 600, so pure red flies at (300, -300, -300); size
      // is a random value to the fourth power times 60, which is mostly small (0.5 gives 3.75).
      Part.Emit( 
      v,
      new Vector3( c.r - 0.5f, c.g - 0.5f, c.b - 0.5f ) * 600f,
      Mathf.Pow( Random.value, 4f ) * 60f,
      0.3f, c );
    }
  }
}
