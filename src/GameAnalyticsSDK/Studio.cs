/*
 * Describes a studio by name, ID and game list, and builds display-name arrays for studios or for
 * one studio's games. An array can start with a "-" entry, and each later name gets one more
 * trailing space than the one before it, so equal names still give distinct strings.
 */
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public class Studio
    {
        public Studio(string name, string id, List<Game> games)
        {
            Name = name;
            ID = id;
            Games = games;
        }
        public string Name { get; private set; }
        public string ID { get; private set; }
        public List<Game> Games { get; private set; }

        /// <summary>
        /// With addFirstEmpty, index 0 holds "-" and studio i sits at i+1; a null list gives just {
        /// "-" }. For names "A", "A", "B" the result is "-", "A", "A ", "B  ".
        /// </summary>
        public static string[] GetStudioNames(List<Studio> studios, bool addFirstEmpty = true)
        {
            if (studios == null)
            {
                return new string[1] { "-" };
            }

            if (addFirstEmpty)
            {
                var arr = new string[studios.Count + 1];
                arr[0] = "-";
                string add = "";
                for (int i = 0; i < studios.Count; i++)
                {
                    arr[i + 1] = studios[i].Name + add;
                    add += " ";
                }

                return arr;
            }
            else
            {
                var arr = new string[studios.Count];
                string add = "";
                for (int i = 0; i < studios.Count; i++)
                {
                    arr[i] = studios[i].Name + add;
                    add += " ";
                }

                return arr;
            }
        }
        /// <summary>
        /// index must lie within studios. The same "-" head and trailing-space rule apply, so games
        /// "X", "X" give "-", "X", "X ".
        /// </summary>
        public static string[] GetGameNames(int index, List<Studio> studios)
        {
            if (studios == null || studios[index].Games == null)
            {
                return new string[1] { "-" };
            }
            var arr = new string[studios[index].Games.Count + 1];
            arr[0] = "-";
            string add = "";
            for (int i = 0; i < studios[index].Games.Count; i++)
            {
                arr[i + 1] = studios[index].Games[i].Name + add;
                add += " ";
            }

            return arr;
        }
    }
}
