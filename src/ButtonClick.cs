/*
 * Hides the Splash object at start and shows it on button click.
 */
using UnityEngine;

public class ButtonClick : MonoBehaviour
{
    public GameObject Splash;
    void Start()
    {
        Splash.SetActive(false);
    }

    public void OnButtonClick()
    {
        Splash.SetActive(true);
    }
}
