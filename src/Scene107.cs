/*
 * Each frame emits 5000 particles on a plane at half the camera's far clip distance, placed at
 * random video-texture pixels and tinted with their colours, but scattered in random directions.
 * After four seconds it prints one console line.
 */
using UnityEngine;

public class Scene107 : Scene
{
  public UnityEngine.ParticleSystem Part;
  public Camera Cam;
  private Texture2D _Texture;
  private float _TextTimer = 0f;
  private bool _PrintText = false;

  void Start()
  {
    // This texture supplies both the positions and the colours that Update samples every frame.
    _Texture = Demo.Get().GetVideoTexture2D();
  }

  void Update()
  {
    if ( !_PrintText )
    {
      _TextTimer += Time.deltaTime;
      // The timer only runs until the flag is set, which limits the message to one print.
      if ( _TextTimer > 4f )
      {
        TextManager.Get().ConsoleText( "code, music, video capture : alvenex", 4f );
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
      // The pixel coordinates become fractions, x/(width-1) across and y/(height-1) up, that blend
      // the four projected corners.
      Vector3 v = UnityHelpers.Lerp( UnityHelpers.Lerp( vul, vll, x / ( _Texture.width - 1f ) ),
                                     UnityHelpers.Lerp( vur, vlr, x / ( _Texture.width - 1f ) ),
                                     y / ( _Texture.height - 1f ) ); 
      // Each velocity axis is uniform in ±50, size is uniform up to 40, and lifetime is 0.3 s;
      // only the colour comes from the pixel.
      Part.Emit( 
      v,
      new Vector3( Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f ) * 100f,
      Random.value * 40f,
      0.3f, c );
    }
  }
}
