/*
 * Base for logbook track-page widgets: each one redraws itself from page details and may offer one
 * Selectable, which is null by default.
 */
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
    public abstract class TrackElementController<T> : MonoBehaviour
    where T : PageDetails
    {
        public abstract void UpdateElement(T pageDetails);

        public virtual Selectable GetSelectableElement() => null;
    }
}
