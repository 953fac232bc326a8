/*
 * Every 0.2 seconds, writes a new random eight-character string of 0s and 1s into this object's
 * Text.
 */
using UnityEngine;

public class RandomStr : MonoBehaviour {

    const float _UpdateTime = 0.2f;

    float _Timer;

    void Update()
    {
        _Timer += Time.deltaTime;

        if(_Timer >= _UpdateTime)
        {
            // Subtracting instead of zeroing keeps leftover time, so a 0.5 s frame leaves the
            // timer at 0.1.
            while (_Timer >= _UpdateTime)
                _Timer -= _UpdateTime;

            string text = string.Empty;
            for (int i = 0; i < 8; ++i)
            {
                if (Random.value > 0.5f)
                    text += "0";
                else
                    text += "1";
            }

            GetComponent<UnityEngine.UI.Text>().text = text;
        }
    }
}
