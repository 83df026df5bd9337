/*
 * Colour picker that works on the right half of the screen. A click samples the pixel under the
 * mouse from a screenshot and writes it to a material colour. The mouse button and modifier key
 * choose which colour. SetColors fills each ColorWheelTone's child Images from rybColors and then
 * lets the tone scale their saturation and value. SetColor changes the referenced materials
 * themselves, so every renderer using them shows the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorWheel : MonoBehaviour
{

    [SerializeField] private Color[] rybColors;

    [SerializeField] private ColorWheelTone[] rybWheels;
    Texture2D screenTexture;

    [SerializeField] private Material bodyMaterial;

    [SerializeField] private Material[] decal1Material;

    [SerializeField] private Material[] decal2Material;

    [SerializeField] private Button saveButton;

    private void Start()
    {
        // Connects the save button to SaveLivery.
        saveButton.onClick.AddListener(SaveLivery);
    }

    public void SaveLivery()
    {
    }
    

    public void SetColors()
    {
        foreach (var tone in rybWheels)
        {
            int c = 0;
            // Children receive colours in sibling order, so a wheel must not have more children
            // than rybColors has entries.
            foreach (Transform t in tone.transform)
            {
                t.GetComponent<Image>().color = rybColors[c];
                c++;
            }
            // Colours are reset from rybColors before each UpdateColors call, so calling SetColors
            // repeatedly does not compound the saturation and value scaling.
            tone.UpdateColors();
        }
    }

    private void Update()    
    {       
        // Clicks on the left half of the screen are ignored.
        if(Input.mousePosition.x < Screen.width*0.5f){
            return;
        }

        // The previous capture is destroyed each frame, so at most one screenshot texture is held.
        if (screenTexture != null) Destroy(screenTexture);
        Color searchedColor;

        // Branch order gives: left click sets _ColorGreen, right click sets _ColorRed, Ctrl+left
        // sets _ColorBlue, Ctrl+right sets _ColorMain, Alt+left sets the decal1 materials and
        // Alt+right sets the decal2 materials. With Ctrl and Alt both held, the Ctrl branches win.
        if(!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftAlt) && Input.GetMouseButtonDown(0)){
            screenTexture = ScreenCapture.CaptureScreenshotAsTexture();
            // The screenshot is screen-sized, and both it and Input.mousePosition have their
            // origin at the bottom left, so the mouse coordinates index the pixel directly.
            searchedColor = screenTexture.GetPixel((int)Input.mousePosition.x,(int)Input.mousePosition.y); 
            bodyMaterial.SetColor("_ColorGreen", searchedColor);
        }else if(!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftAlt) && Input.GetMouseButtonDown(1)){
            screenTexture = ScreenCapture.CaptureScreenshotAsTexture();
            searchedColor = screenTexture.GetPixel((int)Input.mousePosition.x,(int)Input.mousePosition.y); 
            bodyMaterial.SetColor("_ColorRed", searchedColor);
        }else if(Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(0)){
            screenTexture = ScreenCapture.CaptureScreenshotAsTexture();
            searchedColor = screenTexture.GetPixel((int)Input.mousePosition.x,(int)Input.mousePosition.y);
            bodyMaterial.SetColor("_ColorBlue", searchedColor);
        }else if(Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(1)){
            screenTexture = ScreenCapture.CaptureScreenshotAsTexture();
            searchedColor = screenTexture.GetPixel((int)Input.mousePosition.x,(int)Input.mousePosition.y); 
            bodyMaterial.SetColor("_ColorMain", searchedColor);
        }else if(Input.GetKey(KeyCode.LeftAlt) && Input.GetMouseButtonDown(0)){
            screenTexture = ScreenCapture.CaptureScreenshotAsTexture();
            searchedColor = screenTexture.GetPixel((int)Input.mousePosition.x,(int)Input.mousePosition.y); 
            // Every decal1 material gets the same colour.
            foreach (var material in decal1Material)
            {
                material.SetColor("_Color", searchedColor);
            }
        }else if(Input.GetKey(KeyCode.LeftAlt) && Input.GetMouseButtonDown(1)){
            screenTexture = ScreenCapture.CaptureScreenshotAsTexture();
            searchedColor = screenTexture.GetPixel((int)Input.mousePosition.x,(int)Input.mousePosition.y); 

            foreach (var material in decal2Material)
            {
                material.SetColor("_Color", searchedColor);
            }
            
        }
    }

    /// <summary>
    /// Copies the full screen area from the current render target into a new RGB24 texture without
    /// mipmaps. Apply then uploads the pixels.
    /// </summary>
    private void GetScreenTexture(){
        int width = Screen.width;  // Width of the entire screen
        int height = Screen.height; // Height of the entire screen
        int x = 0; // X coordinate of the screen
        int y = 0; // Y coordinate of the screen

        screenTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(x, y, width, height), 0, 0);
        screenTexture.Apply();

    }
}
