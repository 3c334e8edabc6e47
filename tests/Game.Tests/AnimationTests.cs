/*
 * Drives animation and ambient-sound helpers through a number of frames, on bare GameObjects or on
 * a scene from Scene.Build, then checks scroll positions, target coordinates, the tween steps left
 * in each set and the state of the ambient source.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scrolling, ping-pong movement, tween steps and ambient sound run frame by frame (Template.Helpers).
    /// </summary>
    public class AnimationTests : GameTest
    {
        [Fact]
        public void AutoScrollRectScrollsTheAxisItIsAskedForAndLogsWhenAsked()
        {
            AnimHelper animHelper = new GameObject("animHelper").AddComponent<AnimHelper>();
            ScrollRect scrollRect = new GameObject("list").AddComponent<ScrollRect>();
            scrollRect.normalizedPosition = new Vector2(1f, 1f);

            string output = Scene.Output(() =>
            {
                animHelper.AutoScrollRect(0f, 0.1f, scrollRect, false, false, true);
                RunFrames(3);
            });
            // The position starts at (1, 1), and three frames must bring the horizontal position
            // below 0.9 while the vertical one stays exactly 1, so only the axis asked for moves.
            Assert.True(scrollRect.horizontalNormalizedPosition < 0.9f);
            Assert.Equal(1f, scrollRect.verticalNormalizedPosition);
            Assert.Contains("list: ", output);
        }

        [Fact]
        public void PongPositionKeepsTheTargetsOwnCoordinateOnTheAxisItDoesNotMove()
        {
            GameObject pongObject = new GameObject("pong");
            // The object is kept inactive while the settings, the target and Construct are given,
            // then switched on, so the component runs with all of them in place.
            pongObject.SetActive(false);
            PongPosition pong = pongObject.AddComponent<PongPosition>();
            pong.targetTransform = new GameObject("target").transform;
            pong.targetTransform.localPosition = new Vector3(2f, 5f, 0f);
            pong.settings = new PongPosition.Settings { range = 4f, incement = 0.5f, orientation = Orientation.horizontal, activeGameStates = { GameState.inGame } };
            pong.Construct(new StateManager { gameState = GameState.inGame });
            pongObject.SetActive(true);

            RunFrames(1);
            // One frame moves x from 2 to 3 on the horizontal axis, while y keeps the target's own
            // 5.
            Assert.Equal(3f, pong.targetTransform.localPosition.x);
            Assert.Equal(5f, pong.targetTransform.localPosition.y);
        }

        [Fact]
        public void EachTweenSetPlaysOneStepAndASetWithNoStepsIsPassedOver()
        {
            FxItem fxItem = new GameObject("fx").AddComponent<FxItem>();
            List<TweenSet> tweenSets = new List<TweenSet>
            {
                new TweenSet("grow", new List<TweenStep> { new TweenStep("scale", 1f, null), new TweenStep("scale", 1f, null) }),
                new TweenSet("still", new List<TweenStep>()),
                new TweenSet("turn", new List<TweenStep> { new TweenStep("rotate", 1f, null), new TweenStep("rotate", 1f, null) })
            };

            fxItem.PlayAnimation(fxItem.transform, tweenSets);
            // Each two-step set ends with one step and the empty set keeps zero, so every
            // non-empty set gives up one step and the empty one is passed over.
            Assert.Equal(new[] { 1, 0, 1 }, tweenSets.Select(tweenSet => tweenSet.steps.Count));
        }

        [Fact]
        public void AmbientStartedWhileEffectsAreOffStaysPaused()
        {
            GameHost host = Scene.Build();
            AudioManager audioManager = host.sceneContainer.Resolve<AudioManager>();
            // Effects are turned off before the ambient clip is chosen, so the clip must be
            // assigned but left not playing.
            audioManager.soundSettings.effectsOn = false;
            audioManager.soundSettings.ambientClips.Add(new ClipSet { description = "wind", clip = new AudioClip { name = "wind" } });

            audioManager.SelectAndStartAmbient(false, "wind");
            host.RunFrames(2);
            Assert.Equal("wind", audioManager.ambientSource.clip.name);
            Assert.False(audioManager.ambientSource.isPlaying);
        }
    }
}
