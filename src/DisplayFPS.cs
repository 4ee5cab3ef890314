/*
 * Shows an FPS reading taken from the last frame's unscaled duration, refreshed once per
 * updateInterval of game time; for example, 0.016 s gives 62 FPS.
 */
using TMPro;
using UnityEngine;

public class DisplayFPS : MonoBehaviour
{
    public int avgFrameRate;
    public TextMeshProUGUI display_Text;
    public float updateInterval;
    private float eventTime;

    public void Update()
    {
        if (Time.time - eventTime >= updateInterval)
        {
            var current = 0.0f;
            current = (int)(1f / Time.unscaledDeltaTime);
            avgFrameRate = (int)current;
            display_Text.text = avgFrameRate.ToString() + " FPS";
            eventTime = Time.time;
        }
    }
}
