/*
 * Holding B plays the particle system with a start size that grows the longer the key is held;
 * releasing B stops it.
 */
using UnityEngine;

public class ButtonPressParticleSize : MonoBehaviour
{
    public ParticleSystem particleSystem;

    public float minSize = 1.0f;
    public float maxSize = 5.0f;
    public float minPressDuration = 0.5f;
    public float maxPressDuration = 3.0f;

    private bool isButtonPressed = false;
    private float buttonPressStartTime;

    void Start()
    {
        // This overwrites the inspector field with the ParticleSystem on this same object.
        particleSystem = GetComponent<ParticleSystem>();
        particleSystem.Stop();
    }

    void Update()
    {
        // GetKeyDown only records the start time. Growth happens on later frames in the GetKey
        // branch. The release frame reaches the GetKeyUp branch because GetKey is false by then.
        if (Input.GetKeyDown(KeyCode.B))
        {
            isButtonPressed = true;
            buttonPressStartTime = Time.time;
        }
        else if (Input.GetKey(KeyCode.B))
        {
            if (isButtonPressed)
            {
                float pressDuration = Time.time - buttonPressStartTime;
                // With the defaults, holding for 0.5 s or less gives size 1 and holding for 3 s or
                // more gives size 5. At 1.75 s, t is 0.5, giving size 3.
                float t = Mathf.Clamp01((pressDuration - minPressDuration) / (maxPressDuration - minPressDuration));

                float newSize = Mathf.Lerp(minSize, maxSize, t);
                // MainModule is a struct handle, and writing startSize through it still changes
                // the system.
                ParticleSystem.MainModule main = particleSystem.main;
                main.startSize = newSize;

                if (!particleSystem.isPlaying)
                {
                    particleSystem.Play();
                }
            }
        }
        else if (Input.GetKeyUp(KeyCode.B))
        {
            isButtonPressed = false;
            particleSystem.Stop();
        }
    }
}
