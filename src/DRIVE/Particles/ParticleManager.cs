/*
 * Pools pre-made, inactive copies of each configured particle prefab and shows them on request.
 * Start fills the pools, so ShowParticle must not run before it. Each call takes the next copy of
 * its type in turn, places and activates it, then hides it after two seconds.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

namespace DRIVE.Particles
{
    public class ParticleManager : MonoBehaviour
    {
        public static ParticleManager Instance { get; private set; }
        private Dictionary<ParticleType, List<GameObject>> particleTypes;
        /// <summary>
        /// Index of the copy the next call uses for each type.
        /// </summary>
        private Dictionary<ParticleType, int> particleIndex;
        [SerializeField] private int particleCount = 20;
        [SerializeField] private SerializedDictionary<ParticleType, GameObject> particlePrefabs;

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            particleTypes = new Dictionary<ParticleType, List<GameObject>>();
            particleIndex = new Dictionary<ParticleType, int>();

            foreach (KeyValuePair<ParticleType, GameObject> kvp in particlePrefabs)
            {
                particleTypes.Add(kvp.Key, new List<GameObject>());
                particleIndex.Add(kvp.Key, 0);

                for(int i=0; i<particleCount; i++)
                {
                    GameObject tempParticle = Instantiate(particlePrefabs[kvp.Key], transform);
                    tempParticle.SetActive(false);
                    particleTypes[kvp.Key].Add(tempParticle);
                }
            }
        }

        public async UniTask ShowParticle(ParticleType particleType, Vector3 position, Quaternion rotation, float speed = 0)
        {
            GameObject tempParticle = particleTypes[particleType][particleIndex[particleType]];
            tempParticle.transform.position = position;
            tempParticle.transform.rotation = rotation;

            // Zero or less keeps the copy's current start speed, possibly one set by an earlier
            // call.
            if(speed > 0) tempParticle.GetComponent<ParticleSystem>().startSpeed = speed;

            tempParticle.SetActive(true);
            particleIndex[particleType]++;

            // With 20 copies, the 21st call reuses the first, even if it is still showing.
            if(particleIndex[particleType] >= particleTypes[particleType].Count)
            {
                particleIndex[particleType] = 0;
            }
       
            await UniTask.Delay(2000);

            // Skips a copy destroyed during the wait.
            if(tempParticle) tempParticle.SetActive(false);
        }
    }
}
