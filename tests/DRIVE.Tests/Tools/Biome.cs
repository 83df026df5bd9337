using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups;
using DRIVE.Pacenotes.Configs;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths;
using GeNa.Core;
using UnityEngine;
using UnityEngine.StandIn;

namespace DRIVE.Tests.Tools
{
    /// <summary>
    /// A biome scene open in the editor, as the track tools read it: its road network (the GeNa
    /// spline that TrackPathHelper points at) and the GameplayManager holding the game's resources
    /// (one pacenote type of each kind) and the TrackPathController.
    /// </summary>
    internal sealed class Biome : IDisposable
    {
        public readonly Spline Roads;
        public readonly GameResources Resources;
        private readonly List<string> errors = new List<string>();
        private readonly Application.LogCallback onLog;

        public Biome()
        {
            EditorStandIn.EnterEditMode();
            onLog = (message, _, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) errors.Add(message);
            };
            Application.logMessageReceived += onLog;

            Roads = new GameObject("Roads").AddComponent<Spline>();
            var helper = new GameObject("TrackPathHelper").AddComponent<TrackPathHelper>();
            EditorStandIn.SetField(helper, "roadSpline", Roads);

            Resources = ScriptableObject.CreateInstance<GameResources>();
            Resources.pacenotes = Enum.GetValues(typeof(PacenoteTypeDefinition.PacenoteEnum))
                .Cast<PacenoteTypeDefinition.PacenoteEnum>()
                .Select(type =>
                {
                    var pacenote = ScriptableObject.CreateInstance<PacenoteTypeDefinition>();
                    Inspector.Fill(pacenote);
                    pacenote.name = type.ToString();
                    pacenote.pacenoteType = type;
                    pacenote.pacenoteTypeName = type.ToString();
                    return pacenote;
                }).ToList();

            var manager = new GameObject("GameplayManager").AddComponent<GameplayManager>();
            manager.resources = Resources;
            manager.trackPathController = new GameObject("TrackPathController").AddComponent<TrackPathController>();
        }

        public void Dispose() => Application.logMessageReceived -= onLog;

        /// <summary>Errors logged since the biome was made.</summary>
        public IReadOnlyList<string> Errors => errors;

        /// <summary>A road through these points (x, z pairs), joined to the nodes already at a
        /// point; gives its nodes.</summary>
        public GeNaNode[] Road(params float[] xz)
        {
            var nodes = new GeNaNode[xz.Length / 2];
            for (var i = 0; i < nodes.Length; i++)
            {
                var position = new Vector3(xz[2 * i], 0f, xz[2 * i + 1]);
                nodes[i] = Roads.Nodes.FirstOrDefault(n => n.Position == position) ?? Roads.CreateNewNode(position);
                if (i > 0) Roads.AddCurve(nodes[i - 1], nodes[i]);
            }
            return nodes;
        }

        /// <summary>The nodes' ids as the designer types them: "1;2;3".</summary>
        public static string Ids(IEnumerable<GeNaNode> nodes) => string.Join(";", nodes.Select(n => n.ID));
    }
}
