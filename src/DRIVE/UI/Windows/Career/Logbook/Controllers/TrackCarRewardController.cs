/*
 * Shows a track's car reward card: the team logo, the reward car icon, class-colored frame
 * sprites, and a doodle and stroke in the class's accent color. UpdateElement ignores null details
 * and otherwise stores them for the click handler and GetSelectableElement. The doodle and stroke
 * are rebuilt only when the car class changes between calls. Clicking raises a ShowCarRewardEvent
 * with the stored details.
 */
using System;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
  public class TrackCarRewardController : TrackElementController<RacePageDetails>
  {
    [SerializeField] private GameObject unlockedContent;
    [SerializeField] private Image brandImage;
    [SerializeField] private Image carRewardImage;
    [SerializeField] private Image carLogoImage;
    [SerializeField] private RectTransform doodleContainer;
    [SerializeField] private Image strokeImage;
    [SerializeField] private Button rewardButton;
    [SerializeField] private Sprite dClassBackground;
    [SerializeField] private Sprite aClassBackground;
    [SerializeField] private Sprite sClassBackground;
    [SerializeField] private Image shadowImage1;
    [SerializeField] private Image shadowImage2;
    [SerializeField] private Image frameImage1;
    [SerializeField] private Image frameImage2;
    [SerializeField] private Image contentMaskImage1;
    [SerializeField] private Image contentMaskImage2;

    /// <summary>
    /// Class type of the last doodle and stroke built, so they are not rebuilt for the same class.
    /// </summary>
    ClassType? currentClassType = null;
    private RacePageDetails racePageDetails;

    [InstaBind] Controller controller;


    public override Selectable GetSelectableElement()
    {
      // Returns null until the race is completed, and the click event passes this same value.
      return racePageDetails.completed ? rewardButton : null;
    }

    private void Awake()
    {
      Insta.Init(this);
      rewardButton.onClick.RemoveAllListeners();
      rewardButton.onClick.AddListener(() =>
      {
        controller.RaiseEvent(new CareerRacesWindow.ShowCarRewardEvent(racePageDetails, GetSelectableElement()));
      });
    }

    public override void UpdateElement(RacePageDetails pageDetails)
    {
      // Null details leave the previous state in place, including the stored details.
      if (pageDetails == null) return;

      racePageDetails = pageDetails;
      
      // Completed controls both the reward content and whether the button can be clicked.
      unlockedContent.SetActive(pageDetails.completed);
      rewardButton.interactable = pageDetails.completed;

      // Runs before the availability check, so frames match the class even for unavailable races.
      UpdateClassBackgroundSprites(racePageDetails.raceClass.classType);
      
      // An unavailable race returns before the logo, car icons and doodle are set, so earlier
      // sprites stay.
      if (!pageDetails.available)
      {
        rewardButton.interactable = false;
        return;
      }
      
      // The brand slot shows the page's team logo, not a logo from the reward.
      brandImage.sprite = pageDetails.team.teamLogoColor;
      carRewardImage.sprite = pageDetails.raceTrack.reward.carSetupDefinition.iconColor;
      
      // The car logo sprite is assigned but its object is hidden right after.
      carLogoImage.sprite = pageDetails.raceTrack.reward.carSetupDefinition.icon;
      carLogoImage.gameObject.SetActive(false);
      
      
      // The class is cached before the definition lookup. If no definition is found, it is not
      // looked up again until the class changes.
      if (!currentClassType.HasValue || currentClassType != pageDetails.raceClass.classType)
      {
        currentClassType = pageDetails.raceClass.classType;
        
        var classDefinition = MonoBehaviourSingleton<CarSetupsManager>
          .Get.resources.classDefinitions.FirstOrDefault(c => c.classType == pageDetails.raceClass.classType);
        
        if (classDefinition != null)
        {
          SetDoodlePrefab(classDefinition);
          strokeImage.color = classDefinition.accentColor;
        }
      }
    }

    private void SetDoodlePrefab(CarClassDefinition classDefinition)
    {
      // Clears old doodles from the end backwards. It uses DestroyImmediate when not in play mode,
      // where Destroy does not work.
      for (int i = doodleContainer.childCount - 1; i >= 0; i--)
      {
        var child = doodleContainer.GetChild(i);

        if (Application.isPlaying)
        {
          Destroy(child.gameObject);
        }
        else
        {
          DestroyImmediate(child.gameObject);
        }
      }

      // A class without a doodle prefab leaves the container empty.
      if (classDefinition.doodlePrefab != null)
      {
        ClassDoodleElement doodle = Instantiate(classDefinition.doodlePrefab, doodleContainer);
        doodle.SetColor(classDefinition.accentColor);
      }
    }

    private void UpdateClassBackgroundSprites(ClassType classType)
    {
      // Only classes D, A and S have backgrounds. Any other class throws, which stops
      // UpdateElement.
      Sprite sprite = classType switch
      {
        ClassType.D => dClassBackground,
        ClassType.A => aClassBackground,
        ClassType.S => sClassBackground,
        _ => throw new ArgumentOutOfRangeException(nameof(classType), classType, null)
      };

      shadowImage1.sprite = sprite;
      shadowImage2.sprite = sprite;
      frameImage1.sprite = sprite;
      frameImage2.sprite = sprite;
      contentMaskImage1.sprite = sprite;
      contentMaskImage2.sprite = sprite;
    }
  }
}
