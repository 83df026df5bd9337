/*
 * Scene-level singleton that also runs in edit mode; enabling only calls the base OnEnable, and
 * disabling does nothing.
 */
namespace DRIVE.Utils.UI3DRenderer {
	using UnityEngine;

	[ExecuteInEditMode]
	public class UI3DObjectSceneManager : MonoBehaviourSingleton<UI3DObjectSceneManager> {
		protected override void OnEnable() {
			base.OnEnable();
		}

		void OnDisable() { }
	}
}
