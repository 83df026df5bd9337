/*
 * Lets the mouse use buttons on logbook pages that are drawn as textures on 3D meshes. Each
 * physics tick it casts a ray from cam through the mouse and takes the second UV coordinate of the
 * hit. It picks the left or right page by which half of the screen the mouse is on, then turns the
 * UV into a UI raycast on that page to select and submit a button.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

namespace DRIVE.UI.Windows.Career.Logbook
{
    public class PageRaycastMapper : MonoBehaviour
    {
        private CareerRacesWindow window;

        [SerializeField]
        private Camera cam;

        public bool isEnabled;

        private int textureWidth;
        private bool isMouseActive;
        private bool wasMouseHeld;
        
        private void Awake()
        {
            window = GetComponent<CareerRacesWindow>();
        }

        private void FixedUpdate()
        {
            if (!isEnabled)
                return;

            // A missing window component does not stop the check; only a window that is present
            // and hidden does.
            if (window != null && !window.Visible)
                return;

            var uiLayer    = LayerMask.NameToLayer("UI3DObject");
            // The mask covers every layer except UI3DObject.
            var layerMask  = ~(1 << uiLayer);
            var screenSize = GetScreenSize();
            var ray        = cam.ScreenPointToRay(Input.mousePosition);

            if (!Physics.Raycast(ray, out var hit, Mathf.Infinity, layerMask)) 
                return;

            var rend = hit.transform.GetComponent<Renderer>();

            if (rend == null || rend.sharedMaterial == null) 
                return;
            
            PageController pageController = Input.mousePosition.x < screenSize.x / 2 ? window.GetLeftPage() : window.GetRightPage();
            
            if (pageController == null) return;
            if (pageController.pageMaterialInstance.mainTexture == null) return;

            // The page texture's width is what scales UV to UI coordinates in PerformActions.
            textureWidth = pageController.pageMaterialInstance.mainTexture.width;
            
            PerformActions(hit.textureCoord2, pageController);
        }

        private void PerformActions(Vector2 pos, PageController pageController)
        {
            // Both axes are scaled by the texture width: UV (0.25, 0.5) on a 1024-wide texture
            // gives (256, 512).
            Vector2 textureCoordinate = new Vector2(pos.x * textureWidth, pos.y * textureWidth);
            PointerEventData eventData = new PointerEventData(EventSystem.current) { position = textureCoordinate };

            // Pinning anchorRect's anchors to the UV and zeroing its offset puts it at the hit
            // point on the page.
            pageController.anchorRect.anchorMin = pos;
            pageController.anchorRect.anchorMax = pos;
            pageController.anchorRect.anchoredPosition = Vector2.zero;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);

            if (results.Count > 0)
            {
                // Takes the first hit Button that belongs to this same page, ignoring buttons on
                // the other page.
                Button button = results
                    .Select(r => r.gameObject.GetComponent<Button>())
                    .Where(r => r != null)
                    .FirstOrDefault(s => s.GetComponentInParent<PageController>() == pageController);

                if (button != null)
                {
                    // Submits once when the button is first pressed, not on every tick while held.
                    bool isMouseHeld = ReInput.controllers.Mouse.GetButton(0);
                    if (isMouseHeld && !wasMouseHeld)
                    {
                        button.OnSubmit(eventData);
                    }
                    // wasMouseHeld is only updated while a button is under the pointer.
                    wasMouseHeld = isMouseHeld;

                    EventSystem.current.SetSelectedGameObject(button.gameObject);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        private static Vector2 GetScreenSize()
        {
            return new Vector2(Screen.width, Screen.height);
        }
    }
}
