/*
 * While translate is set, moves the transform by speed per second in the chosen space.
 */
using UnityEngine;

public class ObjectTranslate : MonoBehaviour
{
    public bool translate;
    public Vector3 speed = Vector3.zero;
    public Space space;

    private void Update() 
    {
        if(translate == true)
        {
            transform.Translate(speed * Time.deltaTime, space);
        }
    }

}
