/*
 * Exposes a method that asks the GameplayManager singleton to give a penalty.
 */
using DRIVE.Rally.Managers;
using DRIVE.Utils;
using UnityEngine;

public class PenaltyObject : MonoBehaviour {
    public void GivePenalty() {
        MonoBehaviourSingleton<GameplayManager>.Get.GivePenalty();
    }
}
