/*
 * Pool for race summary pages. Returning a page first removes its details' Key() from pages, and
 * GetPage initialises each fetched page with the given details and max page count.
 */
using System.Collections.Generic;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.PagePooling
{
    public class RaceSummaryPagePool : PagePool<RaceSummaryPageController>
    {
        public override void ReturnPage(RaceSummaryPageController page)
        {
            pages.Remove(page.racesPageDetails.Key());
            base.ReturnPage(page);
        }

        /// <summary>
        /// A new overload rather than an override, taking RacePageSummaryDetails specifically.
        /// </summary>
        public RaceSummaryPageController GetPage(RacePageSummaryDetails details, int maxPageCount)
        {
            var newPage = base.GetPage(details, maxPageCount);
            newPage.Init(details, maxPageCount);
            
            return newPage;
        }
    }
}
