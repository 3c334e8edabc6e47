/*
 * Serializable pairs that tie a string or an id to a sprite, bool, string, int, transform, game
 * object or audio clip, so they can be filled in from the Unity inspector. List wrappers look up
 * an entry by its string. Each lookup scans the list in order, compares strings exactly and
 * case-sensitively, and returns the first match or null when none matches. Entries after the first
 * with the same key are never returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Template.Helpers
{
    public class HelperClasses
    {
    }

    // Sprite Set class to manage list of sprites contrained in description

    [Serializable]
    public class SpriteSet
    {
        public string description;
        public Sprite sprite;
    }

    [Serializable]
    public class SpriteSetList
    {
        /// <summary>
        /// Initialized so that lookups on a freshly created instance scan an empty list instead of
        /// a null one.
        /// </summary>
        public List<SpriteSet> spriteSets = new List<SpriteSet>();

        public SpriteSet ReturnSpriteSet(string description)
        {
            // Example: with entries "Coin", "Gem" and "Coin", asking for "Coin" returns the first
            // of those entries, and asking for "coin" returns null.
            return spriteSets.Where(item => item.description == description).FirstOrDefault();
        }
    }

    [Serializable]
    public class BoolSet
    {
        public string name;
        public bool value;

        public BoolSet() { }

        /// <summary>
        /// Convenience constructor for building entries in code; the parameterless one above is
        /// kept for serialization.
        /// </summary>
        public BoolSet(string name, bool value)
        {
            this.name = name;
            this.value = value;
        }
    }

    [Serializable]
    public class BoolSetList
    {
        public List<BoolSet> boolSets = new List<BoolSet>();

        public BoolSet ReturnBoolSet(string name)
        {
            // A null result means no entry with that name; callers must check it before reading
            // value.
            return boolSets.Where(item => item.name == name).FirstOrDefault();
        }
    }

    [Serializable]
    public class IDStringSet
    {
        /// <summary>
        /// Plain id and text pair with no lookup wrapper of its own.
        /// </summary>
        public int id;
        public string txt;
    }

    // String set to store a string and string value ie. List<StringSet> can store "FirstName", textEntered;
    [Serializable]
    public class StringSet
    {
        public string description;
        public string value;
    }

    //List of String Sets to access a particular StringSet object
    [Serializable]
    public class StringSets
    {
        public string description;
        public List<StringSet> sets = new List<StringSet>();

        public StringSet ReturnStringSet(string description)
        {
            // The description of the wrapper itself is never used in this search; only entries in
            // sets are compared.
            return sets.Where(item => item.description == description).FirstOrDefault();
        }
    }

    [Serializable]
    public class StringIntSet
    {
        public string name;
        public int value;
    }

    [Serializable]
    public class StringIntSets
    {
        public string description;
        public List<StringIntSet> sets = new List<StringIntSet>();

        public StringIntSet ReturnStringSet(string description)
        {
            // Compares the argument against each entry's name field; the parameter is called
            // description, but there is no description on StringIntSet.
            return sets.Where(item => item.name == description).FirstOrDefault();
        }
    }

    // Transform set to assign a Transform to a string ie. "SpawnPoint", spawnPointTransform
    [Serializable]
    public class TransformSet
    {
        public string description;
        public Transform transform;
    }

    // Transform set to assign a Transform list  to a id (ie level number)
    [Serializable]
    public class TransformListIdSet
    {
        /// <summary>
        /// Every id in ids shares the one transform.
        /// </summary>
        public List<int> ids;
        public Transform transform;
    }

    // List of Game Object Sets
    [Serializable]
    public class GameObjectSetList
    {
        public List<GameObjectSet> gameObjectSets = new List<GameObjectSet>();

        public GameObjectSet ReturnGameObjectSet(string description)
        {
            // First entry whose description matches exactly, or null; the referenced GameObject is
            // returned as assigned, with nothing instantiated.
            return gameObjectSets.Where(item => item.description == description).FirstOrDefault();
        }
    }

    // Returns a GameObject assoicated with a description (ie. SimplePlayer returns playerPrefm , DragnDropPlayer returns another player prefab)
    [Serializable]
    public class GameObjectSet
    {
        public string description;
        public GameObject gameObject;
    }

    // List of Audio Clip Sets
    [Serializable]
    public class AudioClipSetList
    {
        public List<AudioClipSet> items = new List<AudioClipSet>();

        public AudioClipSet ReturnItem(string description)
        {
            // Returns the whole set rather than the clip, so a null check is needed before reading
            // clip.
            return items.Where(item => item.description == description).FirstOrDefault();
        }
    }

    [Serializable]
    public class AudioClipSet
    {
        public string description;
        public AudioClip clip;

        public AudioClipSet() { }

        /// <summary>
        /// Lets sets be built in code as well as in the inspector.
        /// </summary>
        public AudioClipSet(string description, AudioClip clip)
        {
            this.description = description;
            this.clip = clip;
        }
    }

    public class Info
    {
        /// <summary>
        /// A single text field with no lookup or serialization attribute.
        /// </summary>
        public string description;
    }
}
