/*
 * Pools end pages the same way: get finds or takes the page keyed by the details and initialises
 * it, and return unregisters the key and releases the page.
 */
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;

namespace DRIVE.UI.Windows.Career.Logbook.PagePooling
{
    public class EndPagePool : PagePool<EndPageController>
    {
        public override void ReturnPage(EndPageController page)
        {
            // The key is removed first, so a later GetPage with this key takes a page from the
            // pool instead of getting the released one.
            pages.Remove(page.racesPageDetails.Key());
            base.ReturnPage(page);
        }
        
        public EndPageController GetPage(EndPageDetails pageDetails, int maxPageCount)
        {
	        var page = base.GetPage(pageDetails, maxPageCount);
	        page.Init(pageDetails, maxPageCount);
	        return page;
        }
    }
}
