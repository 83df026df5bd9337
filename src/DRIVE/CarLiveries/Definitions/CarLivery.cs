/*
 * Serialized asset holding one car livery: a main livery texture plus six named colours, created
 * from the editor's asset menu and read by other code.
 */
using UnityEngine;

namespace DRIVE.CarLiveries.Definitions {
    [CreateAssetMenu(fileName = "CarLivery", menuName = "#DRIVE/Car Liveries/Car Livery")]
    public class CarLivery : ScriptableObject {
        [SerializeField] public Texture mainLivery;
        [SerializeField] public Color primaryColor;
        [SerializeField] public Color secondaryColor;
        [SerializeField] public Color thirdColor;
        [SerializeField] public Color additionalColor;
        [SerializeField] public Color accentColor1;
        [SerializeField] public Color accentColor2;
    }
}
