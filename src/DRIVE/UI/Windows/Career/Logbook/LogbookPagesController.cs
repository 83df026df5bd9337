/*
 * Builds the flat list of logbook page descriptions for the selected team and hands out pooled
 * page controllers for them. InitPagesDetails must run first. GetPage fills a controller from the
 * pool matching the description's type and records it in currentPages, and ReleasePage or
 * ReleasePages send controllers back to their pools. The remaining lookups search the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.UI.Windows.Career.Logbook.PagePooling;
using DRIVE.Utils;
using TMPro;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook
{
    public class LogbookPagesController : MonoBehaviour
    {
        [SerializeField]
        private RacePagePool racePagePool;

        [SerializeField]
        private RaceSummaryPagePool raceSummaryPagePool;
        
        [SerializeField]
        private ClassSummaryPagePool classSummaryPagePool;

        [SerializeField]
        private EndPagePool endPagePool;
        
        public readonly List<PageController> currentPages = new List<PageController>();
        
        public List<PageDetails> pageDetails = new List<PageDetails>();

        public async UniTask InitPagesDetails()
        {
            // For each class the order is one race page per track of each race, then that race's
            // summary, then a class summary built from the class's last race. Each pageIndex is
            // read from Count before its Add, so it equals the entry's list position.
            pageDetails = new List<PageDetails>();
            
            TeamDefinition team = CareerManager.Get.LatestSelectedTeam;

            for (int i = 0; i < team.raceClasses.Count; i++)
            {
                RaceClassDefinition raceClass = team.raceClasses[i];

                foreach (RaceDefinition race in raceClass.races)
                {
                    foreach (RaceTrackDefinition raceTrack in race.raceTracks)
                    {
                        RacePageDetails racePageDetails = new RacePageDetails(race, team, raceClass, raceTrack)
                        {
                            pageIndex = pageDetails.Count
                        };
                        
                        pageDetails.Add(racePageDetails);
                    }
                    
                    RacePageSummaryDetails racePageSummaryDetails = new RacePageSummaryDetails(race, team, raceClass)
                    {
                        pageIndex = pageDetails.Count
                    };

                    pageDetails.Add(racePageSummaryDetails);
                }
                
                // races[^1] throws if a class has no races, and pageDetails[^1] below throws if
                // the team has no classes.
                ClassSummaryPageDetails classSummaryPageDetails = new ClassSummaryPageDetails(raceClass.races[^1], team ,raceClass)
                {
                    pageIndex = pageDetails.Count
                };
                
                pageDetails.Add(classSummaryPageDetails);
            }

            // An even last index means an odd page count, so an end page brings the count to even.
            // One race with one track gives indices 0, 1, 2 and the end page takes 3; with two
            // tracks the last index is already 3.
            if (pageDetails[^1].pageIndex % 2 == 0)
            {
                RaceClassDefinition raceClass = team.raceClasses[^1];

                EndPageDetails classSummaryPageDetails = new EndPageDetails(raceClass.races[^1], team ,raceClass)
                {
                    pageIndex = pageDetails.Count
                };
                
                pageDetails.Add(classSummaryPageDetails);
            }
        }

        public void ReleasePage(PageController page)
        {
            // Removal comes first, so a controller of a type not matched below still leaves
            // currentPages without going to any pool.
            currentPages.Remove(page);

            switch (page)
            {
                case RacePageController RacePageController:
                    this.racePagePool.ReturnPage(RacePageController);
                    break;
                case RaceSummaryPageController raceSummaryPageController:
                    this.raceSummaryPagePool.ReturnPage(raceSummaryPageController);
                    break;
                case ClassSummaryPageController classSummaryPageController:
                    this.classSummaryPagePool.ReturnPage(classSummaryPageController);
                    break;
                case EndPageController endPageController:
                    this.endPagePool.ReturnPage(endPageController);
                    break;
            }
        }

        public void ReleasePages()
        {
            // The loop runs backwards because each ReleasePage removes from currentPages.
            for (var i = currentPages.Count - 1; i >= 0; i--)
            {
                ReleasePage(currentPages[i]);
            }
        }

        public RacePageDetails GetPlayableRaceDetails()
        {
            // When every race page is completed this falls back to the first page; the as cast
            // yields null if that page is not a race page.
            RacePageDetails racePageDetails = pageDetails.OfType<RacePageDetails>().FirstOrDefault(d => !d.completed);

            if (racePageDetails == null)
            {
                return pageDetails[0] as RacePageDetails;
            }
            
            return racePageDetails;
        }
        
        public PageDetails GetFirstClassTypePage(ClassType classType)
        {
            // Returns null when no page belongs to the given class type.
            PageDetails firstPage = pageDetails.FirstOrDefault(d => d.raceClass.classType == classType);
            return firstPage;
        }

        public PageController GetPage(int pageIndex)
        {
            // Availability is recomputed on every request: page 0 is always open, and any other
            // page opens only once the page before it is completed.
            pageDetails[pageIndex].available = pageIndex == 0 || pageDetails[pageIndex - 1].completed;
            
            PageController page;
            switch (pageDetails[pageIndex])
            {
                case RacePageSummaryDetails raceSummaryPageDetails:
                    page = raceSummaryPagePool.GetPage(raceSummaryPageDetails, pageDetails.Count);
                    break;
                case ClassSummaryPageDetails classSummaryPageDetails:
                    page = classSummaryPagePool.GetPage(classSummaryPageDetails, pageDetails.Count);
                    break;
                case EndPageDetails endPageDetails:
                    page = endPagePool.GetPage(endPageDetails, pageDetails.Count);
                    break;
                default:
                    // Every description not matched above, race pages included, goes to the race
                    // pool; each pool also receives the total page count.
                    page = racePagePool.GetPage(pageDetails[pageIndex], pageDetails.Count);
                    break;
            }
            
            // The page is tracked here so ReleasePages can return it later.
            currentPages.Add(page);
            return page;
        }
    }
}
