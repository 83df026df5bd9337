/*
 * Cycles the sprites on imageComponent, showing each for timePerImage seconds of scaled time and
 * wrapping from the last back to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageCycle : MonoBehaviour
{
    public Sprite[] imageSprites; // Array to store images
    public float timePerImage = 2f; // Time each image remains
    public Image imageComponent;

    private int currentImageIndex = 0;
    private float timer = 0f;

    void Start()
    {
        if (imageSprites.Length > 0)
        {
            imageComponent.sprite = imageSprites[currentImageIndex];
        }
    }

    void Update()
    {
        timer += Time.deltaTime;

        if (timer >= timePerImage)
        {
            // Resetting to zero rather than subtracting drops any time past timePerImage, so each
            // image can stay slightly longer than set.
            timer = 0f;
            currentImageIndex++;

            if (currentImageIndex >= imageSprites.Length)
            {
                currentImageIndex = 0; // Reset when reaching the end
            }

            // Guards the empty array, where the wrapped index of 0 would still be out of range.
            if (imageSprites.Length > 0)
            {
                imageComponent.sprite = imageSprites[currentImageIndex];
            }
        }
    }
}
