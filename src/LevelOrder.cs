/*
 * Maps a level number to a scene. Numbers inside the Levels list return that entry. Later numbers
 * cycle through only the repeatable levels, in an order shuffled within two chunks, and boss
 * levels wrap around their own list.
 */
using GarnoNo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Reorderable_Scene : ReorderableList<SceneField> { }

/// <summary>
/// Holds the order of Levels.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Level Order")]
public class LevelOrder : ScriptableObject
{
    public Reorderable_Scene Levels;
    public Reorderable_Scene BossLevels;

    public SceneField GetLevel(int number)
    {
        if (number >= Levels.List.Count)
        { // Infinite level logic
            number -= Levels.List.Count;

            // Constructing an order for repeatebale levels
            List<SceneField> repeatableLevels = Levels.List.Where(p => p.CanRepeat).ToList();

            List<SceneField> orderedLevels = new List<SceneField>();

            int chunkCount = 2;
            // e.g. 7 repeatable levels give chunkSize 3 and rest 1: chunks of 3 and 4.
            int chunkSize = repeatableLevels.Count / chunkCount;
            int rest = repeatableLevels.Count % chunkCount;

            // The seed changes once per pass over the repeatable levels. With 20 levels, 6 of them
            // repeatable, number 33 becomes 13: 13 / 6 gives seed 2, and index 13 % 6 = 1 is
            // picked below. At least one level must be repeatable.
            UnityEngine.Random.seed = number / repeatableLevels.Count;

            for (int j = 0; j < chunkCount; j++)
            {
                List<SceneField> chunk = repeatableLevels.GetRange(j * chunkSize, chunkSize + (j == chunkCount - 1 ? rest : 0));
                chunk.Shuffle();

                orderedLevels.AddRange(chunk);
            }

            UnityEngine.Random.seed = Environment.TickCount;

            return orderedLevels.ElementAt(number % orderedLevels.Count);
        }
        else
        {
            return Levels[number];
        }
    }

    public SceneField GetBossLevel(int number)
    {
        // Wraps around the list: 3 boss levels and number 7 give index 1.
        int index = number % BossLevels.List.Count;
        return BossLevels[index];
    }
}
