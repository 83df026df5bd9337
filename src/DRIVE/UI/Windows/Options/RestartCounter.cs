/*
 * On Start, counts down 3, 2, 1 in the text, one number per second of scaled time. After the last
 * wait the loop ends and the text still shows "1".
 */
using System.Collections;
using DRIVE.UI.Windows.Options;
using UnityEngine;

namespace DRIVE.UI.Windows.Options
{
	public class RestartCounter : MonoBehaviour
	{
		[SerializeField] private TMPro.TMP_Text counterText;
		
		private int currentNumber = 3;
		
		void Start()
		{
			currentNumber = 3;
			StartCoroutine(Counter());
		}

		IEnumerator Counter()
		{
			while (currentNumber > 0)
			{
				counterText.text = $"{currentNumber}";
				yield return new WaitForSeconds(1);
				currentNumber--;
			}
		}
	}
}
