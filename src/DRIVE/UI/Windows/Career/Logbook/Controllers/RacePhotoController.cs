/*
 * Shows a photo card for a completed track, with a random picture from the sprite list of the
 * track's biome and today's date. The button opens the photo through the PhotoElement.
 */
using System;
using System.Collections.Generic;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Elements;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
  public class RacePhotoController : TrackElementController<PageDetails>
  {
    [SerializeField] private PhotoElement photoElement;
    [SerializeField] private Button viewPhotoButton;
    [SerializeField] private TMP_Text dateText;
    [SerializeField] private Image photoImage;

    [SerializeField] private List<Sprite> holzbergPhotos = new List<Sprite>();
    [SerializeField] private List<Sprite> dryCrumbsPhotos = new List<Sprite>();
    [SerializeField] private List<Sprite> revontuliPhotos = new List<Sprite>();
    [SerializeField] private List<Sprite> vinhvangPhotos = new List<Sprite>();

    [InstaBind] Controller controller;

    public override Selectable GetSelectableElement()
    {
      return viewPhotoButton;
    }

    private void Awake()
    {
      Insta.Init(this);
      viewPhotoButton.onClick.RemoveAllListeners();
      viewPhotoButton.onClick.AddListener(() => { photoElement.ShowPhoto(viewPhotoButton); });
    }

    /// <summary>
    /// The object is hidden for incomplete tracks, but the photo and date are still set up.
    /// </summary>
    public override void UpdateElement(PageDetails pageDetails)
    {
      gameObject.SetActive(pageDetails.completed);

      var biomeEnum =
        MonoBehaviourSingleton<BiomesManager>.Get.GetBiomeByTrack(pageDetails.raceTrack.trackPathDefinition).biomeType;

      // A biome outside the four listed gives a null photo, which is then passed to
      // photoElement.Init.
      Sprite photo = biomeEnum switch
      {
        BiomesManager.BiomeEnum.Holzberg => holzbergPhotos.PickRandom(),
        BiomesManager.BiomeEnum.DryCrumbs => dryCrumbsPhotos.PickRandom(),
        BiomesManager.BiomeEnum.Revontuli => revontuliPhotos.PickRandom(),
        BiomesManager.BiomeEnum.VinhVang => vinhvangPhotos.PickRandom(),
        _ => null
      };

      photoElement.Init(photo);

      // The date shown is the current system date at the time of the update, not a date stored
      // with the race.
      dateText.text = DateTime.Now.ToString("dd MMMM yyyy");
    }
  }
}
