/*
 * Times the creation of a row of cylinder primitives in Awake, logging real time since startup
 * with five decimals before and after.
 */
using UnityEngine;

public class RBTest : MonoBehaviour {
    public int rbNumber = 10;
    private void Awake() {
        Debug.Log(Time.realtimeSinceStartup.ToString("F5"));
        CreateChildRBs(rbNumber);
        Debug.Log(Time.realtimeSinceStartup.ToString("F5"));
    }

    public void CreateChildRBs(int number) {
        for (int i = 0; i < number; i++) {
            GameObject gameObject = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            gameObject.transform.parent = transform;
            // Cylinders are spaced one unit apart along local x, so i = 3 sits at (3, 0, 0).
            gameObject.transform.localPosition = new Vector3(i, 0, 0);
        }
    }


}
