/*
 * Holds a UI3DObject reference that only code in this assembly can set or read.
 */
namespace DRIVE.Utils.UI3DRenderer {
	using UnityEngine;

	public class UI3DObjectScene : MonoBehaviour {
		internal UI3DObject ui3DObject;
	}
}
