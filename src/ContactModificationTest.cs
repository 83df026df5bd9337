/*
 * Caps the impulse that physics may apply at each contact on this object's colliders. OnEnable
 * opts every child collider into contact modification, gives each one a frictionless, bounceless
 * material and subscribes to Physics.ContactModifyEvent. The handler then limits each contact in
 * every reported pair to maxImpulse.
 */
using Unity.Collections;
using UnityEngine;

public class ContactModificationTest : MonoBehaviour
{
    public float maxImpulse = 0.5f;

    PhysicMaterial noBounceNoFriction;

    private void OnEnable()
    {
        var colliders = GetComponentsInChildren<Collider>();
        noBounceNoFriction = CreateFrictionlessBouncelessPhysicsMaterial();

        foreach (var collider in colliders)
        {
            collider.hasModifiableContacts = true;
            collider.sharedMaterial = noBounceNoFriction;
        }
        
        Physics.ContactModifyEvent += ModificationEvent;
    }

    void ModificationEvent(PhysicsScene scene, NativeArray<ModifiableContactPair> pairs)
    {
        foreach (var pair in pairs)
        {
            for (int i = 0; i < pair.contactCount; i++)
            {
                pair.SetMaxImpulse(i, maxImpulse);
            }
        }
    }

    /// <summary>
    /// Minimum combine makes these zero values win against whatever material the other collider
    /// has.
    /// </summary>
    public static PhysicMaterial CreateFrictionlessBouncelessPhysicsMaterial()
    {
        return new PhysicMaterial("NoBounceNoFriction")
        {
            bounciness = 0f,
            dynamicFriction  = 0f,
            staticFriction  = 0f,
            frictionCombine = PhysicMaterialCombine.Minimum,
            bounceCombine = PhysicMaterialCombine.Minimum,
        };
    }
}
