/*
 * Builds a pool of letters from a JSON list of letter percentages, repeating each letter in
 * proportion to its percentage, then draws uniformly from that pool so frequent letters come up
 * more often. The list and the pool are static and shared by all callers. RandomCharacter loads
 * the default resource the first time it is used when nothing has been loaded yet.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    public static class CharacterGenerator
    {
        public static List<CharacterPercentage> characterPercentageList;
        public static List<char> characterPool;

        public static void InitPerecntages(bool debug)
        {
            InitPercentages("Text/character_percentages", debug);
        }

        public static void InitPercentages(string filePath, bool debug)
        {
            // Logging in the resource loader is always off here; only this method's own log
            // follows the debug flag.
            string txt = Tools.LoadResourceTextAsset(filePath, false);
            if (string.IsNullOrEmpty(txt) == false)
            {
                if (debug) Debug.Log("Loaded character percentages json:\n" + txt);
                characterPercentageList = JsonConvert.DeserializeObject<List<CharacterPercentage>>(txt);
                if (characterPercentageList != null)
                {
                    float[] customLetterFrequencies = characterPercentageList.Select(p => p.percentage).ToArray();
                    int[] charactersToRandomize = new int[characterPercentageList.Count];
                    for (int i = 0; i < characterPercentageList.Count; i++)
                        charactersToRandomize[i] = (int)(Mathf.Round(customLetterFrequencies[i] * 10));
                    // The pool is rebuilt from scratch on each load, so loading again replaces the
                    // letters instead of adding to them.
                    characterPool = new List<char>();

                    for (int i = 0; i < characterPercentageList.Count; i++)
                        for (int j = 0; j < charactersToRandomize[i]; j++)
                            characterPool.Add(characterPercentageList[i].character);
                }
                else { Debug.LogWarning("Error loading json to Character Percentage List"); }
            }
            else { Debug.LogWarning(filePath + " not found"); }
        }

        public static char RandomCharacter()
        {
            // Loading is retried on every call while the list is still null or empty, for example
            // when the resource is missing.
            if (characterPercentageList == null || characterPercentageList.Any() == false)
            {
                InitPerecntages(false);
            }
            // The int overload of Random.Range excludes its upper bound, so the index stays below
            // the pool count. A space is returned when no pool was ever built.
            return (characterPool != null) ? characterPool[Random.Range(0, characterPool.Count)] : ' ';
        }

        public static List<char> ReturnCharacterList()
        {
            // Reads characterPercentageList without loading it, so a load must have happened
            // first; the letters come back in file order.
            return characterPercentageList.Select(item => item.character).ToList();
        }

        public class CharacterPercentage
        {
            public char character;
            public float percentage;
            /// <summary>
            /// Read from the JSON, but only percentage decides how many copies enter the pool.
            /// </summary>
            public float proportion;

            public CharacterPercentage() { }

            public CharacterPercentage(char letter, float percentage, float proportion)
            {
                this.character = letter;
                this.percentage = percentage;
                this.proportion = proportion;
            }
        }
    }
}
