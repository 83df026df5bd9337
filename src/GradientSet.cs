/*
 * Holds a gradient set in the inspector; SetGradient fetches this renderer's own material
 * instance.
 */
using UnityEngine;

public class GradientSet : MonoBehaviour {
    [SerializeField] private Gradient gradient;


    public void SetGradient() {
        Material material = GetComponent<Renderer>().material;
    }
}
