/*
 * Extension helpers that pick a random or last item from a list and shuffle it in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts.Extentions
{
    public static class ListExtentions
    {
        public static T RandomItem<T>(this List<T> list)
        {
            // Throws on an empty list, since index 0 is then read.
            return list[Random.Range(0, list.Count)];
        }

        //List Extensions
        public static T LastItem<T>(this List<T> list)
        {
            return list[list.Count - 1];
        }
        
        /// <summary>
        /// Fisher–Yates shuffle in place. The returned list gives, for each new position, the
        /// item's original index: [a,b,c] shuffled to [c,a,b] returns [2,0,1].
        /// </summary>
        public static List<int> Shuffle<T>(this IList<T> list)
        {
            var indexList = new List<int>();
            var n = list.Count;

            for (var i = 0; i < list.Count; i++)
            {
                indexList.Add(i);
            }

            while (n > 1)
            {
                n--;
                var i = Random.Range(0, n + 1);

                var value = list[i];
                list[i] = list[n];
                list[n] = value;
                
                var index = indexList[n];
                indexList[n] = indexList[i];
                indexList[i] = index;
            }
            
            return indexList;
        }
    }
}
