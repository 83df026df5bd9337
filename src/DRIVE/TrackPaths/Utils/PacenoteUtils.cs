/*
 * Builds a track path's pacenotes from its geometry. The curves joining consecutive nodes are
 * sampled about every 5 units into one point list, and the signed heading change across eight
 * samples picks a turn pacenote. A second pass drops notes crowded within 20 samples of the last
 * kept one, preferring the sharper of two same-direction turns, and a last pass adds hidden speed
 * pacenotes for straight runs. Pacenote definitions are looked up in the GameplayManager
 * singleton's resources.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups;
using DRIVE.Pacenotes.Configs;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths;
using DRIVE.TrackPaths.Configs;
using DRIVE.Utils;
using GeNa.Core;
using UnityEngine;
using PacenoteEnum = DRIVE.Pacenotes.Configs.PacenoteTypeDefinition.PacenoteEnum;

namespace DRIVE.TrackPaths.Utils
{
    public static class PacenoteUtils
    {
        public static void DetectPacenotes(ref TrackPath trackPath, ref Spline spline)
        {
            // The list is reset up front, so an early return on disconnected nodes leaves it
            // empty.
            trackPath.pacenotes = new List<TrackPathPacenotes>();
            List<GeNaNode> nodes = trackPath.nodes;
            // With this at 0, the spacing counter below never turns positive, so after a note only
            // the index bounds cause samples to be skipped.
            int pacenotesDistance = 0;

            var calculateDistance = 0;
            var totalDistance = pacenotesDistance;

            List<Vector3> points = new List<Vector3>();
            for (int i = 0; i < nodes.Count - 1; i++)
            {
                // A curve in either direction counts as joining the pair, but sampling below
                // always runs from nodes[i] to nodes[i + 1].
                GeNaCurve curve = spline.Curves.FirstOrDefault(c =>
                    c.StartNode.ID == nodes[i].ID && c.EndNode.ID == nodes[i + 1].ID);
                if (curve == null)
                    curve = spline.Curves.FirstOrDefault(c =>
                        c.StartNode.ID == nodes[i + 1].ID && c.EndNode.ID == nodes[i].ID);
                if (curve == null)
                {
                    Debug.LogError(
                        $"Node {nodes[i].ID} and {nodes[i + 1].ID} are not connected!!! Check the nodes list and their order.");
                    return;
                }

                // This is the step in normalized curve units that equals 5 units of length, e.g. a
                // 100-unit curve steps by 0.05 and gives samples at 0, 0.05 … 0.95.
                float normalizedSpeedLengthScale = 5f / curve.Length;
                float globalFactor = 0f;
                while (globalFactor < 1f)
                {
                    // Skips a sample with less than 2.5 units left, since the next curve starts
                    // with its own sample at factor 0. Example: length 12 steps by 0.4167; the
                    // sample at 0.8333 has 2 units left and is dropped.
                    if (!(curve.Length * (1f - globalFactor) < 2.50f))
                    {
                        GeNaSample c = (TrackPathUtils.GetSample(ref spline, nodes[i].ID, nodes[i + 1].ID, globalFactor));
                        points.Add(c.Location);
                    }
                    globalFactor += normalizedSpeedLengthScale;
                }
            }

            var pacenotes = new List<TrackPathPacenotes>();

            for (int i = 0; i < points.Count; i++)
            {
                // The first 20 and last 9 samples are skipped so that indices i - 18 and i + 4
                // stay in range.
                if (calculateDistance > 0 || i < 20 || i > points.Count - 10)
                {
                    calculateDistance--;
                    continue;
                }

                var pacenote = new List<PacenoteTypeDefinition>();
                float turnForAngle = 0f;
                bool isHp = false;

                // This is the signed heading change at sample i, measured from four samples back
                // to four ahead, about 20 units each way; positive is a right turn and negative a
                // left.
                turnForAngle = GetAngle(points[i - 4], points[i], points[i + 4]);


                float yPos1 = points[i - 4].y;
                float yPos2 = points[i].y;
                float yPos3 = points[i + 4].y;

                float diff1 = Mathf.Abs(yPos2 - yPos1);
                float diff2 = Mathf.Abs(yPos2 - yPos3);

                isHp = yPos2 < yPos1 && diff1 > 0.2f && yPos2 < yPos3 && diff2 > 0.2f;
                bool isLp = yPos2 > yPos1 && diff1 > 0.2f && yPos2 > yPos3 && diff2 > 0.2f;

                // Angles smaller than 10° either way give no definition and so no note.
                if (turnForAngle != 0)
                {
                    PacenoteTypeDefinition d = GetPacenoteTurnAngleDefinition(turnForAngle);
                    if (d != null)
                        pacenote.Add(d);
                }

                Vector3 dir = Vector3.zero;
                // The note is placed 18 samples (about 90 units) before the detection point and
                // faces along the two samples after that.
                int start = i - 18;
                dir = points[start + 2] - points[start];

                if (pacenote.Count > 0)
                {
                    // The level alternates with the running note count: counts 0–9 give 0, 9, 2,
                    // 7, 4, 5, 6, 3, 8, 1, and then the pattern repeats.
                    int requiredLevel = pacenotes.Count % 10;
                    if (requiredLevel % 2 != 0) requiredLevel = 10 - requiredLevel;

                    // Ids are sample indices, one per note, and they drive the spacing and removal
                    // passes below.
                    TrackPathPacenotes tpp = new TrackPathPacenotes()
                    {
                        id = i,
                        angle = turnForAngle,
                        position = points[start],
                        forward = (dir),
                        pacenoteTypeDefinition = pacenote,
                        visible = true,
                        requiredLevel = requiredLevel,
                        isIntersection = false,
                    };
                    pacenotes.Add(tpp);
                    calculateDistance = pacenotesDistance;
                }
            }

            // previousValue and previousId track the last kept turn note, which later notes are
            // compared against.
            PacenoteEnum? previousValue = null;
            int previousId = -1;

            var toRemove = new List<int>();

            for (int i = 0; i < pacenotes.Count; i++)
            {
                // The first note is always dropped, which leaves the reference unset so the next
                // note becomes it. A note repeating the reference's type within 20 samples is
                // dropped without moving the reference.
                if (i == 0 || (pacenotes[i].pacenoteTypeDefinition[0].pacenoteType == previousValue &&
                               pacenotes[i].id - previousId < 20))
                {
                    toRemove.Add(pacenotes[i].id);
                    continue;
                }

                // For a different type within 20 samples, same-direction turns keep the sharper
                // one, because the arrays list types from gentlest to sharpest.
                if (previousId >= 0 && pacenotes[i].id - previousId < 20)
                {
                    int currentLeftIndex = System.Array.IndexOf(leftTurns, pacenotes[i].pacenoteTypeDefinition[0].pacenoteType);
                    int currentRightIndex = System.Array.IndexOf(rightTurns, pacenotes[i].pacenoteTypeDefinition[0].pacenoteType);

                    int previousLeftIndex = System.Array.IndexOf(leftTurns, previousValue);
                    int previousRightIndex = System.Array.IndexOf(rightTurns, previousValue);

                    if (currentLeftIndex > -1 && previousLeftIndex > -1)
                    {
                        if (previousLeftIndex >= currentLeftIndex)
                        {
                            toRemove.Add(pacenotes[i].id);
                        }
                        else
                        {
                            // The current note is sharper, so the earlier one is marked for
                            // removal and the current one becomes the reference.
                            previousValue = pacenotes[i].pacenoteTypeDefinition[0].pacenoteType;
                            toRemove.Add(previousId);
                            previousId = pacenotes[i].id;
                        }
                    }
                    else if (currentRightIndex > -1 && previousRightIndex > -1)
                    {
                        if (previousRightIndex >= currentRightIndex)
                        {
                            toRemove.Add(pacenotes[i].id);
                        }
                        else
                        {
                            previousValue = pacenotes[i].pacenoteTypeDefinition[0].pacenoteType;
                            toRemove.Add(previousId);
                            previousId = pacenotes[i].id;
                        }
                    }
                    else if (pacenotes[i].id - previousId > 5)
                    {
                        previousValue = pacenotes[i].pacenoteTypeDefinition[0].pacenoteType;
                        previousId = pacenotes[i].id;
                    }
                    else
                    {
                        toRemove.Add(pacenotes[i].id);
                    }
                }
                else
                {
                    previousValue = pacenotes[i].pacenoteTypeDefinition[0].pacenoteType;
                    previousId = pacenotes[i].id;
                }
            }

            foreach (int id in toRemove)
            {
                // Removal by id happens after the pass, so the indices used during the pass stay
                // valid.
                TrackPathPacenotes pacenoteRemove = pacenotes.Find(x => x.id == id);
                pacenotes.Remove(pacenoteRemove);
            }

            int startStraightPosition = 0;
            bool straightFound = false;

            // Straights are a run of samples turning less than 20° either way. When a sharper
            // sample ends the run and it lasted more than 5 samples, a hidden speed note is added;
            // a straight still open at the last sample adds nothing.
            for (int i = 0; i < points.Count; i++)
            {
                // Only i - 4 and i + 4 are read here, so a 10-sample margin is enough.
                if (i < 10 || i > points.Count - 10) continue;
                float turnForAngle = GetAngle(points[i - 4], points[i], points[i + 4]);

                if (Mathf.Abs(turnForAngle) < 20f)
                {
                    if (!straightFound)
                    {
                        straightFound = true;
                        startStraightPosition = i;
                    }
                }
                else
                {
                    if (straightFound)
                    {
                        straightFound = false;
                        int distance = i - startStraightPosition;
                        if (distance > 5)
                        {
                            // The note sits 5 samples before the sample that ended the straight.
                            int start = i - 5;
                            Vector3 dir = (points[start + 2] - points[start]);

                            List<PacenoteTypeDefinition> pacenote = new List<PacenoteTypeDefinition>();
                            // Run length picks the speed: 6–9 samples give Speed30, 10–14 give
                            // Speed50, 15–22 give Speed80, and longer runs give Speed100; e.g. 12
                            // samples, about 60 units, gives Speed50.
                            if (distance < 10)
                                pacenote.Add(GetPacenoteOfType(PacenoteEnum.Speed30));
                            else if (distance < 15)
                                pacenote.Add(GetPacenoteOfType(PacenoteEnum.Speed50));
                            else if (distance < 23)
                                pacenote.Add(GetPacenoteOfType(PacenoteEnum.Speed80));
                            else
                                pacenote.Add(GetPacenoteOfType(PacenoteEnum.Speed100));

                            TrackPathPacenotes tpp = new TrackPathPacenotes()
                            {
                                id = i,
                                angle = turnForAngle,
                                position = points[start],
                                forward = dir,
                                pacenoteTypeDefinition = pacenote,
                                visible = false,
                                requiredLevel = 0,
                                isIntersection = false,
                            };
                            pacenotes.Add(tpp);
                        }
                    }
                }
            }

            // Speed notes are appended after the turn notes rather than merged in sample order.
            trackPath.pacenotes = pacenotes;
        }

        /// <summary>
        /// Returns the heading change at currentWayPoint in degrees on the x/z plane. Headings come
        /// from Atan2(x, z), so 0 points along +z and positive turns toward +x, and the difference
        /// is wrapped when it crosses ±180. Example: headings of 170 then -170 give -340, which is
        /// corrected by +360 to 20.
        /// </summary>
        private static float GetAngle(Vector3 prevWayPoint, Vector3 currentWayPoint, Vector3 nextWayPoint)
        {
            Vector3 fromPreviousToCurrent = currentWayPoint - prevWayPoint;
            Vector3 fromCurrentToNext = nextWayPoint - currentWayPoint;

            float angleFromPreviousToCurr = Mathf.Atan2(fromPreviousToCurrent.x, fromPreviousToCurrent.z) *
                                            Mathf.Rad2Deg;
            float angleFromCurrToNext = Mathf.Atan2(fromCurrentToNext.x, fromCurrentToNext.z) * Mathf.Rad2Deg;

            float angleDiff = angleFromCurrToNext - angleFromPreviousToCurr;
            float absAngleDiff = Mathf.Abs(angleFromCurrToNext - angleFromPreviousToCurr);

            if (angleFromCurrToNext < 0f)
            {
                if (angleFromPreviousToCurr > 0f && absAngleDiff > 180f)
                    angleDiff += 360f;
            }
            else if (angleFromCurrToNext > 0f)
            {
                if (angleFromPreviousToCurr < 0f && absAngleDiff > 180f)
                    angleDiff -= 360f;
            }

            return angleDiff;
        }

        /// <summary>
        /// Ordered from gentlest to sharpest; the filter compares positions in this array.
        /// </summary>
        private static PacenoteEnum[] leftTurns =
        {
            PacenoteEnum.Left3,
            PacenoteEnum.Left2,
            PacenoteEnum.Left1,
            PacenoteEnum.LeftSqr,
            PacenoteEnum.LeftHp
        };

        private static PacenoteEnum[] rightTurns =
        {
            PacenoteEnum.Right3,
            PacenoteEnum.Right2,
            PacenoteEnum.Right1,
            PacenoteEnum.RightSqr,
            PacenoteEnum.RightHp
        };

        /// <summary>
        /// Maps a signed angle to a turn definition. A size under 10 gives null, under 30 the 3
        /// type, under 50 the 2 type, under 80 the 1 type, under 105 Sqr, and anything larger Hp;
        /// negative angles pick left and positive ones right, e.g. -62 gives Left1. Mathf.Sign
        /// returns 1 for 0, so case 0 is never reached and an angle of 0 falls through to null.
        /// </summary>
        private static PacenoteTypeDefinition GetPacenoteTurnAngleDefinition(float angle)
        {
            GameResources gameResources = MonoBehaviourSingleton<GameplayManager>.Get.resources;
            switch (Mathf.Sign(angle))
            {
                case -1:
                    if (Mathf.Abs(angle) < 80)
                    {
                        if (Mathf.Abs(angle) < 30)
                        {
                            if (Mathf.Abs(angle) < 10)
                                break;
                            return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.Left3);
                        }

                        if (Mathf.Abs(angle) < 50)
                            return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.Left2);
                        return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.Left1);
                    }

                    if (Mathf.Abs(angle) < 105)
                        return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.LeftSqr);
                    return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.LeftHp);
                case 0:
                    break;
                case 1:
                    if (Mathf.Abs(angle) < 80)
                    {
                        if (Mathf.Abs(angle) < 30)
                        {
                            if (Mathf.Abs(angle) < 10)
                                break;
                            return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.Right3);
                        }

                        if (Mathf.Abs(angle) < 50)
                            return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.Right2);
                        return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.Right1);
                    }

                    if (Mathf.Abs(angle) < 105)
                        return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.RightSqr);
                    return gameResources.pacenotes.First(p => p.pacenoteType == PacenoteEnum.RightHp);
            }

            return null;
        }

        /// <summary>
        /// First throws InvalidOperationException when the resources hold no definition of the
        /// requested type.
        /// </summary>
        private static PacenoteTypeDefinition GetPacenoteOfType(PacenoteEnum type)
        {
            GameResources gameResources = MonoBehaviourSingleton<GameplayManager>.Get.resources;
            return gameResources.pacenotes.First(p => p.pacenoteType == type);
        }
    }
}
