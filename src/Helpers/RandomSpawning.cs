/*
 * Spawns random prefabs at random targets over time, using one selected configuration, and then
 * destroys or deactivates itself. Awake picks the set whose description matches selectedSet and
 * adds this transform as a target when none are listed. Start then runs the spawn loop once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityRandom = UnityEngine.Random;

namespace Template.Helpers
{
    public class RandomSpawning : MonoBehaviour
    {
        public Settings settings = new Settings();
        SpawningSet activeSpawningSet;
        void Awake()
        {
            activeSpawningSet = settings.ReturnSelectedSpawningSet();
            CheckReferences();
        }
        void Start()
        {
            StartCoroutine(SpawningSeq());
        }
        IEnumerator SpawningSeq()
        {
            yield return new WaitForSeconds(activeSpawningSet.startDelay);
            // Runs loops times. Each pass picks a target and a prefab with RandomOption, parents
            // the spawn to the target, and waits a random delay between minSpawnDelay and
            // maxSpawnDelay.
            for (var i = 0; i < activeSpawningSet.loops; i++)
            {
                if (gameObject.activeSelf)
                {
                    var randomTarget = activeSpawningSet.targets.RandomOption();
                    var newSpawn = Instantiate(activeSpawningSet.prefabs.RandomOption(), randomTarget);
                    // The offset is a random point inside the unit circle scaled by a value
                    // between the min and max radius, so its length ranges from 0 up to
                    // maxRandomPosition and z is 0. For example, min 10 and max 50 can still place
                    // a spawn 3 units from the target.
                    newSpawn.transform.localPosition = UnityRandom.insideUnitCircle * UnityRandom.Range(activeSpawningSet.minRandomPosition, activeSpawningSet.maxRandomPosition);
                    yield return new WaitForSeconds(UnityRandom.Range(activeSpawningSet.minSpawnDelay, activeSpawningSet.maxSpawnDelay));
                }
            }
            // destoyOnEnd destroys the object after endDelay; otherwise it deactivates at once,
            // and OnDisable stops its coroutines.
            if (activeSpawningSet.destoyOnEnd)
            {
                Destroy(gameObject, activeSpawningSet.endDelay);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Disabling ends the spawn loop, and re-enabling does not restart it, because Unity calls
        /// Start only once.
        /// </summary>
        void OnDisable()
        {
            StopAllCoroutines();
        }
        void CheckReferences()
        {
            if (!activeSpawningSet.targets.Any())
            {
                activeSpawningSet.targets.Add(transform);
            }
        }
        [Serializable]
        public class Settings
        {
            public string selectedSet;
            public List<SpawningSet> spawningSets = new List<SpawningSet>();
            public SpawningSet ReturnSelectedSpawningSet()
            {
                return ReturnSpawningSet(selectedSet);
            }
            public SpawningSet ReturnSpawningSet(string description)
            {
                return spawningSets.FirstOrDefault(item => item.description == description);
            }
        }

        [Serializable]
        public class SpawningSet
        {
            public string description;
            // Timings
            public float startDelay;
            public int loops;
            [Range(0f, 100f)]
            public float minSpawnDelay;
            [Range(0f, 100f)]
            public float maxSpawnDelay;
            // Spawn
            [Range(0f, 1000f)]
            public float minRandomPosition;
            [Range(0f, 1000f)]
            public float maxRandomPosition;
            public List<GameObject> prefabs = new List<GameObject>();
            public List<Transform> targets = new List<Transform>();
            // End
            public float endDelay;
            public bool destoyOnEnd;
        }

    }
}
