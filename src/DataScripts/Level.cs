using System;
using System.Collections.Generic;

namespace DataScripts
{
    /// <summary>
    /// One generated level: the ids of its obstacle stages in GamePlayManager.stages, in order.
    /// </summary>
    [Serializable]
    public class Level
    {
        public int levelId;
        public List<int> obstacleIds;
    }
}
