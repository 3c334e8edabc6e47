/*
 * Shows the player's score, coins, gems and lives, each in a ScoreSet's text field found by
 * RewardType or by description. A value update can also spawn that type's particle prefab under
 * the score set's icon, when useParticles is on and the matching ParticleSet is enabled. Each time
 * the GUI is enabled it resets to zeros and the starting lives, with particles turned off for that
 * reset. Settings come from injection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

// Handles the GUI that shows the player score and other info
namespace Template.Helpers
{
    public class PlayerGUI : MonoBehaviour
    {
        public Image backPanel;
        public Settings settings = new Settings();
        public List<ScoreSet> scoreSets = new List<ScoreSet>();
        /// <summary>
        /// Lives shown after a reset. It defaults to 2 and is replaced by Init, which therefore has
        /// to be called before the GUI is enabled for the reset to show the right count.
        /// </summary>
        private int startingLives = 2;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        public void Activate(bool enable)
        {
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// OnEnable clears the displayed values, so Activate(true) always starts from zeroed
        /// values.
        /// </summary>
        private void OnEnable()
        {
            ClearScores();
        }

        public void Init(int startingLives)
        {
            this.startingLives = startingLives;
        }

        public void ClearScores()
        {
            // The flag is saved, turned off and restored so the reset spawns no effects. With
            // useParticles on, the four updates below show values but spawn nothing.
            bool useParticles = settings.useParticles;

            settings.useParticles = false;

            UpdateScoresValues(0, 0, 0);
            UpdateScoreSetValue(RewardType.life, startingLives);

            settings.useParticles = useParticles;
        }

        public void UpdateScoresValues(int score, int coins, int gems)
        {
            UpdateScoreSetValue(RewardType.score, score);
            UpdateScoreSetValue(RewardType.coins, coins);
            UpdateScoreSetValue(RewardType.gems, gems);
        }

        public void UpdateRewardSet(RewardSet rewardSet)
        {
            UpdateScoreSetValue(RewardType.score, rewardSet.score);
            UpdateScoreSetValue(RewardType.coins, rewardSet.coins);
            UpdateScoreSetValue(RewardType.gems, rewardSet.gems);
        }

        public void UpdateLivesTxt(int value)
        {
            // The life particle is spawned below, so the value update spawns none.
            bool useParticles = settings.useParticles;
            settings.useParticles = false;
            UpdateScoreSetValue(RewardType.life, value);
            settings.useParticles = useParticles;

            if (settings.useParticles)
            {
                ParticleSet particleSet = settings.ReturnParticleSet(RewardType.life);
                if (particleSet != null)
                {
                    if (particleSet.enable)
                    {
                        SpawnParticleEffect(RewardType.life);
                    }
                }
            }
        }

        public void UpdateCollectible(CollectibleType collectibleType, int value)
        {
            // Coin maps to coins, Gem to gems, and every other collectible type to score.
            UpdateScoreSetValue(collectibleType == CollectibleType.Coin ? RewardType.coins : collectibleType == CollectibleType.Gem ? RewardType.gems : RewardType.score, value);
        }

        public void UpdateScoreSetValue(RewardType rewardType, int value)
        {
            // When no ScoreSet has this type, nothing is shown and no particle is spawned.
            ScoreSet scoreSet = ReturnScoreSet(rewardType);
            if (scoreSet != null)
            {
                scoreSet.textMesh.text = value.ToString();

                if (settings.useParticles)
                {
                    ParticleSet particleSet = settings.ReturnParticleSet(rewardType);
                    if (particleSet != null)
                    {
                        if (particleSet.enable)
                        {
                            // A particle is spawned on every update, even if the value did not
                            // change.
                            SpawnParticleEffect(scoreSet, particleSet);
                        }
                    }
                }
            }
        }

        public void SpawnParticleEffect(RewardType rewardType)
        {
            ParticleSet particleSet = settings.ReturnParticleSet(rewardType);
            if (particleSet != null)
            {
                Transform t = RewardSetToTransform(rewardType);
                // The effect is parented to the icon of the score set with this type. Its local
                // scale is reset to one so it takes its size from the icon.
                GameObject fx = Instantiate(particleSet.particlePrefab, t);
                fx.transform.localScale = Vector3.one;
            }
            else
            {
                Debug.LogWarning("ParticleSet: " + rewardType + " missing");
            }
        }

        public void SpawnParticleEffect(ScoreSet scoreSet, ParticleSet particleSet)
        {
            Transform t = RewardSetToTransform(scoreSet.rewardType);
            GameObject fx = Instantiate(particleSet.particlePrefab, t);
            fx.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// The particle set and the score set are looked up separately by the same description, so
        /// both need matching names.
        /// </summary>
        public void SpawnParticleEffect(string description)
        {
            ParticleSet particleSet = settings.ReturnParticleSet(description);
            if (particleSet != null)
            {
                Transform t = RewardSetToTransform(description);
                GameObject fx = Instantiate(particleSet.particlePrefab, t);
                fx.transform.localScale = Vector3.one;
            }
            else
            {
                Debug.LogWarning("ParticleSet: " + description + " missing");
            }
        }

        public void UpdateBackPanel(Sprite sprite)
        {
            Tools.UpdateSprite(backPanel, sprite);
        }

        private Transform RewardSetToTransform(RewardType rewardType)
        {
            ScoreSet scoreSet = ReturnScoreSet(rewardType);
            // The icon's transform is where particle effects are attached.
            return scoreSet != null ? scoreSet.icon.transform : null;
        }

        private Transform RewardSetToTransform(string description)
        {
            ScoreSet scoreSet = ReturnScoreSet(description);
            return scoreSet != null ? scoreSet.icon.transform : null;
        }

        public ScoreSet ReturnScoreSet(string description)
        {
            return scoreSets.FirstOrDefault(item => item.description == description);
        }

        public ScoreSet ReturnScoreSet(RewardType rewardType)
        {
            return scoreSets.FirstOrDefault(item => item.rewardType == rewardType);
        }

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool useParticles;
            public List<ParticleSet> particleSets = new List<ParticleSet>();

            public ParticleSet ReturnParticleSet(string description)
            {
                return particleSets.FirstOrDefault(set => set.description == description);
            }

            public ParticleSet ReturnParticleSet(RewardType rewardType)
            {
                return particleSets.FirstOrDefault(set => set.rewardType == rewardType);
            }
        }

        [Serializable]
        public class ScoreSet
        {
            public string description;
            public TextMeshProUGUI textMesh;
            public Image icon;
            public Image panel;
            public RewardType rewardType;
        }

        [Serializable]
        public class ParticleSet
        {
            public string description;
            public bool enable;
            public GameObject particlePrefab;
            public RewardType rewardType;
        }
    }
}
