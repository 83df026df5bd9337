/*
 * Hides its own GameObject at random, keeping it with a chance of roughly chanceToSpawn percent.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DRIVE.GeNaCustomDecorators
{
	public class GeNaChanceCustomDecorator : MonoBehaviour, IGeNaCustomDecorator
	{
		[SerializeField, Range(0, 100)] private int chanceToSpawn;
		
        public int GetPriority()
		{
			return 1;
		}

		public virtual async UniTask Perform()
		{
			// Random.value is scaled to 0–100 and truncated, so with chanceToSpawn 30 a roll of
			// 0.31 or more (31 and up) hides the object.
			if ((int)(Random.value * 100) > chanceToSpawn)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
