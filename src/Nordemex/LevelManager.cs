/*
 * Builds the list of unit tiles from the children of the configured rows, applies demo
 * restrictions and saved progress to them, and filters clicks before passing them on as scene
 * events. Init must run first: it fills units, disables non-demo units by list position, and draws
 * each unit. UpdateUnits then copies saved node state onto units matched by unit id. The nested
 * Settings is shared with every Unit, which reads locale keys, sprite sets and text colours from
 * it; it also maps scores to reward ranges.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using Template.Client;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    public class LevelManager : MonoBehaviour
    {
        private LoginManager loginManager;
        private SceneStateManager sceneStateManager;
        private Localization localization;
        private GameManager gameManager;

        public List<Transform> rows = new List<Transform>();
        public GameObject interactionBlocker;

        public List<Unit> units = new List<Unit>();

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public string unitBaseRoomKey;
            public string unitBaseCategoryKey;
            public string localeKeySeparator;
            public int specialCategoryId;
            /// <summary>
            /// Scales a raw score into the percentage that is compared against the reward ranges.
            /// </summary>
            public float pointsPercentageMultiplier;
            public bool useInactiveTextColor = false;
            public Color activeUnitTextColor, inActiveUnitTextColor;

            public bool useDifferentLevelSprites = false;
            public List<SpriteSet> spriteSets = new List<SpriteSet>();
            public List<RewardRange> rewardRanges = new List<RewardRange>();

            [Serializable]
            public class RewardRange
            {
                public string description;
                public int minValue;
                public int maxValue;
                public string rewardName;
                public int rewardValue;
            }

            public SpriteSet ReturnSpriteSet(string description)
            {
                return spriteSets.FirstOrDefault(item => item.description == description);
            }

            public RewardRange ReturnRewardRange(int value)
            {
                // Example: a score of 18 with a multiplier of 5 becomes 90, which then selects the
                // first range whose inclusive bounds contain 90.
                value = Mathf.RoundToInt(value * pointsPercentageMultiplier);
                if (debugOn)
                    Debug.Log("Unit score percentage: " + value + "%");
              
                // Bounds are inclusive at both ends. When ranges overlap, the first in list order
                // wins, and a value outside every range yields null.
                return rewardRanges.FirstOrDefault(item => item.minValue <= value && item.maxValue >= value);
            }

            public RewardRange ReturnRewardSet(string name)
            {
                return rewardRanges.FirstOrDefault(item => item.rewardName == name);
            }

            public string ReturnUnitLocaleKey(Unit.Settings unitSettings)
            {
                // Example: base key "room", separator "_" and unitId 3 give "room_3".
                return unitBaseRoomKey + localeKeySeparator + unitSettings.unitId;
            }

            public string ReturnCategoryLocaleKey(Unit.Settings unitSettings)
            {
                return unitBaseCategoryKey + localeKeySeparator + unitSettings.categoryId;
            }
        }

        [Inject]
        public void Construct(Settings settings, LoginManager loginManager, SceneStateManager sceneStateManager, Localization localization, GameManager gameManager)
        {
            this.settings = settings;
            this.loginManager = loginManager;
            this.sceneStateManager = sceneStateManager;
            this.localization = localization;
            this.gameManager = gameManager;
        }

        public void Init()
        {
            // Replaces any inspector-assigned list with the Unit components found under the rows,
            // so list order follows the rows and their children.
            units = Tools.ChildListMonoBehaviours<Unit>(rows);
            CheckDemo();
            InitUnits();
        }

        void CheckDemo()
        {
            if (gameManager.settings.demo)
            {
                for (int i = 0; i < units.Count; i++)
                {
                    // demoUnits holds list positions, not unit ids, so reordering children in the
                    // rows changes which units stay enabled in demo mode.
                    if (!gameManager.settings.demoUnits.Contains(i))
                        units[i].enable = false;
                }
            }
        }

        public void InitUnits()
        {
            for (int i = 0; i < units.Count; i++)
            {
                units[i].InitGUI();
            }
        }

        public void UpdateUnits(UserSavedData userSavedData)
        {
            for (int i = 0; i < units.Count; i++)
            {
                // The count check uses positions, while the lookup uses the unit's id. With five
                // units and three saved nodes, only the first three units are looked up, each by
                // its own unitId.
                if (i < userSavedData.progressData.nodes.Count)
                {
                    NodeProgress nodeProgress = userSavedData.progressData.ReturnNodeById(units[i].settings.unitId);
                    if (nodeProgress != null)
                    {
                        units[i].UpdateUnit(nodeProgress);
                    }
                    else { Debug.LogWarning("Missing unitSavedData"); }
                }
            }
        }

        public void UnitClicked(Unit unit)
        {
            if (settings.debugOn)
                Debug.Log(string.Format("unitId: {0} clicked, Status: {1}", unit.settings.unitId, unit.settings.status));
            
            // Status is stored as text, so it is compared with the enum name; a locked unit
            // produces no event.
            if (unit.settings.status == UnitStatus.locked.ToString())
                return;
            
            sceneStateManager.PlayerEvents("UnitClicked", unit);
        }

        public void SetInteraction(bool enable)
        {
            // The blocker is active while interaction is off, covering the units.
            interactionBlocker.SetActive(!enable);
        }

        public Unit ReturnLastUnit()
        {
            // Last throws on an empty list, so Init must have found at least one unit.
            return units.Last();
        }

        public string ReturnUnitName(int unitId)
        {
            Unit unit = units.FirstOrDefault(item => item.settings.unitId == unitId);
            // Returns the localized name currently on the unit's label, as set by
            // Unit.UpdateRoomAndCategoryTxt.
            return unit.unitTxt.text;
        }
    }
}
