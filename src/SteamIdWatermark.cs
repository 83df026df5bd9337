/*
 * At start, writes CareerManager's player name into each active TextMeshPro UI text on this object
 * and its children.
 */
using DRIVE.Managers;
using TMPro;
using UnityEngine;

public class SteamIdWatermark : MonoBehaviour
{
    private TextMeshProUGUI[] texts;

    void Start()
    {
        texts = transform.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (var text in texts)
        {
            text.text =  CareerManager.GetPlayerName();
        }        
    }
}
