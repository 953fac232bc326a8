/*
 * Shows the time since startup as minutes:seconds:hundredths each frame.
 */
using UnityEngine;

public class TimeStr : MonoBehaviour {

	void Update ()
    {
        int minutes = (int)(Time.time / 60f);
        int seconds = (int)(Time.time - minutes * 60f);
        // At 75.437 s this gives 01:15:43.
        int ms = (int)((Time.time - minutes * 60f - seconds) * 100f);

        string text = minutes.ToString("00") + ":" + seconds.ToString("00") + ":" + ms.ToString("00");

        GetComponent<UnityEngine.UI.Text>().text = text;
    }
}
