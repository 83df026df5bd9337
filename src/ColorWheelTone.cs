/*
 * Scales the saturation and value of each child Image's colour by the two sliders while keeping
 * the hue. Every call multiplies again, so a factor of 0.5 applied twice leaves a quarter of the
 * original saturation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorWheelTone : MonoBehaviour
{
    [SerializeField, Range(0, 1)]
    private float m_Saturation = 1f;

    [SerializeField, Range(0, 1)]
    private float m_Value = 1f;

    public void UpdateColors()
    {
        int c = 0;
        foreach (Transform t in transform)
        {
            Image image = t.GetComponent<Image>();

            float h, s, v;
            Color.RGBToHSV(image.color, out h, out s, out v);
            
            s *= m_Saturation;
            v *= m_Value;
            image.color = Color.HSVToRGB(h, s, v);
            c++;
        }        
    }
}
