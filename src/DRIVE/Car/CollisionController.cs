/*
 * Sets up the car's physics materials and turns collisions into copilot mood changes, voice
 * reactions, hit sounds, force feedback and a hit effect. Start finds the copilot and builds a
 * body material and a low-friction rim material. Only if this object has a MeshCollider does Start
 * assign those materials to it and its child colliders and subscribe to contact modification.
 * OnCollisionEnter ignores hits that come within threshold seconds of the last handled hit and
 * splits the rest into ragdoll and solid hits, with a smaller penalty for ragdoll hits. Voice
 * reactions are further limited to one every lastCollisionVOTreshold seconds.
 */
using DRIVE.Copilot;
using DRIVE.Rally.Managers;
using DRIVE.Utils;
using Unity.Collections;
using UnityEngine;

namespace DRIVE.Car
{
    public class CollisionController : MonoBehaviour
    {
        /// <summary>
        /// Minimum seconds between handled collisions, compared against Time.time minus
        /// lastCollision.
        /// </summary>
        [SerializeField] private float threshold = 0.5f;
        public float maxImpulse = 500;

        /// <summary>
        /// Minimum seconds between copilot voice reactions, shared by ragdoll and solid hits.
        /// </summary>
        private float lastCollisionVOTreshold = 20f;

        [Header("Other Controllers")] 
        [SerializeField] private VfxController vfxController;
        [SerializeField] private SoundController soundController;

        /// <summary>
        /// Time of the last solid hit; ragdoll hits return before updating it, so they never start
        /// the cooldown.
        /// </summary>
        private float lastCollision = 0;
        private float lastCollisionVO = 0;

        private CopilotController copilotController;
        private PhysicMaterial noBounceNoFriction;
        
        private PhysicMaterial rimPhysicsMaterial;
        
        private void Start()
        {
            copilotController = FindObjectOfType<CopilotController>();
            
            
            noBounceNoFriction = CreateFrictionlessBouncelessPhysicsMaterial();
            rimPhysicsMaterial = CreateRimPhysicsMaterial();

            // Everything below, including the event subscription, runs only when this object has a
            // MeshCollider.
            var meshCollider = GetComponent<MeshCollider>();
            if (!meshCollider)
                return;

            // Contacts of a collider reach Physics.ContactModifyEvent only when
            // hasModifiableContacts is set.
            meshCollider.hasModifiableContacts = true;
            meshCollider.sharedMaterial = noBounceNoFriction;
            
            // GetComponentsInChildren also returns this object's own colliders. Protector-tagged
            // colliders get the rim material, while Trailer-tagged colliders and ones named "Rim
            // MeshCollider" are left unchanged.
            var colliders = GetComponentsInChildren<Collider>();
            foreach (var subcollider in colliders)
                if (subcollider.CompareTag("Protector"))
                {
                    subcollider.hasModifiableContacts = true;
                    subcollider.sharedMaterial = rimPhysicsMaterial;
                }
                else if (!subcollider.CompareTag("Trailer") && subcollider.gameObject.name != "Rim MeshCollider")
                {
                    subcollider.hasModifiableContacts = true;
                    subcollider.sharedMaterial = noBounceNoFriction;
                }

            // This is a static event, so the handler receives modifiable contact pairs from the
            // whole scene, not only from this car.
            Physics.ContactModifyEvent += ModificationEvent;
        }


        /// <summary>
        /// Builds a fresh rim material, replacing the field, and puts it on the given colliders
        /// with contact modification enabled.
        /// </summary>
        public void AddRimModification(Collider[] colliders)
        {
            rimPhysicsMaterial = CreateRimPhysicsMaterial();
            foreach (var coll in colliders)
            {
                coll.hasModifiableContacts = true;
                coll.material = rimPhysicsMaterial;
            }
        }


        private void ModificationEvent(PhysicsScene scene, NativeArray<ModifiableContactPair> pairs)
        {
            foreach (var pair in pairs)
            {
                for (var i = 0; i < pair.contactCount; i++)
                {
                }
            }
        }

        private void OnCollisionEnter(Collision other)
        {
            var timeDelta = Time.time - lastCollision;
            if (timeDelta > threshold)
            {
                // && binds tighter than ||. A hit counts as ragdoll if the other collider's
                // rigidbody carries a RigidbodyObject or if the collider is tagged Ragdoll.
                var isRagdoll = other.collider.attachedRigidbody && other.collider.attachedRigidbody.GetComponent<RigidbodyObject>() ||
                        other.collider.CompareTag("Ragdoll");
                
                //Ragdoll handling
                if (isRagdoll)
                {
                    // Punish player if collision is big
                    if (other.relativeVelocity.sqrMagnitude > 100 && !GameplayManager.Get.RaceEnded)
                    {
                        // The penalty ramps from 0 at sqrMagnitude 100 to -0.05 at 300 and then
                        // stays there. For example, 15 m/s gives 225, so (225-100)/200 = 0.625 and
                        // mood = -0.03125.
                        var mood = -0.05f * Mathf.Clamp01((other.relativeVelocity.sqrMagnitude - 100) / (300 - 100));
                        copilotController.UpdateMood(mood);

                        if (Time.time - lastCollisionVO > lastCollisionVOTreshold)
                        {
                            lastCollisionVO = Time.time;
                            // -mood*20 is at most 1, so influence is 10 or 11.
                            var influence = 10 + Mathf.RoundToInt(-mood * 20f);
                            copilotController.PlayReaction(VoiceOverTypeEnum.LightHit, influence);
                        }
                    }
                    
                    // Lerp clamps t, so influence reaches 1 at sqrMagnitude 200 (about 14 m/s) and
                    // does not rise past it.
                    var impactInfluence = Mathf.Lerp(0, 1, other.relativeVelocity.sqrMagnitude / 200);
                    ForceFeedbackManager.Get.FrontCollision(impactInfluence);
                    // Returning here skips the hit sound, the visual effect and the lastCollision
                    // update.
                    return;
                }
                else 
                {
                    // Punish player if collision is big
                    if (other.relativeVelocity.sqrMagnitude > 100 && !GameplayManager.Get.RaceEnded)
                    {
                        // Solid hits ramp twice as steeply, reaching -0.1 by 200. For example,
                        // sqrMagnitude 150 gives 0.5, so mood = -0.05.
                        var mood = -0.1f * Mathf.Clamp01((other.relativeVelocity.sqrMagnitude - 100) / (200 - 100));
                        copilotController.UpdateMood(mood);

                        if (Time.time - lastCollisionVO > lastCollisionVOTreshold)
                        {
                            lastCollisionVO = Time.time;
                            // Influence is 20 to 22 because -mood*20 is at most 2. Hits above
                            // sqrMagnitude 300 pick BigHit instead of Hit.
                            var influence = 20 + Mathf.RoundToInt(-mood * 20f);
                            copilotController.PlayReaction(
                                other.relativeVelocity.sqrMagnitude > 300 ? VoiceOverTypeEnum.BigHit : VoiceOverTypeEnum.Hit,
                                influence);
                        }
                    }

                    var impactInfluence = Mathf.Lerp(0, 1, other.relativeVelocity.sqrMagnitude / 200);
                    soundController.HitSound(impactInfluence);
                    ForceFeedbackManager.Get.FrontCollision(impactInfluence);
                }


                // GetContact(0) is read only when at least one contact exists.
                if (other.contacts.Length != 0)
                {
                    vfxController.ShowVfx(other.GetContact(0).point);
                }

                lastCollision = Time.time;
            }
        }

        /// <summary>
        /// Body material with no bounce and 0.5 friction; both values are averaged with the other
        /// surface's values.
        /// </summary>
        private static PhysicMaterial CreateFrictionlessBouncelessPhysicsMaterial()
        {
            return new PhysicMaterial("BodyPhysicsMaterial")
            {
                bounciness = 0,
                dynamicFriction = 0.5f,
                staticFriction = 0.5f,
                frictionCombine = PhysicMaterialCombine.Average,
                bounceCombine = PhysicMaterialCombine.Average
            };
        }
        
        /// <summary>
        /// Differs from the body material only in its 0.1 friction, so rim contacts resist sliding
        /// less.
        /// </summary>
        private static PhysicMaterial CreateRimPhysicsMaterial()
        {
            return new PhysicMaterial("RimPhysicsMaterial")
            {
                bounciness = 0,
                dynamicFriction = 0.1f,
                staticFriction = 0.1f,
                frictionCombine = PhysicMaterialCombine.Average,
                bounceCombine = PhysicMaterialCombine.Average
            };
        }
    }
}
