/*
 * Marks a pacenote spot on a track with its position, direction, angle, intersection flag and an
 * ordered list of pacenote types to call there. Toggling a type keeps an And connector between
 * types. GetConfigName joins the type names and leaves the connectors out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Pacenotes.Configs;
using DRIVE.Rally.Managers;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.TrackPaths.Configs
{
    [Serializable]
    public class TrackPathPacenotes
    {
        public void TurnDip()
        {
            TurnOnOffPacenoteDefinition(PacenoteTypeDefinition.PacenoteEnum.Dip);
        }
        
        public void TurnJump()
        {
            TurnOnOffPacenoteDefinition(PacenoteTypeDefinition.PacenoteEnum.Jump);
        }

        public void TurnPacenote(PacenoteTypeDefinition.PacenoteEnum type)
        {
            TurnOnOffPacenoteDefinition(type);
        }

        /// <summary>
        /// Types and connectors are taken from GameplayManager's resources list. Removing a type
        /// also removes one And if other entries remain, and adding a type appends And first when
        /// the list is not empty. Example: [Dip] with Jump toggled gives [Dip, And, Jump]; toggling
        /// Dip then gives [And, Jump] and finally [Jump].
        /// </summary>
        public void TurnOnOffPacenoteDefinition(PacenoteTypeDefinition.PacenoteEnum type)
        {
            var p = pacenoteTypeDefinition
                .FirstOrDefault(p => p.pacenoteType == type);

            if (p != null)
            {
                pacenoteTypeDefinition.Remove(p);
                if (pacenoteTypeDefinition.Count > 0)
                {
                    p = MonoBehaviourSingleton<GameplayManager>.Get.resources.pacenotes
                        .FirstOrDefault(p => p.pacenoteType == PacenoteTypeDefinition.PacenoteEnum.And);
                    pacenoteTypeDefinition.Remove(p);
                }
            }
            else
            {
                if (pacenoteTypeDefinition.Count > 0)
                {
                    p = MonoBehaviourSingleton<GameplayManager>.Get.resources.pacenotes
                        .FirstOrDefault(p => p.pacenoteType == PacenoteTypeDefinition.PacenoteEnum.And);
                    pacenoteTypeDefinition.Add(p);
                }
                
                p = MonoBehaviourSingleton<GameplayManager>.Get.resources.pacenotes
                    .FirstOrDefault(p => p.pacenoteType == type);
                pacenoteTypeDefinition.Add(p);
            }
        }

        public int id;

        public Vector3 position;
        public Vector3 forward;
        public float angle;
        public bool isIntersection;
        public int requiredLevel;

        public bool visible;

        public List<PacenoteTypeDefinition> pacenoteTypeDefinition = new List<PacenoteTypeDefinition>();
        public string GetConfigName
        {
            get
            {
                // Example: [Dip, And, Jump] gives the Dip and Jump names joined by " + ", followed
                // by the intersection marker when isIntersection is set. An empty list gives "-".
                if (pacenoteTypeDefinition.Count > 0)
                {
                    var final = "";
                    var intersection = "";
                    
                    final = string.Join(
                        " + ", pacenoteTypeDefinition.Where(p => 
                                p.pacenoteType != PacenoteTypeDefinition.PacenoteEnum.And)
                            .Select(p => p.pacenoteTypeName));
                     intersection = isIntersection ? $"     -      intersection: TRUE" : "";

                     return $"{final}{intersection}";
                }
                else
                {
                    return "-";
                }
            }
        }

    }
}
