/*
 * Saved track definition asset built from a TrackPath. It snapshots node IDs and positions, copies
 * the pacenotes and checkpoints, and keeps times per car class. The inspector buttons look the
 * stored node IDs up on the current biome spline through
 * MonoBehaviourSingleton<GameplayManager>.Get and build a TrackPath from them. They run pacenote
 * and checkpoint detection on it and pass it to Init with the existing id kept. MakeReversed
 * builds a second, linked definition the same way over the nodes in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Pacenotes.Configs;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Utils;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using GeNa.Core;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace DRIVE.TrackPaths.Configs
{
   [Serializable] 
   public class TrackPathDefinition : ScriptableObject
   {
       [Serializable]
       public class TrackTimes
       {
           public string trackName;
           public ClassType carClassType;

           [SerializeField]
           public List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
           
           /// <summary>
           /// After every add the list is re-sorted ascending by GetScore, so the lowest score
           /// comes first.
           /// </summary>
           public void AddLeaderboardEntry(LeaderboardEntry entry)
           {
             
               this.entries.Add(entry);
               this.entries = this.entries.OrderBy(x => x.GetScore()).ToList();
           }

       }

       public string TrackNameKey
       {
           // Built from the lowercased asset name, so an asset named Forest01 gives
           // track.title.forest01.
           get => $"track.title.{name.ToLower()}";
       }

       public string TrackDescriptionKey
       {
           get => $"track.description.{name.ToLower()}";
       }

       public string id;
       
       public float distance;

       public bool isAvailableInDemo;
       public bool isReversed;
       public TrackPathDefinition reversedPathDefinition;
        public List<TrackPathPacenotes> pacenotes;
       public List<TrackPathNode> nodes;
       
       public List<TrackPathCheckpoint> checkpoints  = new List<TrackPathCheckpoint>();
       public List<TrackPathCheckpoint.CheckpointTime> finalLineTimes= new List<TrackPathCheckpoint.CheckpointTime>();

       public bool saveTimes;

       public TrackPathDefinition(TrackPath trackPath)
       {
           Init(trackPath);
       }

       /// <summary>
       /// The List copy constructors make new lists that hold the same pacenote and checkpoint
       /// objects as trackPath, and they throw if either source list is null. Nodes become
       /// TrackPathNode snapshots. Pass generateNewID false to keep the current id.
       /// </summary>
       public void Init(TrackPath trackPath, bool generateNewID = true)
       {
           if (generateNewID == true)
           {
               id = IDFactory.CreateDefinitionId();
           }
           distance = trackPath.distance;

           pacenotes = new List<TrackPathPacenotes>(trackPath.pacenotes);

           checkpoints = new List<TrackPathCheckpoint>(trackPath.checkpoints);
           
           nodes = new List<TrackPathNode>();
           
           foreach (GeNaNode geNaNode in trackPath.nodes)
           {
               nodes.Add(new TrackPathNode(geNaNode));
           }
       }
       
       [Button]
       public void UpdateNodes()
       {
           List<GeNaNode> foundNodes = new List<GeNaNode>();
           foreach (TrackPathNode trackPathNode in this.nodes)
           {
               foundNodes.Add(MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline.GetNode(trackPathNode.genaNodeId));
           }

           var trackPath = new TrackPath(foundNodes);
           trackPath.distance = GetNodesDistance(trackPath);
           var currentSpline = MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline;

           PacenoteUtils.DetectPacenotes(ref trackPath, ref currentSpline);
           CheckpointUtils.DetectCheckpoints(ref trackPath, ref currentSpline);
           
           this.Init(trackPath, false);
       }
       
       [Button]
       public void UpdatePacenotes()
       {
           List<GeNaNode> foundNodes = new List<GeNaNode>();
           foreach (TrackPathNode trackPathNode in this.nodes)
           {
               foundNodes.Add(MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline.GetNode(trackPathNode.genaNodeId));
           }

           var trackPath = new TrackPath(foundNodes);
           trackPath.distance = GetNodesDistance(trackPath);
           var currentSpline = MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline;

           PacenoteUtils.DetectPacenotes(ref trackPath, ref currentSpline);

           pacenotes = trackPath.pacenotes;
       }

       /// <summary>
       /// At every checkpoint and at the finish line, pads only the entries of the given class that
       /// hold exactly one time. Entries with no times or several times are left alone.
       /// </summary>
       public void AddTimes(ClassType carClass)
       {
           foreach (TrackPathCheckpoint trackPathCheckpoint in checkpoints)
           {
               foreach (var checkpointTime in trackPathCheckpoint.checkpointTimes)
               {
                   if (checkpointTime.times.Count == 1 && checkpointTime.carClassType == carClass)
                   {
                       checkpointTime.AddTimes();
                   }
               }
           }

           foreach (var checkpointTime in finalLineTimes)
           {
               if (checkpointTime.times.Count == 1 && checkpointTime.carClassType == carClass)
               {
                   checkpointTime.AddTimes();
               }
           }
       }
       
       /// <summary>
       /// Makes the track driven the other way: a new definition with its own id over these nodes
       /// in reverse order, authored as SetNodesFromText does, linked as reversedPathDefinition.
       /// </summary>
       [Button(ButtonSizes.Large)]
       [ShowIf("@this.CanMakeReversed()==true")]
       public void MakeReversed()
       {
           reversedPathDefinition = CreateInstance<TrackPathDefinition>();
           reversedPathDefinition.isReversed = true;
           reversedPathDefinition.GenerateNewID();
           // Enumerable.Reverse yields a reversed sequence without reordering this list in place,
           // as List.Reverse would. Nodes 4, 7, 9 give the text 9;7;4.
           reversedPathDefinition.SetNodesFromText(string.Join(";", Enumerable.Reverse(nodes).Select(n => n.genaNodeId)));
       }

       /// <summary>
       /// Hides the MakeReversed button once a reversed copy is linked, or when this definition is
       /// itself reversed.
       /// </summary>
       private bool CanMakeReversed()
       {
           return this.reversedPathDefinition == null && this.isReversed == false;
       }

       private bool IsTrackReversed()
       {
           return this.reversedPathDefinition != null && this.isReversed == true;
       }

       [Button]
       public void CheckClassTimes()
       {
           // ToDictionary throws if two finish line entries share a car class.
           Dictionary<ClassType, TrackPathCheckpoint.CheckpointTime> finalLineTimeClassDictionary = finalLineTimes.ToDictionary(x => x.carClassType);
           
           // Every ClassType value is checked. A class with missing or empty finish line times is
           // logged, and its checkpoints are not compared.
           foreach (ClassType classType in Enum.GetValues(typeof(ClassType)))
           {
               if (finalLineTimeClassDictionary.TryGetValue(classType, out TrackPathCheckpoint.CheckpointTime value) == false || value.times == null || value.times.Count == 0)
               {
                   Debug.LogError($"No final line times of class [{classType}]!!!");
                   continue;
               }

               var validCount = value.times.Count;
               
               foreach (TrackPathCheckpoint trackPathCheckpoint in checkpoints)
               {
                   TrackPathCheckpoint.CheckpointTime foundValue = trackPathCheckpoint.checkpointTimes.FirstOrDefault(x => x.carClassType == classType);

                   // A checkpoint with no entry for this class counts as -1 and never matches. The
                   // error below is logged only when that checkpoint has a times list for the
                   // class.
                   int foundCount = foundValue?.times?.Count ?? -1;
                   
                   if (foundCount != validCount)
                   {
                       
                       if (foundValue?.times is not null)
                       {
                           Debug.LogError($"Wrong number of class times [{classType}] in checkpoint {trackPathCheckpoint.id} ({foundValue.times.Count} vs {validCount})!!!");
                       }
                       
                   }
               }
           }
       }
       
       /// <summary>
       /// Expects node IDs separated by ';'. Empty pieces, as after the trailing ';' that
       /// GetNodesText prints, are skipped; a non-numeric piece makes uint.Parse throw.
       /// </summary>
       [Button(ButtonSizes.Large)]
       public void SetNodesFromText(string nodeText)
       {
           List<GeNaNode> foundNodes = new List<GeNaNode>();
           // ";"[0] is the ';' character, so "12;15;" yields the IDs 12 and 15.
           foreach (var values in nodeText.Split(";"[0], StringSplitOptions.RemoveEmptyEntries))
           {
               uint element = uint.Parse(values);
               // IDs are resolved in text order, and that order becomes the node order of the
               // path.
               foundNodes.Add(MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline.GetNode(element));
           }

           var trackPath = new TrackPath(foundNodes);

           trackPath.distance = GetNodesDistance(trackPath);

           var currentSpline = MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline;
           
           PacenoteUtils.DetectPacenotes(ref trackPath, ref currentSpline);
           CheckpointUtils.DetectCheckpoints(ref trackPath, ref currentSpline);

           // The existing id is kept, so a reversed copy gets its own id from the GenerateNewID
           // call MakeReversed makes beforehand.
           this.Init(trackPath, false);
       }

       [Button(ButtonSizes.Large)]
       public void GetNodesText()
       {
           var result = "";
           foreach (var trackPathNode in this.nodes)
           {
               result += $"{trackPathNode.genaNodeId};";
           }
           Debug.LogError(result);
       }
       
       [Button(ButtonSizes.Large)]
       public void GenerateNewID()
       {
           id = IDFactory.CreateDefinitionId();
       }
       
        /// <summary>
        /// Same sum of straight segment lengths as in TrackPath. Fewer than two nodes give 0.
        /// </summary>
        private float GetNodesDistance(TrackPath trackPath)
        {
            float totalDistance = 0;
            for (int i = 0; i < trackPath.nodes.Count - 1; i++)
            {
                Vector3 start = trackPath.nodes[i].Position;
                Vector3 end = trackPath.nodes[i + 1].Position;
                totalDistance += Vector3.Distance(start, end);
            }

            return totalDistance;
        }

   }
}
