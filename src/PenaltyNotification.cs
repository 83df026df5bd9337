/*
 * Shows an accumulating time-penalty popup. Each AddPenalty adds to a running total, prints it as
 * "+X.XXs" and restarts a pop animation. The animation shrinks the text and icon back to normal
 * size over one second, waits one more second and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PenaltyNotification : MonoBehaviour
{
    [SerializeField]
    private RectTransform warningIcon;

    [SerializeField]
    private TMP_Text penaltyText;

    private RectTransform penaltyTransform;
    private float currentPenaltyValue;
    private bool isVisible;

    private void Awake()
    {
        penaltyTransform = penaltyText.GetComponent<RectTransform>();
    }

    public void AddPenalty(float penalty)
    {
        // The total resets only when the notification was hidden, so penalties arriving while it
        // is visible add up, e.g. 0.5 then 1.25 shows "+1.75s".
        if (!gameObject.activeSelf)
        {
            currentPenaltyValue = 0f;
        }

        currentPenaltyValue += penalty;
        penaltyText.text = "+" + currentPenaltyValue.ToString("F2") + "s";

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Stopping the running pop first restarts the shrink from full size, which also postpones
        // hiding.
        StopAllCoroutines();
        StartCoroutine(PopNotification());
    }

    public IEnumerator PopNotification()
    {
        float timer = 1f;

        while (timer > 0f)
        {
            penaltyTransform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.45f, timer);
            warningIcon.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.6f, timer);

            timer -= Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }
}
