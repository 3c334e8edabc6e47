/*
 * Plays one timed effect built from a background image, a text message, an optional particle
 * prefab, audio sets and tween sets, all driven by coroutines. FxManager creates the item and
 * calls Init, SetTweenSets, Clear and ShowFx in that order, because the later steps read the
 * settings that Init stores. ShowFx runs a show pass that fades in the image and text, spawns the
 * particle, and starts the audio and tweens. It then schedules a hide pass that fades them out
 * and, after destroyDelay, hands the item back to FxManager for removal.
 */
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using System;
using UnityRandom = UnityEngine.Random;

namespace Template.Helpers
{
    public class FxItem : MonoBehaviour
    {
        public Image backImage;
        public TextMeshProUGUI textMesh;
        /// <summary>
        /// Snapshots of the content's sprite and message, taken in ShowFx; the image, message and
        /// typewriter coroutines read these fields rather than the content itself.
        /// </summary>
        Sprite backImageSprite;
        string messageText;
        Transform currentUiItem;
        int tweenStepCounter; // stepcounter
        public Transform particleParent;
        GameObject particle;
        /// <summary>
        /// Pairs keyed by "text", "particle" and "image". Lookups take the first pair with a
        /// matching key, so pairs added by a second SetTweenSets call are never read.
        /// </summary>
        [NonSerialized]
        public List<KeyValuePair<string, List<TweenSet>>> tweenSets = new List<KeyValuePair<string, List<TweenSet>>>();
        Settings settings;
        AudioManager audioManager;
        FxManager fxManager;

        /// <summary>
        /// Zenject calls this when FxItem.Factory builds the item, so audioManager is set before
        /// any audio set plays.
        /// </summary>
        [Inject]
        public void Construct(AudioManager audioManager)
        {
            this.audioManager = audioManager;
        }
        /// <summary>
        /// The settings object is kept by reference, not copied. When an override flag is off, the
        /// defaults are written into that same object, which is the entry in FxManager's fxSets, so
        /// the copied defaults stay in that entry for later plays.
        /// </summary>
        public void Init(FxManager fxManager, Settings settings, Settings.Content defaultContent, Settings.TimeSettings defaultTimeSettings)
        {
            this.fxManager = fxManager;
            this.settings = settings;
            if (!settings.overrideDefaultContent)
            {
                this.settings.GetDefaultContent(defaultContent);
            }
            if (!settings.overrideDefaultTime)
            {
                this.settings.GetDefaultTimeSettings(defaultTimeSettings);
            }
        }
        /// <summary>
        /// Copies each outer list but shares the TweenSet objects in it. FxManager passes freshly
        /// copied sets, so steps removed later do not touch its configured tweenSets.
        /// </summary>
        public void SetTweenSets(List<TweenSet> textTweenSets, List<TweenSet> particleTweenSets, List<TweenSet> imageTweenSets)
        {
            tweenSets.Add(new KeyValuePair<string, List<TweenSet>>("text", new List<TweenSet>(textTweenSets)));
            tweenSets.Add(new KeyValuePair<string, List<TweenSet>>("particle", new List<TweenSet>(particleTweenSets)));
            tweenSets.Add(new KeyValuePair<string, List<TweenSet>>("image", new List<TweenSet>(imageTweenSets)));
        }
        /// <summary>
        /// Hides the image and empties the text so nothing shows during the start delay.
        /// </summary>
        public void Clear()
        {
            textMesh.text = String.Empty;
            backImage.sprite = null;
            backImage.enabled = false;
        }
        public void ShowFx()
        {
            messageText = settings.content.message;
            backImageSprite = settings.content.backImage;
            if (settings.overrideDefaultContent && settings.content.textMaterial != null)
            {
                textMesh.fontSharedMaterial = settings.content.textMaterial;
            }
            StartCoroutine(ShowFxSeq(settings.timeSettings.startDelay, true));
        }
        /// <summary>
        /// Runs twice per item. The show call (enable true) waits startDelay, starts the parts, and
        /// then starts itself again with enable false and destroy true, waiting totalDuration; that
        /// hide call fades the parts and starts DestroyItemSeq. Example: startDelay 0.5,
        /// totalDuration 3 and destroyDelay 1 give the show at 0.5 s, the hide at 3.5 s and
        /// FxCompleted at 4.5 s, with each part adding its own delay. FxCompleted stops all
        /// coroutines, so a hide part whose delay exceeds destroyDelay never runs.
        /// </summary>
        IEnumerator ShowFxSeq(float startDelay, bool enable, bool destroy = false)
        {
            yield return new WaitForSeconds(startDelay);
            StartCoroutine(ShowBackImageSeq(settings.timeSettings.showBackImageDelay, enable, settings.content.backImage, settings.timeSettings.imageFadeDuration));
            StartCoroutine(ShowMessageSeq(settings.timeSettings.showMessageDelay, enable, settings.content.message, settings.timeSettings.mesageFadeDuration));
            if (enable)
            {
                StartCoroutine(CreateParticleSeq(settings.timeSettings.showParticleDelay, settings.content.particlePrefab));
                PlayAudioClips();
                PlayAnimations();
                StartCoroutine(ShowFxSeq(settings.timeSettings.totalDuration, false, true));
            }
            if (destroy)
            {
                StartCoroutine(DestroyItemSeq(settings.timeSettings.destroyDelay));
            }
        }
        /// <summary>
        /// The image comes from the backImageSprite snapshot. Showing enables the Image only when
        /// there is a sprite; hiding leaves the enabled flag as it is and only fades. The target
        /// alpha is the colour's current alpha when showing and 0 when hiding.
        /// </summary>
        IEnumerator ShowBackImageSeq(float delay, bool enable, Sprite sprite, float fadeSpeed)
        {
            yield return new WaitForSeconds(delay);
            backImage.sprite = backImageSprite;
            if (enable)
            {
                backImage.enabled = backImage.sprite != null;
            }
            backImage.CrossFadeAlphaFixed(enable ? backImage.color.a : 0f, fadeSpeed);
        }
        IEnumerator ShowMessageSeq(float delay, bool enable, string text, float fadeSpeed)
        {
            yield return new WaitForSeconds(delay);
            // With typewriter on, the text starts empty and TypeWriterEffect fills it in. On the
            // hide pass this blanks the message at once, before its fade starts.
            textMesh.text = settings.typeWriteSettings.enable ? String.Empty : messageText;
            if (enable)
            {
                textMesh.enabled = true;
                if (settings.typeWriteSettings.enable)
                {
                    TypeWriterEffect(settings.typeWriteSettings.delay, settings.typeWriteSettings.duration);
                }
            }
            textMesh.CrossFadeAlphaFixed(enable ? textMesh.color.a : 0f, fadeSpeed);
        }
        IEnumerator CreateParticleSeq(float delay, GameObject particlePrefab)
        {
            yield return new WaitForSeconds(delay);
            if (particlePrefab != null)
            {
                particle = Instantiate(particlePrefab, particleParent);
            }
        }
        public void PlayAnimations()
        {
            List<string> itemList = new List<string>
            {
                "text",
                "particle",
                "image"
            };
            foreach (var uiItemString in itemList)
            {
                PlayAnimation(TitleToTransform(uiItemString), ReturnTweenSetList(uiItemString));
            }
        }
        /// <summary>
        /// Each set with at least one step goes alone to PlayTweenStep, so one PlayAnimation call
        /// consumes only the first step of each set.
        /// </summary>
        public void PlayAnimation(Transform uiItem, List<TweenSet> tweenSetList)
        {
            if (uiItem == null || tweenSetList == null)
            {
                return;
            }
            foreach (var tweenSet in tweenSetList)
            {
                if (tweenSet.steps.Any())
                {
                    PlayTweenStep(uiItem, new List<TweenSet> { tweenSet });
                }
            }
        }
        public void PlayTweenStep(Transform uiItem, List<TweenSet> tweenSetList)
        {
            if (tweenSetList == null)
            {
                return;
            }
            foreach (var tweenSet in tweenSetList)
            {
                if (tweenSet == null)
                {
                    return;
                }
                // Removing the step shrinks this set's own list, so a later call would start at
                // the following step. A null set ends the whole loop, and any step description
                // other than the two cases logs a warning naming the set.
                TweenStep activeStep = tweenSet.steps[0];
                tweenSet.steps.RemoveAt(0);
                switch (activeStep.description)
                {
                    case "rotate":
                    break;
                    case "scale":
                    break;
                    default:
                    Debug.LogWarning("TweenSet: " + tweenSet.description + " not exist");
                    break;
                };
            }
        }
        /// <summary>
        /// Spreads the duration evenly over the characters: a 4-character message with duration 2
        /// gets 0.5 s per character. An empty message gives an infinite or NaN interval, but
        /// TypeWriterEffectSeq then adds no characters, because its loop condition already fails.
        /// </summary>
        public void TypeWriterEffect(float startDelay, float duration)
        {
            string fullText = messageText;
            textMesh.text = String.Empty;
            float interDelay = duration / fullText.Length;
            StartCoroutine(TypeWriterEffectSeq(startDelay, interDelay, fullText));
        }
        /// <summary>
        /// Appends one character and then waits. The loop ends once the text equals the full
        /// message or the object goes inactive.
        /// </summary>
        IEnumerator TypeWriterEffectSeq(float startDelay, float interDelay, string fullText)
        {
            yield return new WaitForSeconds(startDelay);
            var charCounter = 0;
            while (gameObject.activeInHierarchy && textMesh != null && textMesh.text != fullText && fullText.Any())
            {
                textMesh.text += fullText[charCounter++];
                yield return new WaitForSeconds(interDelay);
            }
        }
        public void PlayAudioClips()
        {
            foreach (var item in settings.content.audioSets)
            {
                StartCoroutine(PlayAudioSetSeq(item));
            }
        }
        /// <summary>
        /// The do-while plays the clip at least once, even when repeats is 0. Example: repeats 3,
        /// interDelay 0.5 and completeBeforeRepeat with a 2 s clip play at 0, 2.5 and 5 s after
        /// startDelay, and when fadeOutLastLoop is set the third play asks FxManager to fade out
        /// the effect source. repeats is a float compared with an integer count, so a value of 2.5
        /// plays three times and never fades. With infiniteLoop the fade fires once and the clip
        /// keeps replaying.
        /// </summary>
        IEnumerator PlayAudioSetSeq(Settings.AudioSet audioSet)
        {
            yield return new WaitForSeconds(audioSet.startDelay);
            var repeatCount = 0;
            do
            {
                audioManager.PlayEffectImmediately(audioSet.audioClip, true);
                if (++repeatCount == audioSet.repeats && audioSet.fadeOutLastLoop)
                {
                    fxManager.StopAudioFx(audioSet.fadeOutLastLoop, audioSet.fadeOutStep);
                }
                yield return new WaitForSeconds(audioSet.interDelay + (audioSet.completeBeforeRepeat ? audioSet.audioClip.length : 0f));
            }
            while (gameObject.activeInHierarchy && (audioSet.infiniteLoop || repeatCount < audioSet.repeats));
        }
        IEnumerator DestroyItemSeq(float delay)
        {
            yield return new WaitForSeconds(delay);
            FxCompleted();
        }
        /// <summary>
        /// Stops this item's coroutines first, so no delayed show, hide or audio step runs after
        /// FxManager drops the item. FxManager then removes it, clears isAnimating and destroys it
        /// unless destroy is false.
        /// </summary>
        public void FxCompleted(bool destroy = true)
        {
            StopAllCoroutines();
            fxManager.FxCompleted(this, destroy);
        }
        public void FxDestroy()
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }
        public void SetTweenSets(List<TweenSet> tweensets)
        {
            this.tweenSets = this.tweenSets.ToList();
        }
        /// <summary>
        /// Returns null for an unknown key, because FirstOrDefault yields a default pair whose
        /// Value is null; PlayAnimation then skips that part.
        /// </summary>
        public List<TweenSet> ReturnTweenSetList(string description)
        {
            return tweenSets.FirstOrDefault(item => item.Key == description).Value;
        }
        /// <summary>
        /// Uses the same three keys as SetTweenSets; any other string maps to null.
        /// </summary>
        Transform TitleToTransform(string uiItem)
        {
            return uiItem == "text" ? textMesh.transform : uiItem == "particle" ? particleParent : uiItem == "image" ? backImage.transform : null;
        }
        Vector3 TweenStepParametersToVector3(float[] parameters)
        {
            return new Vector3(parameters[0], parameters[1], parameters[2]);
        }

        [Serializable]
        public class Settings
        {
            public string description;
            public bool overrideDefaultContent;
            public bool overrideDefaultTime;
            public Content content = new Content();
            public TimeSettings timeSettings = new TimeSettings();
            public TypeWriteSettings typeWriteSettings = new TypeWriteSettings();
            public List<string> textTweenSets = new List<string>();
            public List<string> particleTweenSets = new List<string>();
            public List<string> imageTweenSets = new List<string>();
            public void GetDefaultTimeSettings(TimeSettings defaultTimeSettings)
            {
                timeSettings.UpdateSettings(defaultTimeSettings);
            }
            public void GetDefaultContent(Content defaultContent)
            {
                content.UpdateSettings(defaultContent);
            }

            [Serializable]
            public class Content
            {
                public Sprite backImage;
                public Material textMaterial;
                [TextArea]
                public string message;
                public GameObject particlePrefab;
                public List<AudioSet> audioSets = new List<AudioSet>();
                /// <summary>
                /// audioSets becomes a new list that holds the same AudioSet objects as the
                /// defaults, so editing one of them changes both.
                /// </summary>
                public void UpdateSettings(Content content)
                {
                    backImage = content.backImage;
                    textMaterial = content.textMaterial;
                    message = content.message;
                    particlePrefab = content.particlePrefab;
                    audioSets = content.audioSets.ToList();
                }
            }
            [Serializable]
            public class AudioSet
            {
                public AudioClip audioClip;
                public float startDelay;
                public float repeats;
                public float interDelay;
                public bool completeBeforeRepeat;
                public bool infiniteLoop;
                public bool fadeOutLastLoop;
                public float fadeOutStep;
            }
            [Serializable]
            public class TimeSettings
            {
                public float startDelay;
                public float showBackImageDelay;
                public float imageFadeDuration;
                public float showMessageDelay;
                public float mesageFadeDuration;
                public float showParticleDelay;
                public float playAudioClipDelay;
                public float totalDuration;
                public float destroyDelay;

                public void UpdateSettings(TimeSettings timeSettings)
                {
                    startDelay = timeSettings.startDelay;
                    showBackImageDelay = timeSettings.showBackImageDelay;
                    imageFadeDuration = timeSettings.imageFadeDuration;
                    showMessageDelay = timeSettings.showMessageDelay;
                    mesageFadeDuration = timeSettings.mesageFadeDuration;
                    showParticleDelay = timeSettings.showParticleDelay;
                    playAudioClipDelay = timeSettings.playAudioClipDelay;
                    totalDuration = timeSettings.totalDuration;
                    destroyDelay = timeSettings.destroyDelay;
                }
            }
            [Serializable]
            public class TypeWriteSettings
            {
                public bool enable;
                public float delay;
                public float duration;
            }
        }
        /// <summary>
        /// Zenject factory; FxManager's Create call yields items with Construct already injected.
        /// </summary>
        public class Factory : Factory<FxItem> { }
    }
}
