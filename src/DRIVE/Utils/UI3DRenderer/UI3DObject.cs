namespace DRIVE.Utils.UI3DRenderer {
	using UnityEngine;

	/// <summary>
	/// A 3D object shown in the UI; its UI3DObjectScene points back at it.
	/// </summary>
	public class UI3DObject : MonoBehaviour {
	}
}
