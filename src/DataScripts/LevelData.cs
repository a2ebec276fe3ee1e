/*
 * Generates a list of levels, each an ordered list of stage indices into
 * GamePlayManager.Instance.stages, and returns them by id. CreateLevelData gives each level a
 * target length that grows with its index. It fills the level with randomly drawn stages from
 * GetNewStageIdForLevel, which keeps consecutive turns from repeating a direction. It then makes
 * sure stage i appears in level i when such a stage exists. GetLevelData wraps ids past the end
 * back onto the stored list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DataScripts
{
    [CreateAssetMenu(fileName = "LevelData", menuName = "Level/CreateData", order = 1)]
    public class LevelData : ScriptableObject
    {
        public List<Level> levels;

        public void CreateLevelData(int levelCount)
        {
            levels = new List<Level>();

            for (var i = 0; i < levelCount; i++)
            {
                var obstacleIds = new List<int>();

                var lastStageDirection = StageScript.StageDirection.Straight;

                var currentLengthOfLevel = 0f;
                var currentStageCount = 0;

                // The target grows by 2 per level and is capped at 50: with a base of 20, level 3
                // aims for 26 and level 20 for 50.
                var destLengthOfLevel = Mathf.Clamp(
                    GamePlayManager.Instance.lengthOfLevel + i * 2,
                    GamePlayManager.Instance.lengthOfLevel,
                    50f);

                void AddStageUntilLevelLengthCompleted()
                {
                    // Stops at the target length or after five stages, whichever comes first, so a
                    // level can end short of its target.
                    while (currentLengthOfLevel < destLengthOfLevel && currentStageCount < 5)
                    {
                        var newObstacleId = GetNewStageIdForLevel(ref lastStageDirection);
                        obstacleIds.Add(newObstacleId);

                        var stageLength = GamePlayManager.Instance.stages[newObstacleId].StageLength;
                        currentLengthOfLevel += stageLength;
                        currentStageCount++;

                        Debug.Log($"Stage {newObstacleId} added to level with length of {stageLength}");
                    }
                }

                void ReplaceStageWithRandomOne(int newObstacleId)
                {
                    // The removed stage's length is subtracted and the new one's added, so
                    // currentLengthOfLevel stays the sum of the level's stages.
                    var removeIndex = Random.Range(0, obstacleIds.Count - 1);
                    var removeLength = GamePlayManager.Instance.stages[obstacleIds[removeIndex]].StageLength;
                    currentLengthOfLevel -= removeLength;

                    Debug.Log($"Stage {newObstacleId} not found on this level and replaced with stage {obstacleIds[removeIndex]} at index {removeIndex}");

                    obstacleIds[removeIndex] = newObstacleId;

                    var newLength = GamePlayManager.Instance.stages[newObstacleId].StageLength;
                    currentLengthOfLevel += newLength;
                }

                Debug.Log($"--------New Level Data Creating--------");

                AddStageUntilLevelLengthCompleted();

                // Each stage index below the stage count is placed in the level with the same id.
                // The top-up afterwards refills length if the swap shortened the level, under the
                // same five-stage cap.
                if (i < GamePlayManager.Instance.stages.Count)
                {
                    if (!obstacleIds.Contains(i))
                    {
                        ReplaceStageWithRandomOne(i);
                        AddStageUntilLevelLengthCompleted();
                    }
                }

                levels.Add(new Level
                {
                    levelId = i,
                    obstacleIds = obstacleIds
                });

                Debug.Log("\n --------END OF LEVEL--------");
            }
        }

        private int GetNewStageIdForLevel(ref StageScript.StageDirection lastStageDirection)
        {
            int newStageId;
            StageScript.StageDirection newStageDirection;
            var stages = GamePlayManager.Instance.stages;

            // Redraws while the pick is a turn in the same direction as the last recorded turn;
            // Straight stages are always accepted.
            do
            {
                newStageId = Random.Range(0, stages.Count);
                newStageDirection = stages[newStageId].stageDirection;
            } while (newStageDirection != StageScript.StageDirection.Straight && lastStageDirection == newStageDirection);
            
            // Only turns update the remembered direction, so in a Left, Straight, Left sequence
            // the second Left is still rejected.
            if(newStageDirection != StageScript.StageDirection.Straight)
                lastStageDirection = newStageDirection;

            return newStageId;
        }

        public Level GetLevelData(int levelId)
        {
            // Ids wrap with modulo: with 3 levels, id 7 gives level 1.
            return levels[levelId % levels.Count];
        }
    }
}
