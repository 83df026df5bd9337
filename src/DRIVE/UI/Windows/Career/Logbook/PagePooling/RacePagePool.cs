/*
 * Pool for race pages. Returning a page also removes the entry under its details' Key() from
 * pages, and every page handed out is initialised with the requested details and max page count.
 */
using System.Collections.Generic;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.PagePooling
{
    public class RacePagePool : PagePool<RacePageController>
    {
        public override void ReturnPage(RacePageController page)
        {
            pages.Remove(page.racePageDetails.Key());
            base.ReturnPage(page);
        }

        public override RacePageController GetPage(UI.Windows.Career.Logbook.Pages.Data.PageDetails pageDetails, int maxPageCount)
        {
            var newPage = base.GetPage(pageDetails, maxPageCount);
            newPage.Init(pageDetails, maxPageCount);
            
            return newPage;
        }
    }
}
