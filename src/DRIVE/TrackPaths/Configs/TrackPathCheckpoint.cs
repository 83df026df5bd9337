/*
 * Stores a checkpoint's position and direction on a track, with recorded times split by car class.
 * Each CheckpointTime holds one class's times, and gaps are measured against the smallest stored
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using Sirenix.Utilities;
using UnityEngine;

namespace DRIVE.TrackPaths.Configs
{
    [Serializable]
    public class TrackPathCheckpoint
    {
       [Serializable]
       public class CheckpointTime
       {
           public ClassType carClassType;

           public List<float> times = new List<float>();

           public void AddTime(float time)
           {
               this.times.Add(time);
               // The whole list is sorted after each add, so it is ascending when this returns.
               this.times = this.times.OrderBy(x => x).ToList();
           }

           public float GetGap(float time)
           {
               if (times.IsNullOrEmpty())
               {
                   return 0;
               }

               // Example: with times 60.0 and 62.5, a time of 61 gives a gap of 1.0, and any
               // slower time gives a larger positive gap.
               float bestTime = times.OrderBy(e => e).First();
               return time - bestTime;
           }

           public void AddTimes()
           {
               if (times.Count == 0)
               {
                   return;
               }
               
               // Ten random times are added between the best time minus up to one second and the
               // worst time plus five. A single stored time of 60 gives values of roughly 59 to
               // 65.
               float minExisting =times.Min() - UnityEngine.Random.Range(0f, 1f);
               float maxExisting = times.Max() + 5;
               
               for (int i = 0; i < 10; i++)
               {
                   var randomize = UnityEngine.Random.Range(minExisting, maxExisting);
                   times.Add(randomize);
               }
           }
       }

       public int id;
       
       public Vector3 position;
       public Vector3 forward;
       
       /// <summary>
       /// These flags are not serialized, so they are false again whenever the object is loaded.
       /// </summary>
       [NonSerialized]
       public bool isStartLine;
       [NonSerialized]
       public bool isEndLine;
       
       public List<CheckpointTime> checkpointTimes = new List<CheckpointTime>();

       public float bestTime ;

       public float GetGapTime(ClassType carClass, float time)
       {
           return time - bestTime;
       }
    }
}
