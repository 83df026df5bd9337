/*
 * Unity asset describing one pacenote type. It holds a persistent id, an inspector weight limited
 * to -5..5, a display name and description, an enum value and an icon sprite. The constructor
 * generates a fresh id for every new instance. CheckForUniqueID gives this asset a new id when
 * another asset loaded from Resources/Pacenotes already uses the same one.
 */
using System.Linq;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.Pacenotes.Configs
{
    [CreateAssetMenu(
        fileName = "PacenoteTypeDefinition",
        menuName = "#DRIVE/Pacenotes/Pacenote Type"
    )]
    public class PacenoteTypeDefinition : ScriptableObject
    {
        /// <summary>
        /// Unity stores enum fields as the entry's numeric position. Inserting or reordering
        /// entries therefore changes which value existing assets refer to.
        /// </summary>
        public enum PacenoteEnum
        {
            //Speed Signs
            Speed30,
            Speed40,
            Speed50,
            Speed60,
            Speed80,
            Speed100,
            //Normal Commands
            And,
            Caution,
            Cut,
            Dip,
            DontCut,
            Into,
            Jump,
            Left1,
            Left2,
            Left3,
            Left4,
            Left5,
            Left6,
            LeftHp,
            LeftSqr,
            Narrow,
            Opens,
            Right1,
            Right2,
            Right3,
            Right4,
            Right5,
            Right6,
            RightHp,
            RightSqr,
            Tightens,
            Wide,
            //Time Signs
            Min30,
            Min60,
            Min90,
            Min120
        }

        [SerializeField]
        private string id;

        /// <summary>
        /// Read-only access to the serialized id. Only the constructor and CheckForUniqueID change
        /// it.
        /// </summary>
        public string ID => id;

        [Range(-5, 5)]
        public int weight;

        public string pacenoteTypeName;

        public string pacenoteTypeDescription;

        public PacenoteEnum pacenoteType;

        public Sprite icon;

        public PacenoteTypeDefinition()
        {
            id = IDFactory.CreateDefinitionId();
        }

        /// <summary>
        /// Compares against every asset in Resources/Pacenotes except this one. On a clash only
        /// this asset's id is replaced, and the new id is not checked again.
        /// </summary>
        private void CheckForUniqueID()
        {
            var other = Resources.LoadAll<PacenoteTypeDefinition>("Pacenotes")
                .FirstOrDefault(p => p.ID == id && p != this);

            if (other == null)
            {
                return;
            }

            id = IDFactory.CreateDefinitionId();
        }
    }
}
