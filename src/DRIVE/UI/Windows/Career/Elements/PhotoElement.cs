/*
 * Shows one photo sprite in an image and, through ShowPhoto, raises a
 * CareerRacesWindow.ViewPhotoEvent carrying that sprite, the current date and the given
 * selectable. Calling Init with no sprite picks one at random from randomPhotos.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Career;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace DRIVE.UI.Windows.Career.Elements
{
    public class PhotoElement : MonoBehaviour
    {
        [SerializeField]
        private List<Sprite> randomPhotos = new List<Sprite>();

        [InstaBind(true, null)]
        private Controller controller;

        [SerializeField]
        private Image photoImage;

        private void Awake()
        {
            Insta.Init(this);
        }

        public void Init(Sprite targetPhoto = null)
        {
            if (targetPhoto == null)
            {
                targetPhoto = randomPhotos.PickRandom();
            }

            photoImage.sprite = targetPhoto;
        }

        public void ShowPhoto(Selectable selectable)
        {
            // The date is taken when the photo is viewed. It is formatted as a two-digit day, the
            // full month name and a four-digit year in the current culture.
            string date = DateTime.Now.ToString("dd MMMM yyyy", System.Globalization.CultureInfo.CurrentCulture);
            controller.RaiseEvent(new CareerRacesWindow.ViewPhotoEvent(date, photoImage.sprite, selectable));
        }
    }
}
