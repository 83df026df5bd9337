/*
 * Shows a completed track's leaderboard on a logbook page. It has a position sticker styled by the
 * race class's car class definition, up to four record rows, and a button that raises a
 * view-leaderboard event with the page details and the button itself. The sticker is rebuilt only
 * when the stored position changes, while the record rows refresh on every update. Tracks that are
 * not completed hide the whole element.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.UI.Windows.FinalScreen;
using DRIVE.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
    public class TrackLeaderboardController : TrackElementController<RacePageDetails>
    {
        [SerializeField] private RectTransform               positionStickerContainer = null;

        [SerializeField] private List<FinalScreenRecordElement> recordElements = new List<FinalScreenRecordElement>();

        [SerializeField] private Button leaderboardButton = null;
        
        [InstaBind] private Metagame.Core.Controller controller;
        
        /// <summary>
        /// -1 marks that no sticker has been built yet, so the first completed update always builds
        /// one.
        /// </summary>
        private int position = -1;
        
        private RacePageDetails racePageDetails;
        
        public override Selectable GetSelectableElement()
        {
            return leaderboardButton;
        }
        
        private void Awake()
        {
            Insta.Init(this);

            leaderboardButton.onClick.RemoveAllListeners();
            // The handler reads racePageDetails when clicked, so it uses the page stored by the
            // latest UpdateElement.
            leaderboardButton.onClick.AddListener(() =>
                                                  {
                                                      controller.RaiseEvent(
                                                          new CareerRacesWindow.ViewTrackLeaderboardEvent(racePageDetails, leaderboardButton)
                                                          );
                                                  }
                                                 );
        }

        public override void UpdateElement(RacePageDetails pageDetails)
        {
            racePageDetails = pageDetails;
            if (racePageDetails.completed)
            {
                gameObject.SetActive(true);
                leaderboardButton.interactable = true;

                // Position is stored even when no class definition matches, so a missing
                // definition is not retried until the position changes.
                if (position < 0 ||
                    position != racePageDetails.position)
                {
                    var cd = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.classDefinitions.FirstOrDefault(
                        c => c.classType == pageDetails.raceClass.classType
                    );
                    
                    position = racePageDetails.position;
                    if (cd != null)
                    {
                        SetStickerPrefab(cd);
                    }
                }

                var leaderboard = racePageDetails.leaderboardEntries;

                if (leaderboard != null)
                {
                    // Record rows are filled only when the leaderboard contains the player's
                    // entry; otherwise the rows keep their previous content.
                    if (leaderboard.Exists(e => e.isPlayerRecord))
                    {
                        var playerEntry = leaderboard.First(e => e.isPlayerRecord);
                        // A player ranked below 5 gets the first four entries in list order. From
                        // rank 5 on, the player gets the first three plus their own entry, so rank
                        // 7 shows the first three entries followed by the rank 7 row.
                        var records = playerEntry.rank < 5 
                            ? leaderboard.Take(4).ToList() 
                            : leaderboard.Take(3).ToList();
                        
                        if (playerEntry.rank >= 5)
                        {
                            records.Add(playerEntry);
                        }
                        
                        // This indexes the records up to the shorter of the two lists. The records list
                        // always has four items, or fewer when the leaderboard is short, so surplus
                        // serialized rows are left untouched.
                        for (int i = 0; i < recordElements.Count && i < records.Count; i++)
                        {
                            recordElements[i].UpdateElement(records[i]);
                        }
                    }
                }
            }
            else
            {
                gameObject.SetActive(false);
                leaderboardButton.interactable = false;
            }
        }

        private void SetStickerPrefab(CarClassDefinition classDefinition)
        {
            // Iterating from the last child keeps the remaining indices valid when
            // DestroyImmediate removes children at once in edit mode; in play mode Destroy defers
            // removal to the end of the frame.
            for (int i = positionStickerContainer.childCount - 1; i >= 0; i--)
            {
                var child = positionStickerContainer.GetChild(i);
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            // Positions above 3 share the class's generic sticker labelled with the number, such
            // as "12"; 1 to 3 get dedicated prefabs, and zero or less leaves the container empty.
            if (position > 3)
            {
                var sticker = Instantiate(classDefinition.otherLeaderboardStickerPrefab, positionStickerContainer);
                sticker.Init($"{position}");
                return;
            }

            var prefab = position switch
            {
                1 => classDefinition.top1LeaderboardStickerPrefab,
                2 => classDefinition.top2LeaderboardStickerPrefab,
                3 => classDefinition.top3LeaderboardStickerPrefab,
                _ => null
            };
            
            if (prefab != null)
            {
               Instantiate(prefab, positionStickerContainer);
            }
        }
    }
}
