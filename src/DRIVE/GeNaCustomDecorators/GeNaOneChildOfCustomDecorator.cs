/*
 * Keeps a weighted list of the active direct children and, when performed, leaves exactly one
 * chosen child active and deactivates every other direct child. In the editor, OnValidate rebuilds
 * that list each time it runs. If no child can be chosen, all direct children end up inactive.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DRIVE.GeNaCustomDecorators
{
	public class GeNaOneChildOfCustomDecorator : MonoBehaviour, IGeNaCustomDecorator
	{
		[SerializeField] private List<Child> children = new();
		
		private void OnValidate()
		{
			if (Application.isPlaying)
			{
				return;
			}
			
			var newList = new List<Child>();

			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf)
				{
					continue;
				}
				
				var weight = 1f;
				// Looks up the previous entry for the same transform so a weight set in the
				// inspector survives the rebuild; newly found children start at weight 1.
				var match  = children.Find(item => item.transform == child.transform);
				if (match != null)
				{
					weight = match.weight;
				}

				newList.Add(new Child
				{
					transform = child,
					weight    = weight,
				});
			}

			children = newList;
		}

		public int GetPriority()
		{
			return 1;
		}

		public virtual async UniTask Perform()
		{
			Child selectedChild = GetRandomChild();

			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				transform.GetChild(i)
				         .gameObject
				         .SetActive(selectedChild != null && transform.GetChild(i) == selectedChild.transform);
			}
		}

		private Child GetRandomChild()
		{
			if (children == null || children.Count == 0)
			{
				return null;
			}

			float totalWeight = 0f;

			//determine the infinity child first
			foreach (Child item in children)
			{
				// A positive-infinity weight wins outright as soon as it is reached; negative and
				// NaN weights are left out of the total.
				if (float.IsPositiveInfinity(item.weight))
				{
					return item;
				}

				if (item.weight < 0f || float.IsNaN(item.weight))
				{
					continue;
				}
				
				totalWeight += item.weight;
			}

			var poppedRandom = Random.value;
			var cumulative = 0f;
			foreach (Child item in children)
			{
				var weight = item.weight;
				
				if (float.IsNaN(weight) || weight <= 0f)
				{
					continue;
				}
				// Weights are normalized into cumulative bands, so weights 1, 1 and 2 end at 0.25,
				// 0.5 and 1.0, and a roll of 0.6 selects the third.
				cumulative += weight / totalWeight;
				
				if (cumulative >= poppedRandom)
				{
					return item;
				}
			}

			// Reached when every weight is zero, negative or NaN, which makes Perform deactivate
			// all children.
			return null;
		}

		[System.Serializable]
		public class Child
		{
			public Transform transform;
			[Range(0f, 1f)]
			public float     weight = 1f;
		}
	}
}
