/*
 * Colors a band and places a class doodle to match a car class. It looks up the class definition
 * from CarSetupsManager and does all the work only when the class differs from the last one shown.
 */
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.Utils;
using DRIVE.Utils.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
  public class TrackClassBandController : MonoBehaviour
  {
    [SerializeField] private UIElementAnimation elementAnimation;
    [SerializeField] private RectTransform doodleContainer;
    [SerializeField] private Image band1Image;
    [SerializeField] private Image band2Image;

    /// <summary>
    /// Last class shown. A repeated class makes UpdateBand do nothing, including skipping the show
    /// animation.
    /// </summary>
    private ClassType? currentClassType = null;
    
    /// <summary>
    /// With no argument the band shows class D.
    /// </summary>
    public void UpdateBand(ClassType classType = ClassType.D)
    {
      if (!currentClassType.HasValue || currentClassType != classType)
      {
        currentClassType = classType;
        
        // The animation plays even when no definition is found for the class.
        elementAnimation.Show();
        
        var classDefinition =  MonoBehaviourSingleton<CarSetupsManager>
          .Get.resources.classDefinitions.FirstOrDefault(c => c.classType == classType);
        
        if (classDefinition != null)
        {
          SetBandColor(classDefinition);
          SetBandDoodle(classDefinition);
        }
      }
    }

    private void SetBandColor(CarClassDefinition classDefinition)
    {
      band1Image.color = classDefinition.accentColor;
      band2Image.color = classDefinition.accentColor;
    }

    private void SetBandDoodle(CarClassDefinition classDefinition)
    {
      // Removes children from the end backwards. It uses DestroyImmediate outside play mode, where
      // Destroy does not work.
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

      if (classDefinition.doodlePrefab != null)
      {
        ClassDoodleElement doodle = Instantiate(classDefinition.doodlePrefab, doodleContainer);
        doodle.SetColor(classDefinition.accentColor);
      }
    }
  }
}
