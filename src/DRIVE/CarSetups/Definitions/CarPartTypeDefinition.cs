/*
 * Describes a category of car part: its display text, its icon and the camera preview position
 * used for it.
 */
using DRIVE.CarSetups.Core;
using DRIVE.Utils;
using UnityEngine;
using IDFactory = DRIVE.Utils.IDFactory;

namespace DRIVE.CarSetups.Definitions
{
    [CreateAssetMenu(fileName = nameof(CarPartTypeDefinition), menuName = "#DRIVE/CarSetup/Car Part Type")]
    public class CarPartTypeDefinition : ScriptableObject
    {
        [SerializeField]
        private string id;

        public string ID => id;
        
        public string partTypeName;
        public string partTypeDescription;
        public CarPartType carPartType;
        public Sprite icon;
        public CarPreviewCameraPositionType previewType;

        /// <summary>
        /// Generates an ID on construction; Unity replaces it with the serialized ID when the asset
        /// loads.
        /// </summary>
        public CarPartTypeDefinition()
        {
            id = IDFactory.CreateDefinitionId();
        }

        private void CheckForUniqueID()
        {
        }
    }
}
