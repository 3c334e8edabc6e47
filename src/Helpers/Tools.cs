/*
 * The template's shared helpers: null-safe string and UI setters, Resources and JSON loading with
 * Newtonsoft, JSON clone and compare, child lists and sibling order, directions, and small platform,
 * input and random checks. Several are called both as Tools.M(x) and as x.M(), so they are
 * extension methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public static class Tools
    {
        static readonly char[] invalidFilenameChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

        // Strings

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string OrDefault(this string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// The name becomes a save file's name, so it must not be empty nor hold a character that a
        /// file name can't have on any platform.
        /// </summary>
        public static bool IsValidFilename(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(invalidFilenameChars) < 0 && !name.Any(char.IsControl);
        }

        /// <summary>
        /// True when currentVersion is the same as or newer than safeVersion, compared number by
        /// number: 1.10 is newer than 1.9.
        /// </summary>
        public static bool IsVersionSafe(string currentVersion, string safeVersion)
        {
            int[] current = VersionNumbers(currentVersion);
            int[] safe = VersionNumbers(safeVersion);

            for (int i = 0; i < Math.Max(current.Length, safe.Length); i++)
            {
                int a = i < current.Length ? current[i] : 0;
                int b = i < safe.Length ? safe[i] : 0;

                if (a != b)
                {
                    return a > b;
                }
            }
            return true;
        }

        static int[] VersionNumbers(string version)
        {
            return (version ?? string.Empty).Split('.').Select(part => int.TryParse(part, out int number) ? number : 0).ToArray();
        }

        // UI setters

        public static void UpdateText(this TextMeshProUGUI textMesh, string text)
        {
            if (textMesh != null)
            {
                textMesh.text = text;
            }
        }

        public static void UpdateSprite(this Image image, Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        public static void UpdateImage(Image image, Sprite sprite)
        {
            UpdateSprite(image, sprite);
        }

        // Resources and JSON

        /// <summary>
        /// The text of the TextAsset at resourcePath, or null when there is none.
        /// </summary>
        public static string LoadResourceTextAsset(string resourcePath, bool debugFilename = false, bool debugContent = false)
        {
            if (debugFilename)
            {
                Debug.Log("Loading resource: " + resourcePath);
            }

            TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);

            if (textAsset == null)
            {
                Debug.LogWarning("Resource not found: " + resourcePath);
                return null;
            }

            if (debugContent)
            {
                Debug.Log(textAsset.text);
            }
            return textAsset.text;
        }

        public static Sprite LoadResourceSprite(string resourcePath)
        {
            return Resources.Load<Sprite>(resourcePath);
        }

        /// <summary>
        /// The model read from the JSON resource at resourcePath; the given dataModel when there is
        /// no such resource.
        /// </summary>
        public static T LoadDataModelFromJsonFile<T>(T dataModel, string resourcePath, bool debugFilename = false, bool debugContent = false)
        {
            return LoadDataModelFromJsonText(dataModel, LoadResourceTextAsset(resourcePath, debugFilename, debugContent));
        }

        /// <summary>
        /// The model read from jsonText (null for the text "null"); the given dataModel when the
        /// text is empty.
        /// </summary>
        public static T LoadDataModelFromJsonText<T>(T dataModel, string jsonText, bool debugFilename = false, bool debugContent = false)
        {
            if (jsonText.IsNullOrEmpty())
            {
                return dataModel;
            }

            T result = JsonConvert.DeserializeObject<T>(jsonText);

            if (debugContent)
            {
                Debug.Log(typeof(T).Name + ":\n" + JsonConvert.SerializeObject(result, Formatting.Indented));
            }
            return result;
        }

        public static T CloneJson<T>(this T source)
        {
            return source == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }

        public static bool IsEqualWith<T1, T2>(T1 a, T2 b)
        {
            return JsonConvert.SerializeObject(a) == JsonConvert.SerializeObject(b);
        }

        // Hierarchy and transforms

        public static List<Transform> ChildList(Transform parent)
        {
            var children = new List<Transform>();

            for (int i = 0; i < parent.childCount; i++)
            {
                children.Add(parent.GetChild(i));
            }
            return children;
        }

        /// <summary>
        /// The T component of each direct child of parent that has one, in sibling order.
        /// </summary>
        public static List<T> ChildListMonoBehaviour<T>(this Transform parent) where T : Component
        {
            return ChildList(parent).Select(child => child.GetComponent<T>()).Where(item => item != null).ToList();
        }

        public static List<T> ReturnChildListMonoBehaviour<T>(this Transform parent) where T : Component
        {
            return ChildListMonoBehaviour<T>(parent);
        }

        public static List<T> ChildListMonoBehaviours<T>(List<Transform> parents) where T : Component
        {
            return parents.SelectMany(parent => ChildListMonoBehaviour<T>(parent)).ToList();
        }

        public static void PositionToParent(this Transform child, Transform parent, float scale = 1f)
        {
            child.SetParent(parent);
            child.localPosition = Vector3.zero;
            child.localScale = Vector3.one * scale;
        }

        public static void ShuffleSiblings(this List<Transform> transforms)
        {
            foreach (Transform item in transforms)
            {
                item.SetSiblingIndex(UnityEngine.Random.Range(0, transforms.Count));
            }
        }

        /// <summary>
        /// The direction, along orientation, in which other lies from self.
        /// </summary>
        public static Direction RelativeDirection(Transform self, Transform other, Orientation orientation)
        {
            Vector3 delta = other.position - self.position;
            return orientation.DirectionFromDelta(orientation == Orientation.horizontal ? delta.x : delta.y);
        }

        /// <summary>
        /// Turns the transform about z so that what faces right faces direction.
        /// </summary>
        public static void RotateByDirection(this Transform transform, Direction direction)
        {
            float angle = direction == Direction.up ? 90 : direction == Direction.left ? 180 : direction == Direction.down ? 270 : 0;
            transform.Rotate(new Vector3(0, 0, angle));
        }

        // Misc

        public static bool RandomBool()
        {
            return UnityEngine.Random.Range(0, 2) == 1;
        }

        public static bool IsOdd(this int value)
        {
            return value % 2 != 0;
        }

        public static bool IsMobilePlatform(RuntimePlatform platform)
        {
            return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        }

        public static bool AnyKeyCodeDown(KeyCode[] keyCodes, bool debugOn)
        {
            foreach (KeyCode keyCode in keyCodes)
            {
                if (Input.GetKeyDown(keyCode))
                {
                    if (debugOn)
                    {
                        Debug.Log("Key down: " + keyCode);
                    }
                    return true;
                }
            }
            return false;
        }

        public static void DebugState<T>(StateFlow stateFlow, string description, T state)
        {
            Debug.Log(description + " " + stateFlow + ": " + state);
        }
    }
}
