/*
 * Split-time banner that formats a signed gap as minutes, seconds and milliseconds, then closes
 * itself after showTime seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace DRIVE.UI.Windows.Gameplay
{
    public class TimeSplitNotification : IngameNotification
    {
        [SerializeField] TMP_Text timeText;
        [SerializeField] float showTime = 3f;

        public void Play(float time)
        {
            string sign = time switch
            {
                > 0 => "+ ",
                < 0 => "- ",
                _ => ""
            };

            // -75.25 becomes "- 01:15.250", 1.5 becomes "+ 00:01.500", and 0 gets no sign.
            time = Mathf.Abs(time);

            var minutes = Mathf.FloorToInt(time / 60);
            var seconds = Mathf.FloorToInt(time - (minutes * 60));
            var milliSeconds = Mathf.FloorToInt((time - (minutes * 60) - seconds) * 1000);

            timeText.text = $"{sign}{minutes:D2}:{seconds:D2}.{milliSeconds:D3}";

            Play();

            // Each call starts its own close timer, even when the banner was already showing.
            StartCoroutine(CloseNotification());
        }

        IEnumerator CloseNotification()
        {
            yield return new WaitForSeconds(showTime);
            Stop();
        }
    }
}
