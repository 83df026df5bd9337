/*
 * Holds three RawImage slots that show a current render texture and two earlier ones. RTSize shows
 * these slots, assigns the textures it creates to them, and later hides and empties them when it
 * switches back.
 */
namespace DRIVE.Utils.UI {
	using UnityEngine;
	using UnityEngine.UI;
	
	public class MbTextures : MonoBehaviour {
		[SerializeField]
		private RawImage currentRT;
		[SerializeField]
		private RawImage preRT;
		[SerializeField]
		private RawImage prePreRT;

		public void TurnOnRT(bool turnOn = true) {
			currentRT.gameObject.SetActive(turnOn);
			preRT.gameObject.SetActive(turnOn);
			prePreRT.gameObject.SetActive(turnOn);
		}

		public void ClearTextures() {
			currentRT.texture = null;
			preRT.texture = null;
			prePreRT.texture = null;
		}

		/// <summary>
		/// Only the references are assigned here; RTSize creates and destroys the textures.
		/// </summary>
		public void SetTextures(RenderTexture crt, RenderTexture prt, RenderTexture pprt) {
			currentRT.texture = crt;
			preRT.texture = prt;
			prePreRT.texture = pprt;
		}
	}
}
