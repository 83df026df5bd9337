/*
 * Builds and drives a rev dial. GenerateSpeedometr clears the tick container and lays out
 * dividerCount ticks per thousand RPM from angleMin to angleMax, with a number label and a long
 * line on each whole thousand, short lines between them, and a red fill for the top of the range.
 * Each UpdateSpeedometr call writes gear and speed text and the handbrake icon, then either turns
 * the needle or, when no needle is assigned, recolors the ticks up to the current RPM.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Gameplay
{
  public class SpeedometrController : MonoBehaviour
  {
    [SerializeField] private TMP_Text gearText;
    [SerializeField] private TMP_Text speedText;
    [SerializeField] private Image handbrakeImage;
    
    [SerializeField] private RectTransform arrowTransform;
    [SerializeField] private RectTransform targetContent;

    [SerializeField] private Image redZoneImage;
    [SerializeField] private Color redZoneColor;
    [SerializeField] private Color normalZoneColor;
    [SerializeField] private Color currentRPMZoneColor;
    
    /// <summary>
    /// Ticks per thousand RPM: 2 puts one short line between neighbouring labels.
    /// </summary>
    [SerializeField, Range(1, 15)] private int dividerCount = 2;
    [SerializeField] private float angleMax = 360;

    [SerializeField] private float radius;
    [SerializeField] private float radiusOffset;
    [SerializeField] private float angleMin;
    
    [SerializeField] private TMP_Text singleRpmTextPrefab;
    [SerializeField] private Image rpmDividerPrefab;
    [SerializeField] private Image rpmLinePrefab;

    /// <summary>
    /// Every spawned line, long or short, in tick order, so list index equals tick index for
    /// ZoneColor and UpdateArrow.
    /// </summary>
    List<Image> rpmLines = new List<Image>();

    float currentRPM;

    int maxRPM = 9000;
    int minRPM;
    
    public void GenerateSpeedometr(int targetMinRPM = 0, int targetMaxRPM = 9000)
    {
      minRPM = targetMinRPM;
      maxRPM = targetMaxRPM;

      var texts = targetContent.GetComponentsInChildren<TMP_Text>();

      // Children are destroyed immediately, texts first and then images, so the old ticks are gone
      // before new ones are spawned in the same frame.
      for (int i = texts.Length - 1; i >= 0; i--)
      {
        DestroyImmediate(texts[i].gameObject);
      }

      var images = targetContent.GetComponentsInChildren<Image>();

      for (int i = images.Length - 1; i >= 0; i--)
      {
        DestroyImmediate(images[i].gameObject);
      }

      rpmLines = new List<Image>();

      // One label per whole thousand from 0 up to maxRPM rounded up: 7500 gives 8 + 1 = 9 labels,
      // 0 to 8.
      int rpmCount = Mathf.CeilToInt(maxRPM / 1000.0f) + 1;
      // Neighbouring labels share their boundary tick: 9 labels with 2 ticks per thousand give 9 *
      // 2 - 1 = 17 ticks. This local shadows the field, which is read as this.dividerCount.
      int dividerCount = rpmCount * this.dividerCount - (this.dividerCount - 1);
      
      var angleDeviation = angleMax - angleMin;

      // 17 ticks span 16 equal steps, so the first lies at angleMin and the last at angleMax.
      var step = angleDeviation / (dividerCount - 1);
      
      for (int i = 0; i < dividerCount; i++)
      {
        var angle = angleMin + step * i;

        var radAngle = angle * Mathf.Deg2Rad;

        var color = ZoneColor(i, dividerCount);
        
        // Every dividerCount-th tick is a whole thousand; with 2, ticks 0, 2 and 4 get labels 0, 1
        // and 2.
        if (i % this.dividerCount == 0)
        {
          // SpawnNumber takes the angle already in radians, while the line spawners take degrees
          // and convert it themselves.
          SpawnNumber(i > 0 ? i / this.dividerCount : 0, radAngle, color);

          SpawnRpmLongLine(i, angle, color);
          continue;
        }

        SpawnRpmShortLine(i, angle, color);
      }

      GenerateRedZone(rpmCount, angleDeviation);
    }

    public void UpdateSpeedometr(float engineRPM, float carSpeed, bool handbrakeActive, string gear)
    {
      currentRPM = engineRPM;

      UpdateTexts(gear, carSpeed);
      UpdateArrow();
      
      handbrakeImage.gameObject.SetActive(handbrakeActive);
    }

    void SpawnNumber(int i, float angle, Color color)
    {
      var targetPosition = targetContent.anchoredPosition;
      
      // Labels sit radiusOffset closer to the centre than the tick lines, which are placed at
      // radius.
      float x = targetPosition.x + (radius - radiusOffset) * Mathf.Cos(angle);
      float y = targetPosition.y + (radius - radiusOffset) * Mathf.Sin(angle);
      
      TMP_Text text = Instantiate(singleRpmTextPrefab, targetContent);
      
      text.text = $"{i}";
      text.name = $"#{i}";
      text.rectTransform.anchoredPosition = new Vector2(x, y);
      text.color = color;
    }

    void SpawnRpmShortLine(int i, float angle, Color color)
    {
      var targetPosition = targetContent.anchoredPosition;
      
      var radAngle = angle * Mathf.Deg2Rad;
      
      float x = targetPosition.x + (radius) * Mathf.Cos(radAngle);
      float y = targetPosition.y + (radius) * Mathf.Sin(radAngle);
      
      Image rpmNumber = Instantiate(rpmDividerPrefab, targetContent);
      rpmNumber.rectTransform.SetParent(targetContent);
      
      rpmNumber.name = $"#{i}-short";
      rpmNumber.rectTransform.anchoredPosition = new Vector2(x, y);
      rpmNumber.rectTransform.localEulerAngles = new Vector3(0, 0, angle - 90);
      rpmNumber.color = color;
      
      rpmLines.Add(rpmNumber);
    }
    
    void SpawnRpmLongLine(int i, float angle, Color color)
    {
      var targetPosition = targetContent.anchoredPosition;
      
      var radAngle = angle * Mathf.Deg2Rad;
      
      float x = targetPosition.x + (radius) * Mathf.Cos(radAngle);
      float y = targetPosition.y + (radius) * Mathf.Sin(radAngle);
      
      Image rpmNumber = Instantiate(rpmLinePrefab, targetContent);
      rpmNumber.rectTransform.SetParent(targetContent);
      
      rpmNumber.name = $"#{i}-long";
      rpmNumber.rectTransform.anchoredPosition = new Vector2(x, y);
      rpmNumber.rectTransform.localEulerAngles = new Vector3(0, 0, angle - 90);
      rpmNumber.color = color;
      
      rpmLines.Add(rpmNumber);
    }

    /// <summary>
    /// The colour a tick has when the current RPM does not light it: the last dividerCount*2+1
    /// ticks are red; with 17 ticks and a divider of 2 that is ticks 12 to 16.
    /// </summary>
    Color ZoneColor(int tick, int tickCount)
    {
      return tick > tickCount - (dividerCount * 2 + 2) ? redZoneColor : normalZoneColor;
    }

    void GenerateRedZone(float maxRpm, float angleRange)
    {
      if (redZoneImage)
      {
        // Fill fraction of a full circle for the last two of the rpmCount - 1 label intervals:
        // with 9 labels and a 270-degree range, (1 - 6/8) / (360/270) = 0.1875, which is 67.5 of
        // 360 degrees. Abs keeps it positive when angleMax is below angleMin.
        float percent = (1 - (maxRpm - 3) / (maxRpm - 1)) / (360f / angleRange);
        
        redZoneImage.fillAmount = Mathf.Abs(percent);
        redZoneImage.rectTransform.localEulerAngles = new Vector3(0, 0, 90 + angleMax);
      }
    }

    void UpdateArrow()
    {
      // RPM is divided by the last label's value only, not by the shown range, so a nonzero minRPM
      // does not shift the needle.
      float percent = currentRPM / (Mathf.CeilToInt(maxRPM / 1000.0f) * 1000f);
      
      // With maxRPM 7500 the divisor is 8000, so 6000 RPM gives percent 0.75.
      if (arrowTransform)
      {
        //convert our percent to angle in UI degrees
        float angle = Mathf.Lerp(angleMax - 270, angleMin - 270, 1 - percent);
        // Mathf.Lerp clamps its factor, so a percent of 1 or more pins the needle at angleMax -
        // 270 and 0 or less at angleMin - 270.
        arrowTransform.localEulerAngles = new Vector3(0, 0, angle);
      }
      else
      {
        // Without a needle the ticks show RPM: with 17 ticks and percent 0.75, the test i < 12.75
        // lights ticks 0 to 12.
        for (int i = 0; i < rpmLines.Count; i++)
        {
          var color = ZoneColor(i, rpmLines.Count);
          
          //paint color depending on current RPM
          if (i < (percent * rpmLines.Count))
          {
            color = currentRPMZoneColor;
          }

          //if color was not normal, it's currently RPM color or red zone one, skip re-painting for black
          if (rpmLines[i].color == normalZoneColor)
          {
            rpmLines[i].color = color;
          }
          //current RPM zone should be re-painted
          else if (color == currentRPMZoneColor || rpmLines[i].color == currentRPMZoneColor)
          {
            rpmLines[i].color = color;
          }
        }    
      }
    }

    void UpdateTexts(string gear, float carSpeed)
    {
      gearText.text = gear;
      // F0 rounds, so 87.6 shows as "88".
      speedText.text = $"{carSpeed:F0}";
    }
  }
}
