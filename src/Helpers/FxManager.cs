/*
 * Runs at most one effect at a time, chosen from named configurations. PlayFx looks up an
 * FxItem.Settings by description and sets isAnimating. After fxStartDelay it creates an item,
 * parents and scales it, resolves its tween sets and starts it. The item calls FxCompleted when
 * done, which clears isAnimating. ClearFx destroys all items and bumps clearCount so that a
 * pending start is dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using UniRx;
using System;
using System.Globalization;

namespace Template.Helpers
{
    public class FxManager : MonoBehaviour
    {
        public Transform itemParent;
        [HideInInspector]
        public List<FxItem> fxItems = new List<FxItem>();
        public Settings settings = new Settings();
        /// <summary>
        /// Set as soon as a play is accepted, before the start delay, so calls made during that
        /// delay are also refused.
        /// </summary>
        public bool isAnimating;
        Action tweening;
        /// <summary>
        /// Bumped by ClearFx. PlayComboSeq compares it with the value it saw before its wait; for
        /// example, 2 before and 3 after means a clear happened in between.
        /// </summary>
        int clearCount;
        AudioManager audioManager;
        FxItem.Factory fxItemFactory;

        [Inject]
        public void Construct(Settings settings, AudioManager audioManager, FxItem.Factory fxItemFactory)
        {
            this.settings = settings;
            this.audioManager = audioManager;
            this.fxItemFactory = fxItemFactory;
        }
        void Awake()
        {
            CheckReferences();
        }
        public void PlayFx(string description)
        {
            var fxItemSettings = settings.ReturnFxSet(description);
            if (fxItemSettings != null)
            {
                if (!isAnimating)
                {
                    isAnimating = true;
                    // The sequence runs on UniRx's MainThreadDispatcher instead of this component,
                    // so disabling this component does not stop it.
                    MainThreadDispatcher.StartCoroutine(PlayComboSeq(settings.fxStartDelay, fxItemSettings));
                }
                else
                {
                    Debug.Log("Fx currently animating, cannot play FxSet " + description);
                }
            }
            else
            {
                Debug.LogWarning("FxSet: " + description + " not found");
            }
        }
        IEnumerator PlayComboSeq(float delay, FxItem.Settings fxItemSettings)
        {
            int clearsBefore = clearCount;
            yield return new WaitForSeconds(delay);
            // A ClearFx during the delay cancels this effect.
            if (clearsBefore != clearCount) yield break;
            var fxItem = fxItemFactory.Create();
            fxItems.Add(fxItem);
            fxItem.transform.SetParent(itemParent);
            // sizeModifier scales the item uniformly; a value of 0 collapses it to nothing.
            fxItem.transform.localScale = Vector3.one * settings.sizeModifier;
            fxItem.transform.localPosition = Vector3.zero;
            // Init must come before SetTweenSets, Clear and ShowFx, since ShowFx reads the
            // settings and defaults that Init stores.
            fxItem.Init(this, fxItemSettings, settings.defaultItemContent, settings.defaultItemTimerSettings);
            fxItem.SetTweenSets(settings.ReturnTweenSetList(fxItemSettings.textTweenSets), settings.ReturnTweenSetList(fxItemSettings.particleTweenSets), settings.ReturnTweenSetList(fxItemSettings.imageTweenSets));
            fxItem.Clear();
            fxItem.ShowFx();
        }
        /// <summary>
        /// Clears isAnimating even if the item is no longer listed, for example after ClearFx has
        /// already removed it.
        /// </summary>
        public void FxCompleted(FxItem fxItem, bool destroy = true)
        {
            if (fxItems.Contains(fxItem))
            {
                fxItems.Remove(fxItem);
            }
            isAnimating = false;
            if (destroy)
            {
                fxItem.FxDestroy();
            }
        }
        public void ClearFx()
        {
            foreach (var fxItem in fxItems)
            {
                // Skips items already destroyed, which Unity reports as null.
                if (fxItem != null)
                {
                    fxItem.FxDestroy();
                }
            }
            fxItems.Clear();
            clearCount++;
            isAnimating = false;
        }
        /// <summary>
        /// Does nothing when effect sounds are off. The fade path hands the effect source to
        /// FadeSource with Fade.Out and AudioControl.Stop; otherwise the source stops at once. It
        /// acts on audioManager's effectSource as a whole, not on one clip.
        /// </summary>
        public void StopAudioFx(bool fadeOutSource = false, float fadeOutStep = 3f)
        {
            if (audioManager.soundSettings.effectsOn)
            {
                if (fadeOutSource)
                {
                    audioManager.FadeSource(0f, fadeOutStep, audioManager.effectSource, Fade.Out, AudioControl.Stop);
                }
                else
                {
                    audioManager.effectSource.Stop();
                }
            }
        }
        // HELPER METHODS
        void CheckReferences()
        {
            if (itemParent == null)
            {
                itemParent = transform;
            }
        }
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject fxPrefab;
            public float fxStartDelay;
            public float sizeModifier;
            /// <summary>
            /// Prefix and separator of the inline tween descriptions parsed by CreateNewTweenSet.
            /// </summary>
            public string newTweenStartString;
            public char newTweenSetSeparator;
            public FxItem.Settings.Content defaultItemContent = new FxItem.Settings.Content();
            public FxItem.Settings.TimeSettings defaultItemTimerSettings = new FxItem.Settings.TimeSettings();
            public List<FxItem.Settings> fxSets = new List<FxItem.Settings>();
            public List<TweenSet> tweenSets = new List<TweenSet>();

            public FxItem.Settings ReturnFxSet(string description)
            {
                return fxSets.FirstOrDefault(item => item.description == description);
            }
            public TweenSet ReturnTweenSet(string description)
            {
                return tweenSets.FirstOrDefault(item => item.description == description);
            }
            /// <summary>
            /// Each name yields a fresh copy of the matching configured set, so items can consume
            /// steps without touching tweenSets. A name with no match, or a match with no steps, is
            /// parsed as an inline description; if that also fails, the name is logged and skipped.
            /// Names that Tools.IsNullOrEmpty flags are skipped.
            /// </summary>
            public List<TweenSet> ReturnTweenSetList(List<string> descriptions)
            {
                var tweenSetList = new List<TweenSet>();
                foreach (var tsDesc in descriptions)
                {
                    if (!Tools.IsNullOrEmpty(tsDesc))
                    {
                        // With no match, ReturnTweenSet gives null and the copy constructor yields
                        // an empty set, which sends the name to the inline parse.
                        var newTweenSet = new TweenSet(ReturnTweenSet(tsDesc));
                        if (newTweenSet.steps.Any())
                        {
                            tweenSetList.Add(newTweenSet);
                        }
                        else
                        {
                            newTweenSet = CreateNewTweenSet(tsDesc);
                            if (newTweenSet != null)
                            {
                                tweenSetList.Add(newTweenSet);
                            }
                            else
                            {
                                Debug.LogWarning("TweenSet " + tsDesc + " missing");
                            }
                        }
                    }
                }
                return tweenSetList;
            }
            /// <summary>
            /// Checks for the literal prefix "new" and returns null, not an empty list, for other
            /// descriptions.
            /// </summary>
            public List<TweenSet> CreateTweenSetList(string description)
            {
                var tweenSetList = new List<TweenSet>();
                if (description.StartsWith("new"))
                {
                    var newTweenSet = new TweenSet(CreateNewTweenSet(description));
                    if (newTweenSet != null)
                    {
                        tweenSetList.Add(newTweenSet);
                    }
                    else
                    {
                        Debug.LogWarning("Cannot create new TweenSet: " + newTweenSet.description);
                    }
                    return tweenSetList;
                }
                return null;
            }
            /// <summary>
            /// Example with separator '_' and start string "new": "new_scale_0.5_1_1_1" splits into
            /// six parts and gives a set named scale with one step of duration 0.5 and parameters
            /// [1, 1, 1]. The description needs at least three parts, and float.Parse throws on any
            /// part that is not a number in invariant format.
            /// </summary>
            public TweenSet CreateNewTweenSet(string description)
            {
                // Create new
                var set = description.Split(newTweenSetSeparator);
                if (set.Any() && set[0] == newTweenStartString)
                {
                    var paramCounnt = set.Length - 3;
                    float[] parameters = new float[paramCounnt];
                    for (var i = 0; i < paramCounnt; i++)
                    {
                        // index: 0 = "new", 1 = "name/desc" 2 = "duration" so parameters can start at 3
                        parameters[i] = float.Parse(set[3 + i], CultureInfo.InvariantCulture);
                    }
                    // The step takes the set name as its description, and that name is what
                    // FxItem.PlayTweenStep switches on.
                    return new TweenSet(set[1], new List<TweenStep> { new TweenStep(set[1], float.Parse(set[2], CultureInfo.InvariantCulture), parameters) });
                }
                Debug.LogWarning("Cannot create new tweenSet: " + (set.Length > 1 ? set[1] : description));
                return null;
            }
        }
    }
}
