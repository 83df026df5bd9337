/*
 * Collects paths whose lengths round up to the same whole kilometre. The id is that kilometre
 * count, taken from the first path, so 2300 m gives 3.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRIVE.TrackPaths.Configs
{
    [Serializable]
    public class TrackPathGroup
    {
        /// <summary>
        /// Shows the first path's length rounded up to whole kilometres, in metres, so 2300 gives
        /// 3000m.
        /// </summary>
        public string PathGroupTitle => $"Up to: {(this.paths.Count == 0 ? "?" : $"{Mathf.CeilToInt(this.paths[0].distance / 1000) * 1000}")}m - Paths: {this.paths.Count}";
        
        public int id;
        public List<TrackPath> paths;
        
        public TrackPathGroup(TrackPath trackPath)
        {
            paths = new List<TrackPath>() {trackPath};
            this.id = Mathf.CeilToInt(paths[0].distance / 1000);
        }

        // Method to add a new path to the group
        public void AddPath(TrackPath trackPath)
        {
            if (paths == null) 
                paths = new List<TrackPath>();
            paths.Add(trackPath);
        }
    }
}
