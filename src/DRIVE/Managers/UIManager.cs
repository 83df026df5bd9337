/*
 * Queries and controls the screens placed under this object: finding the topmost visible one,
 * temporarily hiding all visible ones, closing down to a given screen type, and spacing visible
 * windows along Z. Each query walks children in reverse hierarchy order.
 */
using System;
using System.Linq;

using DG.Tweening;

using DRIVE.UI.Core;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

using Rewired;


namespace DRIVE.Managers
{
    public class UIManager : MonoBehaviourSingleton<UIManager>
    {
        public IScreenSingleton GetWindowOnTop()
        {
            // Reversed so the last child in the hierarchy, the one drawn over its siblings, is
            // checked first; null when none is visible.
            var windows = GetComponentsInChildren<IScreenSingleton>().Reverse().ToList();

            var window = windows.FirstOrDefault(window => window.Visible);

            return window;
        }
        
        public void HideAll()
        {
            var windows = GetComponentsInChildren<IScreenSingleton>().Reverse().ToList();

            var windowsToHide = windows.Where(window => window.Visible);

            foreach (var window in windowsToHide)
            {
                window.TempHide();
            }
        }

        public void CloseUntil<T>() where T : IScreenSingleton
        {
            var windows = GetComponentsInChildren<IScreenSingleton>().Reverse().ToList();
            
            // Hides from the top down until the first exact match of T, so subclasses of T are
            // closed too; without a match every screen is hidden.
            foreach (var window in windows)
            {
                if (window.GetType() != typeof(T))
                {
                    window.Hide(false);
                }
                else
                {
                    break;
                }
            }
        }

        public void AlignStackZ()
        {
            const float first = 5f;

            var z = first;
            // Includes inactive objects; windows that are not visible are skipped and take no
            // depth.
            var list = GetComponentsInChildren<AlignZ>(true).ToList();
            foreach (var align in list)
            {
                var window = align.GetComponent<UIWindow>();

                if (window != null)
                {
                    if (!window.Visible) continue;
                }
                
                align.SetZ(z);
                
                // Each element moves the next one back by its thickness minus 5: starting at z 5,
                // a thickness of 12 puts the next at -2.
                z -= align.GetThickness() - first;
            }
        }
    }
}
