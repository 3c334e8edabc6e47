/*
 * Drives small visual effects in a Unity scene: alpha toggles, blinking, sprite and colour
 * flashes, fades, typed text, camera shake, lerped moves, auto-scrolling and staged activation.
 * Each public effect method starts a coroutine on this component. The effect then runs frame by
 * frame until it finishes, and it stops early if this GameObject is deactivated or destroyed.
 * Several loops read the shared StateManager, which is injected by Zenject or found on the same
 * GameObject in Awake, and advance only while its game state matches. Two routines end by calling
 * a named method on a reporter GameObject through SendMessage. All waits use WaitForSeconds, so
 * they follow scaled time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
namespace Template.Helpers
{
    public class AnimHelper : MonoBehaviour
    {
        #region Zenject setup

        #region Fields
        /// <summary>
        /// The blink and flash loops read this game-state source. While it is null, those loops
        /// only yield frames without counting, so they never finish while their target still
        /// exists.
        /// </summary>
        private StateManager stateManager;
        #endregion

        #region Constructor
        /// <summary>
        /// This is the Zenject method-injection entry point. Awake looks up a StateManager only
        /// when this field is still null, so an injected value wins whichever of the two runs
        /// first.
        /// </summary>
        [Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }
        #endregion

        #endregion

        #region Unity area
        #region Awake
        private void Awake()
        {
            // For objects that Zenject did not inject, this looks for a StateManager on the same
            // GameObject. If there is none, stateManager stays null.
            if (stateManager == null)
            {
                stateManager = GetComponent<StateManager>();
            }
        }
        #endregion

        #endregion

        #region General helpers

        /// <summary>
        /// Only alpha changes, to 0 or 1, and RGB is kept. A null image is ignored. Partial alpha
        /// is lost: an image at 0.5 made opaque goes to 1, not back to 0.5.
        /// </summary>
        public void TransparentImage(Image image, bool transparent)
        {
            if (image != null)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b,
                    transparent ? 0f : 1f);
            }
        }

        public void TransparentSprite(SpriteRenderer spriteRend, bool transparent)
        {
            if (spriteRend != null)
            {
                Color color = spriteRend.color;
                spriteRend.color = new Color(color.r, color.g, color.b,
                    transparent ? 0f : 1f);
            }
        }

        /// <summary>
        /// The list itself must not be null, because the foreach runs without a check.
        /// </summary>
        public void TransparentSprites(List<SpriteRenderer> spriteRendList, bool transparent)
        {
            foreach (SpriteRenderer spriteRend in spriteRendList)
            {
                // The Unity object bool test is false for null and for destroyed renderers, so
                // both are skipped.
                if (spriteRend)
                {
                    Color color = spriteRend.color;
                    spriteRend.color = new Color(color.r, color.g, color.b,
                        transparent ? 0f : 1f);
                }
            }
        }

        public void TransparentText(Text text, bool transparent)
        {
            if (text != null)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b,
                    transparent ? 0f : 1f);
            }
        }

        public void TransparentText(TextMeshProUGUI text, bool transparent)
        {
            if (text != null)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b,
                    transparent ? 0f : 1f);
            }
        }

        /// <summary>
        /// If either argument is null, the text is left as it was. Otherwise it shows
        /// value.ToString(), so 42 becomes "42".
        /// </summary>
        public void UpdateText(Text _text, object value)
        {
            if (_text == null || value == null)
            {
                return;
            }
            _text.text = value.ToString();
        }

        /// <summary>
        /// The string forms are concatenated, so prefix "Score: " and value 10 give "Score: 10".
        /// Any null argument leaves the text unchanged.
        /// </summary>
        public void UpdateText(Text _text, object prefix, object value)
        {
            if (_text == null || prefix == null || value == null)
            {
                return;
            }
            _text.text = prefix.ToString() + value.ToString();
        }
        #endregion

        #region Blink GameObject
        public void BlinkGO(float delay, GameObject go, int times, float delayInterval)
        {
            StartCoroutine(BlinkGOSeq(delay, go, times, delayInterval));
        }

        /// <summary>
        /// Toggles the active flag of go `times` times. blink starts true, so the first toggle
        /// deactivates the object. An even count therefore ends with go active and an odd count
        /// ends with it inactive, whatever its starting state was.
        /// </summary>
        IEnumerator BlinkGOSeq(float delay, GameObject go, int times, float delayInterval)
        {
            yield return new WaitForSeconds(delay);
            bool blink = true;
            int count = 0;
            while (go != null && count < times)
            {
                // Outside GameState.inGame the loop only yields a frame. The blink pauses without
                // using up toggles and resumes when play returns.
                if (stateManager != null && stateManager.gameState == GameState.inGame)
                {
                    go.SetActive(blink = !blink);
                    yield return new WaitForSeconds(delayInterval);
                    count++;
                }
                // This frame is yielded after each toggle as well, so each step lasts
                // delayInterval plus one frame.
                yield return null;
            }
        }
        #endregion

        #region Blink Sprite
        public void BlinkSprites(float delay, List<SpriteRenderer> spriteRnds, int times, float delayInterval)
        {
            StartCoroutine(BlinkSpritesSeq(delay, spriteRnds, times, delayInterval));
        }

        /// <summary>
        /// Follows the BlinkGOSeq pattern but toggles SpriteRenderer.enabled on every listed
        /// renderer together. The first step disables them, so an even count leaves them enabled.
        /// The list is checked only for null, not for emptiness, so an empty list still counts
        /// through all `times` steps.
        /// </summary>
        IEnumerator BlinkSpritesSeq(float delay, List<SpriteRenderer> spriteRnds, int times, float delayInterval)
        {
            yield return new WaitForSeconds(delay);
            bool blink = true;
            int count = 0;
            while (spriteRnds != null && count < times)
            {
                if (stateManager != null && stateManager.gameState == GameState.inGame)
                {
                    blink = !blink;
                    foreach (SpriteRenderer spriteRnd in spriteRnds)
                    {
                        spriteRnd.enabled = blink;
                    }
                    yield return new WaitForSeconds(delayInterval);
                    count++;
                }
                yield return null;
            }
        }
        #endregion

        #region Blink Focus Sprite
        public void FlashFocusSprite(float delay, Image image, int times, float delayInterval, Color focusColor)
        {
            StartCoroutine(FlashFocusSpriteSeq(delay, image, times, delayInterval, focusColor));
        }

        /// <summary>
        /// startingColor is captured after the delay. focusOn begins true, so the first toggle
        /// yields false and step one shows startingColor, then step two shows focusColor. For
        /// example, times 3 shows start, focus, start and ends on the original colour, while an
        /// even count ends on focusColor.
        /// </summary>
        IEnumerator FlashFocusSpriteSeq(float delay, Image image, int times, float delayInterval, Color focusColor)
        {
            yield return new WaitForSeconds(delay);
            bool focusOn = true;
            int count = 0;
            Color startingColor = image.color;
            while (image != null && count < times)
            {
                if (stateManager != null && stateManager.gameState == GameState.inGame)
                {
                    image.color = (focusOn = !focusOn) ? focusColor : startingColor;
                    yield return new WaitForSeconds(delayInterval);
                    count++;
                }
                yield return null;
            }
        }
        #endregion

        #region Blink Sprite2
        public void FlashSecondSprite(
            Image image,
            Sprite flashSprite,
            float startDelay,
            int times,
            float delayInterval,
            float endDelay,
            List<GameState> activeGameStates,
            GameObject reporter,
            string messageMethod)
        {
            StartCoroutine(FlashSecondSpriteSeq(image, flashSprite, startDelay, times, delayInterval, endDelay, activeGameStates, reporter, messageMethod));
        }

        /// <summary>
        /// flashOn begins true and flips after each wait, so the first step shows flashSprite. For
        /// example, times 3 shows flash, start, flash and leaves flashSprite in place, while an
        /// even count restores startingSprite. Steps advance only while the current state is one of
        /// activeGameStates; otherwise the loop idles frame by frame.
        /// </summary>
        IEnumerator FlashSecondSpriteSeq(
            Image image,
            Sprite flashSprite,
            float startDelay,
            int times,
            float delayInterval,
            float endDelay,
            List<GameState> activeGameStates,
            GameObject reporter,
            string messageMethod)
        {
            yield return new WaitForSeconds(startDelay);
            Sprite startingSprite = image.sprite;
            bool flashOn = true;
            int count = 0;
            while (image != null && count < times)
            {
                if (stateManager != null && activeGameStates.Contains(stateManager.gameState))
                {
                    image.sprite = flashOn ? flashSprite : startingSprite;
                    yield return new WaitForSeconds(delayInterval);
                    flashOn = !flashOn;
                    count++;
                }
                yield return null;
            }
            // endDelay runs after the last step, then the reporter's named method is sent true as
            // its argument. The call is skipped when reporter is null or the name fails the
            // Tools.IsNullOrEmpty check.
            yield return new WaitForSeconds(endDelay);
            if (reporter != null && !Tools.IsNullOrEmpty(messageMethod))
            {
                reporter.SendMessage(messageMethod, true);
            }
        }
        #endregion

        #region Scale GameObject
        public void FlashGOIn(GameObject go, float duration, float step)
        {
            StartCoroutine(FlashGOSeq(go, duration, step));
        }

        /// <summary>
        /// flashDealy grows by step before every wait, and each wait uses the running total, so the
        /// pauses lengthen. With duration 1 and step 0.25: off 0.25 s, on 0.5 s, off 0.75 s, on 1
        /// s, and the loop exits with go active. The total is checked only once per off/on pair,
        /// and step must be positive for the loop to end.
        /// </summary>
        IEnumerator FlashGOSeq(GameObject go, float duration, float step)
        {
            float flashDealy = 0;
            while (flashDealy < duration)
            {
                go.SetActive(false);
                flashDealy += step;
                yield return new WaitForSeconds(flashDealy);
                go.SetActive(true);
                flashDealy += step;
                yield return new WaitForSeconds(flashDealy);
            }
        }

        public void FlashGOOut(GameObject go, float duration, float step)
        {
            StartCoroutine(FlashGOOutSeq(go, duration, step));
        }

        /// <summary>
        /// Mirrors FlashGOSeq counting down: duration drops by step before each wait, so the pauses
        /// shorten. With duration 1 and step 0.25: on 0.75 s, off 0.5 s, on 0.25 s, off 0 s, ending
        /// with go inactive. step must be positive for the loop to end.
        /// </summary>
        IEnumerator FlashGOOutSeq(GameObject go, float duration, float step)
        {
            while (duration > 0)
            {
                go.SetActive(true);
                duration -= step;
                yield return new WaitForSeconds(duration);
                go.SetActive(false);
                duration -= step;
                yield return new WaitForSeconds(duration);
            }
        }
        #endregion

        #region Type Text
        public void TypeText(Text text, string message, float startDelay, float letterPause)
        {
            StartCoroutine(TypeTextSeq(text, message, startDelay, letterPause));
        }

        /// <summary>
        /// After startDelay, appends one character per letterPause onto whatever the Text already
        /// holds, so clear it first for a fresh line. The pause follows every letter including the
        /// last, so a five-letter message with letterPause 0.1 ends about 0.5 s after startDelay.
        /// </summary>
        IEnumerator TypeTextSeq(Text text, string message, float startDelay, float letterPause)
        {
            yield return new WaitForSeconds(startDelay);
            foreach (char letter in message.ToCharArray())
            {
                text.text += letter;
                yield return new WaitForSeconds(letterPause);
            }
        }

        public void TypeTextMesh(TextMeshProUGUI textMesh, string message, float startDelay, float letterPause)
        {
            StartCoroutine(TypeTextMeshSeq(textMesh, message, startDelay, letterPause));
        }

        /// <summary>
        /// Types the same way as TypeTextSeq, for TextMeshProUGUI.
        /// </summary>
        IEnumerator TypeTextMeshSeq(TextMeshProUGUI textMesh, string message, float startDelay, float letterPause)
        {
            yield return new WaitForSeconds(startDelay);
            foreach (char letter in message.ToCharArray())
            {
                textMesh.text += letter;
                yield return new WaitForSeconds(letterPause);
            }
        }
        #endregion

        #region Fade Text
        public void FadeText(Text text, float startDelay, float speed, bool fadeIn)
        {
            StartCoroutine(FadeTextSeq(text, startDelay, speed, fadeIn));
        }

        IEnumerator FadeTextSeq(Text text, float startDelay, float speed, bool fadeIn)
        {
            // A null text ends the coroutine at once, before the start delay.
            if (text == null)
            {
                yield break;
            }

            yield return new WaitForSeconds(startDelay);

            // A hidden GameObject is activated so that the fade can be seen.
            if (!text.gameObject.activeSelf)
            {
                text.gameObject.SetActive(true);
            }
            // t is elapsed time times speed. SmoothStep clamps t to the range 0 to 1 and returns
            // exactly the target at t 1, so the fade completes within 1/speed seconds; speed 2
            // ends by 0.5 s. Feeding the current alpha back in as the start makes the easing
            // faster than a single SmoothStep. On the first pass t is 0, so alpha does not move.
            // speed must be positive, or t stays 0 and the loop never ends.
            float startTime = Time.time;
            if (fadeIn)
            {
                // Fade-in always starts from transparent and fade-out from opaque, whatever the
                // alpha was before.
                text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
                while (text.color.a < 1f)
                {
                    float t = (Time.time - startTime) * speed;
                    text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.SmoothStep(text.color.a, 1f, t));
                    yield return null;
                }
            }
            else
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
                while (text.color.a > 0f)
                {
                    float t = (Time.time - startTime) * speed;
                    text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.SmoothStep(text.color.a, 0f, t));
                    yield return null;
                }
            }
        }
        #endregion

        #region Fade Image
        public void FadeImage(Image img, float startDelay, float speed, bool fadeIn, float targetValue, bool fadeInFromZeroAlpha = true)
        {
            StartCoroutine(FadeImageSeq(img, startDelay, speed, fadeIn, targetValue, fadeInFromZeroAlpha));
        }

        /// <summary>
        /// Fades toward targetValue rather than a fixed 0 or 1, with the same timing as FadeTextSeq
        /// (done within 1/speed seconds). With fadeInFromZeroAlpha false, fade-in keeps the current
        /// alpha, and if that is already at or above targetValue the loop does not run. Fade-out
        /// starts from the current alpha with no reset, for example going from 0.8 down to 0.3.
        /// </summary>
        IEnumerator FadeImageSeq(Image img, float startDelay, float speed, bool fadeIn, float targetValue, bool fadeInFromZeroAlpha = true)
        {
            yield return new WaitForSeconds(startDelay);
            if (img == null)
            {
                yield break;
            }
            if (!img.gameObject.activeSelf)
            {
                img.gameObject.SetActive(true);
            }
            float startTime = Time.time;
            if (fadeIn)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, fadeInFromZeroAlpha ? 0f : img.color.a);
                // img is re-checked every frame, so the fade just ends if the image is destroyed
                // partway through.
                while (img != null && img.color.a < targetValue)
                {
                    float t = (Time.time - startTime) * speed;
                    img.color = new Color(img.color.r, img.color.g, img.color.b, Mathf.SmoothStep(img.color.a, targetValue, t));
                    yield return null;
                }
            }
            else
            {
                while (img != null && img.color.a > targetValue)
                {
                    float t = (Time.time - startTime) * speed;
                    img.color = new Color(img.color.r, img.color.g, img.color.b, Mathf.SmoothStep(img.color.a, targetValue, t));
                    yield return null;
                }
            }
        }
        #endregion

        #region Fade Sprite
        public void FadeSprite(SpriteRenderer sprRnd, float startDelay, float speed, bool fadeIn, float targetValue, bool destroyParent = false)
        {
            StartCoroutine(FadeSpriteSeq(sprRnd, startDelay, speed, fadeIn, targetValue, destroyParent));
        }

        /// <summary>
        /// Starts one independent coroutine per non-null renderer, all with the same settings, so
        /// the renderers fade in parallel.
        /// </summary>
        public void FadeSprites(List<SpriteRenderer> spriteRenderers, float startDelay, float speed, bool fadeIn, float targetValue, bool destroyParent = false)
        {
            if (spriteRenderers != null)
            {
                foreach (SpriteRenderer spriteRenderer in spriteRenderers)
                {
                    if (spriteRenderer != null)
                    {
                        StartCoroutine(FadeSpriteSeq(spriteRenderer, startDelay, speed, fadeIn, targetValue, destroyParent));
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same speed-based fade as FadeImageSeq, except that fade-in always resets alpha
        /// to 0 first.
        /// </summary>
        IEnumerator FadeSpriteSeq(SpriteRenderer sprRnd, float startDelay, float speed, bool fadeIn, float targetValue, bool destroyParent = false)
        {
            yield return new WaitForSeconds(startDelay);
            if (sprRnd == null)
            {
                yield break;
            }
            if (!sprRnd.gameObject.activeSelf)
            {
                sprRnd.gameObject.SetActive(true);
            }
            float startTime = Time.time;
            if (fadeIn)
            {
                sprRnd.color = new Color(sprRnd.color.r, sprRnd.color.g, sprRnd.color.b, 0f);
                while (sprRnd != null && sprRnd.color.a < targetValue)
                {
                    float t = (Time.time - startTime) * speed;
                    sprRnd.color = new Color(sprRnd.color.r, sprRnd.color.g, sprRnd.color.b, Mathf.SmoothStep(sprRnd.color.a, targetValue, t));
                    yield return null;
                }
            }
            else
            {
                while (sprRnd != null && sprRnd.color.a > targetValue)
                {
                    float t = (Time.time - startTime) * speed;
                    sprRnd.color = new Color(sprRnd.color.r, sprRnd.color.g, sprRnd.color.b, Mathf.SmoothStep(sprRnd.color.a, targetValue, t));
                    yield return null;
                }
            }
            // With destroyParent set, the renderer's parent GameObject is destroyed after the
            // fade, taking the renderer and its siblings with it. A renderer that has no parent is
            // left alone.
            if (destroyParent && sprRnd != null && sprRnd.transform.parent != null)
            {
                Destroy(sprRnd.gameObject.transform.parent.gameObject);
            }
        }

        /// <summary>
        /// Unlike FadeSprites, this goes through FadeSpriteDuration, so the timing is given as
        /// seconds rather than as a speed.
        /// </summary>
        public void FadeSpritesDuration(List<SpriteRenderer> spriteRenderers, float startDelay, float duration, bool fadeIn, float targetValue)
        {
            if (spriteRenderers != null)
            {
                foreach (SpriteRenderer spriteRenderer in spriteRenderers)
                {
                    if (spriteRenderer != null)
                    {
                        FadeSpriteDuration(spriteRenderer, startDelay, duration, fadeIn, targetValue);
                    }
                }
            }
        }

        public void FadeSpriteDuration(SpriteRenderer sprRnd, float startDelay, float duration, bool fadeIn, float targetValue)
        {
            StartCoroutine(FadeSpriteDurationSeq(sprRnd, startDelay, duration, fadeIn, targetValue));
        }

        IEnumerator FadeSpriteDurationSeq(SpriteRenderer sprRnd, float startDelay, float duration, bool fadeIn, float targetValue)
        {
            yield return new WaitForSeconds(startDelay);
            if (sprRnd == null)
            {
                yield break;
            }
            if (!sprRnd.gameObject.activeSelf)
            {
                sprRnd.gameObject.SetActive(true);
            }
            float startTime = Time.time;
            if (fadeIn)
            {
                sprRnd.color = new Color(sprRnd.color.r, sprRnd.color.g, sprRnd.color.b, 0f);
                while (sprRnd != null && sprRnd.color.a < targetValue)
                {
                    // t is elapsed seconds divided by duration, so it reaches 1 at duration
                    // seconds; duration 0.5 completes within 0.5 s. A zero duration becomes
                    // 0.00001 to avoid dividing by zero. The first pass (t 0) then leaves alpha
                    // unchanged, and the next frame jumps straight to targetValue.
                    float t = (Time.time - startTime) / (duration == 0 ? 0.00001f : duration);
                    sprRnd.color = new Color(sprRnd.color.r, sprRnd.color.g, sprRnd.color.b, Mathf.SmoothStep(sprRnd.color.a, targetValue, t));
                    yield return null;
                }
            }
            else
            {
                while (sprRnd != null && sprRnd.color.a > targetValue)
                {
                    float t = (Time.time - startTime) / (duration == 0 ? 0.00001f : duration);
                    sprRnd.color = new Color(sprRnd.color.r, sprRnd.color.g, sprRnd.color.b, Mathf.SmoothStep(sprRnd.color.a, targetValue, t));
                    yield return null;
                }
            }
        }
        #endregion

        #region Shake Screen
        public void ShakeScreen(float delay, float shake, float decreaseFactor, float radius)
        {
            StartCoroutine(ShakeScreenSeq(delay, shake, decreaseFactor, radius));
        }

        IEnumerator ShakeScreenSeq(float delay, float shake, float decreaseFactor, float radius)
        {
            yield return new WaitForSeconds(delay);
            // The main camera position is captured after the delay and restored once the shake
            // ends.
            Vector3 startPos = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
            Vector3 shakePos = new Vector3();
            while (shake > 0 && stateManager.gameState != GameState.paused)
            {
                // x and y each come from a separate insideUnitCircle sample. Each axis offset
                // stays within radius, but the combined offset can reach about radius times 1.41.
                // z is kept.
                shakePos = new Vector3(startPos.x + UnityEngine.Random.insideUnitCircle.x * radius, startPos.y + UnityEngine.Random.insideUnitCircle.y * radius, startPos.z);
                Camera.main.transform.position = shakePos;
                // shake counts down by elapsed time times decreaseFactor, so shake 1 with
                // decreaseFactor 2 lasts about 0.5 s. Entering GameState.paused ends the loop at
                // once and the camera snaps back. decreaseFactor must be positive for the
                // countdown to finish.
                shake -= Time.deltaTime * decreaseFactor;
                yield return null;
            }
            Camera.main.transform.position = startPos;
        }
        #endregion

        #region Lerp
        public void LerpMove(float delay, Transform _transform, Vector2 endPos, float speed, float stopDistance)
        {
            StartCoroutine(LerpMoveSeq(delay, _transform, endPos, speed, stopDistance));
        }
        IEnumerator LerpMoveSeq(float delay, Transform _transform, Vector2 endPos, float speed, float stopDistance)
        {
            yield return new WaitForSeconds(delay);
            // Reading into a Vector2 drops z, and each assignment below writes z back to the
            // transform as 0.
            Vector2 startPos = _transform.position;
            float startTimestamp = Time.time;
            // Vector2.Lerp clamps t = elapsed × speed, so endPos is reached after 1/speed seconds.
            // The loop stops once the transform is within stopDistance, and the final line snaps
            // it exactly onto endPos.
            while (Vector2.Distance(_transform.position, endPos) > stopDistance)
            {
                float currentTimestamp = Time.time - startTimestamp;
                _transform.position = Vector2.Lerp(startPos, endPos, currentTimestamp * speed);
                yield return null;
            }
            _transform.position = endPos;
        }
        #endregion

        #region Auto ScrollRect
        public void AutoScrollRect(float delay, float speed, ScrollRect scrollRect, bool vertical, bool pause, bool debugOn)
        {
            StartCoroutine(AutoScrollRectSeq(delay, speed, scrollRect, vertical, pause, debugOn));
        }
        /// <summary>
        /// The normalized position moves by speed every frame, not per second, so the rate depends
        /// on frame rate. For example, speed 0.01 crosses from 0.99 to 0.01 in about 98 frames.
        /// </summary>
        IEnumerator AutoScrollRectSeq(float delay, float speed, ScrollRect scrollRect, bool vertical, bool pause, bool debugOn)
        {
            yield return new WaitForSeconds(delay);
            // goinUp starts false, so the first pass moves toward 0, which for a vertical
            // ScrollRect is the bottom.
            bool goinUp = false;
            // The loop runs until the ScrollRect is destroyed and has no other exit.
            while (scrollRect != null)
            {
                if (goinUp)
                {
                    if (vertical)
                    {
                        // The turn points are 0.99 and 0.01. With pause on, each end waits delay
                        // seconds, the same value used as the start delay.
                        if ((scrollRect.verticalNormalizedPosition += speed) >= 0.99f)
                        {
                            goinUp = false;
                            if (pause)
                            {
                                yield return new WaitForSeconds(delay);
                            }
                        }
                    }
                    else
                    {
                        if ((scrollRect.horizontalNormalizedPosition += speed) >= 0.99f)
                        {
                            goinUp = false;
                            if (pause)
                            {
                                yield return new WaitForSeconds(delay);
                            }
                        }
                    }
                }
                else
                {
                    if (vertical)
                    {
                        if ((scrollRect.verticalNormalizedPosition -= speed) <= 0.01f)
                        {
                            if (pause)
                            {
                                yield return new WaitForSeconds(delay);
                            }
                            goinUp = true;
                        }
                    }
                    else
                    {
                        if ((scrollRect.horizontalNormalizedPosition -= speed) <= 0.01f)
                        {
                            if (pause)
                            {
                                yield return new WaitForSeconds(delay);
                            }
                            goinUp = true;
                        }
                    }
                }

                if (debugOn)
                {
                    Debug.Log($"{scrollRect.name}: {(vertical ? scrollRect.verticalNormalizedPosition : scrollRect.horizontalNormalizedPosition)}");
                }

                yield return null;
            }
        }
        #endregion

        #region Sprite Ping Pong Up And Down Alpha
        public void SpritePoingAlpha(float delay, SpriteRenderer sprRnd, float glowSpeed)
        {
            StartCoroutine(SpritePongAlphaSeq(delay, sprRnd, glowSpeed));
        }
        /// <summary>
        /// Alpha follows Mathf.PingPong(Time.time × glowSpeed, 0.7), sweeping from 0 to 0.7 and
        /// back; with glowSpeed 1 a full cycle takes 1.4 s. Because it reads global Time.time, the
        /// phase does not restart at 0 when the effect starts. Alpha updates only in
        /// GameState.inGame, and the loop ends once the sprite's GameObject is deactivated.
        /// </summary>
        IEnumerator SpritePongAlphaSeq(float delay, SpriteRenderer sprRnd, float glowSpeed)
        {
            yield return new WaitForSeconds(delay);
            while (sprRnd.gameObject.activeSelf)
            {
                if (stateManager != null && stateManager.gameState == GameState.inGame)
                {
                    sprRnd.color = new Color(sprRnd.color.r, sprRnd.color.g, sprRnd.color.b, Mathf.PingPong(Time.time * glowSpeed, 0.7f));
                }
                yield return null;
            }
        }
        #endregion

        #region ActivateGameObjectsDelayed
        /// <summary>
        /// The optional reporter arguments come before the params array, so a GameObject passed
        /// right after enable binds to reporter, not to gameObjects. Pass null, null (or the
        /// reporter and method name) before listing the objects to switch.
        /// </summary>
        public void ActivateGameObjectsDelayed(
            float startDelay,
            float interDelay,
            bool enable,
            GameObject reporter = null,
            string reporterMethod = null,
            params GameObject[] gameObjects)
        {
            StartCoroutine(ActivateGameObjectsDelayedSeq(startDelay, interDelay, enable, reporter, reporterMethod, gameObjects));
        }
        IEnumerator ActivateGameObjectsDelayedSeq(
            float startDelay,
            float interDelay,
            bool enable,
            GameObject reporter = null,
            string reporterMethod = null,
            params GameObject[] gameObjects)
        {
            yield return new WaitForSeconds(startDelay);
            // Null entries are skipped without a wait. Each valid object is switched and then
            // followed by interDelay, including the last one. For example, three objects with
            // interDelay 0.2 delay the report by 0.6 s after startDelay.
            foreach (GameObject gameObject in gameObjects)
            {
                if (gameObject != null)
                {
                    gameObject.SetActive(enable);
                    yield return new WaitForSeconds(interDelay);
                }
            }
            if (reporter != null && !Tools.IsNullOrEmpty(reporterMethod))
            {
                // The reporter method is called with no argument, unlike the flash routine, which
                // sends true.
                reporter.SendMessage(reporterMethod);
            }
        }
        #endregion

    }
}
