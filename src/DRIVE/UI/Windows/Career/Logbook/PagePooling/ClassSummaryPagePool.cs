/*
 * Pools class summary pages on top of the generic page pool. Getting a page finds or takes the
 * page for the details' key and initialises it, and returning a page drops its key before it is
 * released.
 */
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;

namespace DRIVE.UI.Windows.Career.Logbook.PagePooling
{
    public class ClassSummaryPagePool : PagePool<ClassSummaryPageController>
    {
        public override void ReturnPage(ClassSummaryPageController page)
        {
            pages.Remove(page.racesPageDetails.Key());
            base.ReturnPage(page);
        }
        
        public ClassSummaryPageController GetPage(ClassSummaryPageDetails pageDetails, int maxPageCount)
        {
	        var page = base.GetPage(pageDetails, maxPageCount);
	        // Init also runs for a page the base found already registered, so that page is redrawn
	        // with the given details.
	        page.Init(pageDetails, maxPageCount);
	        return page;
        }
    }
}
