/*
 * Fills one race's summary card in the career logbook from a RacePageSummaryDetails. UpdateElement
 * stores the details, sets the biome logo, and then shows either placeholder text for an
 * unfinished race or the real leaderboard rows, per-track position stickers, final position and
 * formatted time. The stored details are read later by the button click handler and by
 * SetPositionSticker, so UpdateElement must run before either is used.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.UI.Windows.FinalScreen;
using DRIVE.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
  public class RaceLeaderboardController : MonoBehaviour
  {
    [SerializeField] private RectTransform positionsStickerContainer;
    [SerializeField] private Image biomeLogoImage;
    [SerializeField] private List<FinalScreenRecordElement> recordElements = new List<FinalScreenRecordElement>();
    [SerializeField] private TMP_Text positionText;
    [SerializeField] private TMP_Text positionOrdinalText;
    [SerializeField] private TMP_Text timeResultText;
    [SerializeField] private GameObject interactionHeaderContainer;
    [SerializeField] private Button leaderboardButton;

    private List<int> positions = new List<int>();

    [InstaBind] Controller controller;
    /// <summary>
    /// Last details passed to UpdateElement; the leaderboard button and SetPositionSticker read the
    /// race and class from here.
    /// </summary>
    RacePageSummaryDetails pageSummaryDetails;

    public Selectable GetSelectableElement()
    {
      return leaderboardButton;
    }

    private void Awake()
    {
      Insta.Init(this);
      
      // Clearing first means repeated Awake calls leave only one click listener.
      leaderboardButton.onClick.RemoveAllListeners();
      leaderboardButton.onClick.AddListener(() =>
      {
        controller.RaiseEvent(new CareerRacesWindow.ViewRaceLeaderboardEvent(pageSummaryDetails.race,
          pageSummaryDetails.raceClass.classType, leaderboardButton));
      });
    }

    public void UpdateElement(RacePageSummaryDetails details)
    {
      pageSummaryDetails = details;

      bool isCompleted = details.race.GetRallyRaceStatus() == RaceDefinition.RaceTrackStatus.Completed;

      // The logo comes from the biome of the race's first track and is set whether or not the race
      // is completed.
      biomeLogoImage.sprite = MonoBehaviourSingleton<BiomesManager>.Get
        .GetBiomeByTrack(details.race.raceTracks[0].trackPathDefinition).biomeLogoStickerColor;
      // An unfinished race hides every record row, removes stickers, shows placeholder text and
      // disables the button.
      if (!isCompleted)
      {
        gameObject.SetActive(true);
        leaderboardButton.interactable = false;

        CleanUpStickers();
        foreach (var recordElement in recordElements)
        {
          recordElement.gameObject.SetActive(false);
        }

        positionText.text = "????";
        positionOrdinalText.text = "xx";
        timeResultText.text = "XX:XX:XXX";
        interactionHeaderContainer.SetActive(false);
      }
      else
      {
        gameObject.SetActive(true);
        interactionHeaderContainer.SetActive(true);
        leaderboardButton.interactable = true;

        var raceLeaderboardEntries = pageSummaryDetails.raceLeaderboardEntries;
        // Rows are filled only when a player record exists; otherwise the record elements keep
        // whatever they showed before.
        if (raceLeaderboardEntries != null && raceLeaderboardEntries.Exists(e => e.isPlayerRecord))
        {
          var playerEntry = raceLeaderboardEntries.First(e => e.isPlayerRecord);
          List<RaceLeaderboardEntry> elementEntries;
          // A player with rank below 5 is shown through the first four entries. A player ranked 7
          // gets the first three entries plus their own row as the fourth.
          if (playerEntry.rank < 5)
          {
            elementEntries = raceLeaderboardEntries.Take(4).ToList();
          }
          else
          {
            elementEntries = raceLeaderboardEntries.Take(3).ToList();
            elementEntries.Add(playerEntry);
          }

          // This needs recordElements to hold at least as many elements as elementEntries, which
          // can have up to four.
          for (var i = 0; i < elementEntries.Count; i++)
          {
            recordElements[i].UpdateElement(elementEntries[i]);
          }
        }

        positions = pageSummaryDetails.trackPositions;
        // Old stickers are removed before new ones are added, so calling this again does not stack
        // them up.
        CleanUpStickers();
        foreach (var p in pageSummaryDetails.trackPositions)
        {
          SetPositionSticker(p, positionsStickerContainer);
        }

        positionText.text = $"{pageSummaryDetails.position}";
        if (pageSummaryDetails.positionOrdinal != null)
        {
          // Keeps only the last two characters, so "21st" shows "st".
          positionOrdinalText.text = pageSummaryDetails.positionOrdinal[^2..];
        }

        var timeResult = pageSummaryDetails.timeResult;
        // Splits seconds into parts. For example, 75.25 gives 1 minute, 15 seconds and 250
        // milliseconds, which shows as "01:15.250".
        int minutes = Mathf.FloorToInt(timeResult / 60);
        int seconds = Mathf.FloorToInt(timeResult - minutes * 60);
        int milliseconds = Mathf.FloorToInt((timeResult - minutes * 60 - seconds) * 1000);

        timeResultText.text = $"{minutes:D2}:{seconds:D2}.{milliseconds:D3}";
      }
    }


    private void CleanUpStickers()
    {
      // Walks backwards so that removing a child does not shift the indices still to be visited.
      for (int i = positionsStickerContainer.childCount - 1; i >= 0; i--)
      {
        var child = positionsStickerContainer.GetChild(i);

        // Destroy is deferred and only works in play mode. In the editor the child has to be
        // removed immediately.
        if (Application.isPlaying)
        {
          Destroy(child.gameObject);
        }
        else
        {
          DestroyImmediate(child.gameObject);
        }
      }
    }

    private void SetPositionSticker(int targetPosition, RectTransform container)
    {
      // Sticker prefabs belong to the race's car class. Without a matching class definition no
      // sticker is added.
      var classDef = MonoBehaviourSingleton<CarSetupsManager>
        .Get.resources.classDefinitions.FirstOrDefault(c => c.classType == pageSummaryDetails.raceClass.classType);
      if (classDef == null) return;
      // Positions above 3 use one generic sticker that shows the number, at half scale.
      if (targetPosition > 3)
      {
        LeaderboardStickerElement element =
          Instantiate(classDef.otherLeaderboardStickerPrefab, container);
        element.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        element.Init($"{targetPosition}");
      }
      else
      {
        // Positions 0 or below map to null, and no sticker is created for them.
        GameObject prefab = targetPosition switch
        {
          1 => classDef.top1LeaderboardStickerPrefab,
          2 => classDef.top2LeaderboardStickerPrefab,
          3 => classDef.top3LeaderboardStickerPrefab,
          _ => null
        };

        if (prefab != null)
        {
          GameObject iconObj = Instantiate(prefab, container);
          iconObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
      }
    }
  }
}
