/*
 * Describes one candidate camera view: weight, optional building, position, rotation and zoom. The
 * class also keeps a static list of IScreenshotable sources. Get_RandomOption asks every
 * registered source for an option, drops null sources, null options and zero weights, then picks
 * one at random with chance in proportion to its weight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class ScreenshotOption
    {
        /// <summary> Weights for the kinds of view, passed as the weight. </summary>
        public static class Type { public const int Spacious = 1; }

        public int weight;
        public GridBuilding building;
        public Vector3 position;
        public int rotation;
        public float zoomPercentage;

        public ScreenshotOption(int weight, GridBuilding building, Vector3 position, int rotation, float zoomPercentage)
        {
            this.weight = weight;
            this.building = building;
            this.position = position;
            this.rotation = rotation;
            this.zoomPercentage = zoomPercentage;
        }

        /// <summary>
        /// For views not tied to a building; building stays null.
        /// </summary>
        public ScreenshotOption(int weight, Vector3 position, int rotation, float zoomPercentage)
        {
            this.weight = weight;
            this.building = null;
            this.position = position;
            this.rotation = rotation;
            this.zoomPercentage = zoomPercentage;
        }

        /// <summary>
        /// Shared by all callers; adding does not check for duplicates, so a source added twice is
        /// asked twice.
        /// </summary>
        private static List<IScreenshotable> screenshotables = new List<IScreenshotable>();

        public static void Do_AddScreenshotable(IScreenshotable screenshotable)
        {
            screenshotables.Add(screenshotable);
        }

        /// <summary>
        /// Removes one occurrence; a source that isn't registered is ignored.
        /// </summary>
        public static void Do_RemoveScreenshotable(IScreenshotable screenshotable)
        {
            if (screenshotables.Contains(screenshotable))
            {
                screenshotables.Remove(screenshotable);
            }
        }

        public static ScreenshotOption Get_RandomOption()
        {
            int totalWeight = 0;
            List<ScreenshotOption> options = new List<ScreenshotOption>();

            for (int i = 0; i < screenshotables.Count; i++)
            {
                if (screenshotables[i] != null)
                {
                    ScreenshotOption newOption = screenshotables[i].Get_ScreenshotOption();
                    if (newOption != null)
                    {
                        if (newOption.weight != 0)
                        {
                            options.Add(newOption);
                            totalWeight += newOption.weight;
                        }
                    }
                }
            }

            // With no usable option, an error is logged and null is returned, so callers must
            // handle null.
            if (totalWeight == 0)
            {
                Debug.LogError("No screenshot options");
                return null;
            }

            // Example with weights 1 and 3: total 4, draw 0..3 (upper bound exclusive). A draw of
            // 0 picks the first option; draws 1..3 become 0..2 after subtracting 1 and pick the
            // second.
            int randomWeight = Random.Range(0, totalWeight);
            for (int i = 0; i < options.Count; i++)
            {
                if (randomWeight < options[i].weight)
                {
                    return options[i];
                }
                randomWeight -= options[i].weight;
            }

            Debug.LogError("Incorrect weight calculation");
            return null;
        }
    }
}
