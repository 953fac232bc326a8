/*
 * Types a line one character every 0.1 seconds, holds it for the given delay, erases it over one
 * second, then destroys its own object. Create must run before the first Update, because Update
 * reads _Text. The four shadow Text controls copy the main text each frame, and a cursor is placed
 * at the measured text width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleText : MonoBehaviour
{
    const float _CharTimer = 0.1f;
    const float _BlinkTimer = 0.5f;

    public UnityEngine.UI.Text TextControl;
    public UnityEngine.UI.Text ShadowControl1;
    public UnityEngine.UI.Text ShadowControl2;
    public UnityEngine.UI.Text ShadowControl3;
    public UnityEngine.UI.Text ShadowControl4;
    public RectTransform Cursor;
    string _Text;
    float _Timer;
    float _DelayTimer;
    Vector2 _Position = new Vector2(110f, -65f);

    public void Create(string text, float time)
    {
        _Text = text;
        TextControl.text = string.Empty;
        ShadowControl1.text = string.Empty;
        ShadowControl2.text = string.Empty;
        ShadowControl3.text = string.Empty;
        ShadowControl4.text = string.Empty;
        var rt = transform as RectTransform;
        // The fixed offset is written for a 1920x1080 layout and scaled to the current canvas, so
        // a 960x540 canvas gives (55, -32.5).
        rt.anchoredPosition = new Vector2(_Position.x * TextManager.Get().Canvas.rect.width / 1920f, _Position.y * TextManager.Get().Canvas.rect.height / 1080f);
        _Timer = 0f;
        _DelayTimer = time;
        Cursor.anchoredPosition = Vector2.zero;
    }

    void Update()
    {
        _Timer += Time.deltaTime;

        int size = (int)(_Timer / _CharTimer);

        if (size > _Text.Length)
            size = _Text.Length;

        // After typing and the delay, the visible length falls linearly to zero over one second:
        // 20 characters at eraseTime 0.25 shows 15.
        if (_Timer >= _CharTimer * _Text.Length + _DelayTimer)
        {
            float eraseTime = (_Timer - (_CharTimer * _Text.Length + _DelayTimer));
            size = (int)(_Text.Length * (1f - eraseTime));
        }

        if (size < 0)
            size = 0;

        TextControl.text = _Text.Substring(0, size);
        ShadowControl1.text = TextControl.text;
        ShadowControl2.text = TextControl.text;
        ShadowControl3.text = TextControl.text;
        ShadowControl4.text = TextControl.text;

        Vector2 o = UnityHelpers.ComputeTextSize(TextControl, 20f);
        Cursor.anchoredPosition = new Vector2(o.x, 0f);

        Cursor.gameObject.SetActive(UnityHelpers.Modulo(_Timer, 1f) > _BlinkTimer);

        // This fires when eraseTime reaches 1, the same moment the text is fully erased.
        if (_Timer >= _CharTimer * _Text.Length + _DelayTimer + 1f)
            Destroy(gameObject);
    }
}
