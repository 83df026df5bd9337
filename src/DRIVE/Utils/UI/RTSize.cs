/*
 * Switches a camera between drawing to the screen and drawing into a screen-sized render texture,
 * based on the "graphicSettings" preference, where a stored 2 selects the texture path. On that
 * path it creates the textures and hands them to the scene's MbTextures for display. It destroys
 * them when switching back and on destroy, and it also supplies the screen size read by
 * CanvasScalerSetup.
 */
namespace DRIVE.Utils.UI {
    using UnityEngine;

    public class RTSize : MonoBehaviour {
        private RenderTexture currentRT;
        private RenderTexture prePrePreRT;
        private RenderTexture prePreRT;
        private RenderTexture preRT;
        private bool isHigh = false;

        private void Awake() {
            Resources.UnloadUnusedAssets();
        }

        private void Start() {
            // A missing key reads as 1, so only an explicit 2 turns the texture path on at start.
            isHigh = PlayerPrefs.GetInt("graphicSettings", 1) == 2;

            if (!isHigh) return;
            ChangeQuality();
        }

        private void OnDestroy() {
            DestroyTextures();
        }

        public static Vector2 GetMainGameViewSize() {
            return new Vector2(Screen.width, Screen.height);
        }

        private void DestroyTextures() {
            Destroy(currentRT);
            Destroy(preRT);
            Destroy(prePreRT);
            Destroy(prePrePreRT);
        }

        public void ChangeQuality() {
            isHigh = PlayerPrefs.GetInt("graphicSettings", 1) == 2;
            if (isHigh) {
                // An active MbTextures must exist in the scene, otherwise the following call
                // throws on null.
                var textures = FindObjectOfType<MbTextures>();
                textures.TurnOnRT(true);

                // The camera is detached before the old textures are destroyed, so it never
                // targets a destroyed texture.
                GetComponent<Camera>().targetTexture = null;
                DestroyTextures();

                var size = new Vector2(Screen.width, Screen.height);

                // Each texture matches the current screen size and has a 24-bit depth buffer; only
                // currentRT gets 8× MSAA and no mipmaps.
                currentRT = new RenderTexture((int)size.x, (int)size.y, 24);

                currentRT.autoGenerateMips = false;
                currentRT.antiAliasing = 8;
                currentRT.useMipMap = false;

                preRT = new RenderTexture((int)size.x, (int)size.y, 24);
                prePreRT = new RenderTexture((int)size.x, (int)size.y, 24);
                GetComponent<Camera>().targetTexture = currentRT;
                // These blits copy currentRT's contents into preRT and prePreRT right after
                // creation.
                Graphics.Blit(currentRT, preRT);
                Graphics.Blit(currentRT, prePreRT);

                textures.SetTextures(currentRT, preRT, prePreRT);
            } else {
                GetComponent<Camera>().targetTexture = null;
                var textures = FindObjectOfType<MbTextures>();
                textures.TurnOnRT(false);
                textures.ClearTextures();
                DestroyTextures();
            }
        }
    }
}
