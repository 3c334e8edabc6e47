/*
 * Loads quiz task content from per-type JSON files and serves it by category, level or id. Once
 * Zenject has supplied DataManager and the settings through Construct, LoadTaskSets reads each
 * content set enabled in settings into a TaskSets holder. RecycleTasks then flattens those sets
 * into the single allTasks list and tags each entry with a type name. GetTasks and
 * ReturnTaskByTaskId query that list, so they find nothing until LoadTaskSets has run.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
	public class ContentManager
	{

        public DataManager dataManager;
		public Settings settings;
		
		public Unit.Settings selectedUnitSettings;
		
		[System.Serializable]
		public class Settings
		{
			public bool debugOn;
			public bool singleLanguageFile;
            public List<ContentSet> contentSets = new List<ContentSet>();

            /// <summary>
            /// Returns the first content set whose description matches exactly, or null when none
            /// does; loadSet is not checked here.
            /// </summary>
            public ContentSet ReturnContentSet(string description)
            {
                return contentSets.FirstOrDefault(item => item.description == description); 
            }
			
			[System.Serializable]
			public class ContentSet
			{
			    public string description;
				public string baseFileName;
				public bool loadSet;
			}
		}

		private TaskSets taskSets;

		/// <summary>
		/// Replaced with a new list on every LoadTaskSets call, so a reference taken earlier keeps
		/// the old contents.
		/// </summary>
		public List<TaskGenericType> allTasks = new List<TaskGenericType>();
		
		[Inject]
		public void Construct(DataManager dataManager, Settings settings)
		{
			this.dataManager = dataManager;
			this.settings = settings;
		}

		public void LoadTaskSets()
		{
			taskSets = new TaskSets();

            // Each block runs only when an enabled entry with that description exists. Its file
            // name comes from ReturnContentSet, which takes the first entry with that description,
            // so with duplicate descriptions the baseFileName may belong to an entry whose loadSet
            // is false.
            if (LoadTaskTypeByDescription("trueFalse"))
            {
                taskSets.trueFalseSets = Tools.LoadDataModelFromJsonFile(taskSets.trueFalseSets, PrepareFilePath(settings.ReturnContentSet("trueFalse").baseFileName), true, true);
            }
			
			if (LoadTaskTypeByDescription("multipleChoice"))
			{
				taskSets.multipleChoiceSets = Tools.LoadDataModelFromJsonFile(taskSets.multipleChoiceSets, PrepareFilePath(settings.ReturnContentSet("multipleChoice").baseFileName), true, true);
			}

			if (LoadTaskTypeByDescription("decisionTree"))
			{
				taskSets.decisionTreeSets = Tools.LoadDataModelFromJsonFile(taskSets.decisionTreeSets, PrepareFilePath(settings.ReturnContentSet("decisionTree").baseFileName), true, true);
			}

			if (LoadTaskTypeByDescription("memory"))
			{
				taskSets.memorySets = Tools.LoadDataModelFromJsonFile(taskSets.memorySets, PrepareFilePath(settings.ReturnContentSet("memory").baseFileName), true, true);
			}

			if (LoadTaskTypeByDescription("drag"))
			{
				taskSets.dragSets = Tools.LoadDataModelFromJsonFile(taskSets.dragSets, PrepareFilePath(settings.ReturnContentSet("drag").baseFileName), true, true);
			}

			if (LoadTaskTypeByDescription("wordPuzzle"))
			{
				taskSets.wordPuzzleSets = Tools.LoadDataModelFromJsonFile(taskSets.wordPuzzleSets, PrepareFilePath(settings.ReturnContentSet("wordPuzzle").baseFileName), true, true);
			}

			// Must come after the loads, since it reads the lists they just filled.
			RecycleTasks();
		}

		bool LoadTaskTypeByDescription(string description)
		{
			// True only if some entry is both enabled and matches the description exactly;
			// otherwise that task type is skipped.
			return settings.contentSets.FirstOrDefault(item => (item.loadSet && item.description == description)) != null;
		}

		void RecycleTasks()
		{
			allTasks = new List<TaskGenericType>();
			
			if (taskSets.trueFalseSets != null)
			{
				foreach (var set in taskSets.trueFalseSets)
				{
					// These taskTypeSet strings are the same keys GameInstaller passes to
					// ReturnTaskPrefab, so they tie each task to its UI prefab. A type that was
					// not loaded leaves its list null and is skipped.
					set.taskTypeSet = "TrueFalseSet";
					allTasks.Add(set);
				}
			}

			if (taskSets.multipleChoiceSets != null)
			{
				foreach (var set in taskSets.multipleChoiceSets)
				{
					set.taskTypeSet = "MultipleChoiceSet";
					allTasks.Add(set);
				}
			}
			
			if (taskSets.decisionTreeSets != null)
			{
				foreach (var set in taskSets.decisionTreeSets)
				{
					set.taskTypeSet = "DecisionTreeSet";
					allTasks.Add(set);
				}
			}

			if (taskSets.memorySets != null)
			{
				foreach (var set in taskSets.memorySets)
				{
					set.taskTypeSet = "MemorySet";
					allTasks.Add(set);
				}
			}

			if (taskSets.dragSets != null)
			{
				foreach (var set in taskSets.dragSets)
				{
					set.taskTypeSet = "DragSet";
					allTasks.Add(set);
				}
			}

			if (taskSets.wordPuzzleSets != null)
			{
				foreach (var set in taskSets.wordPuzzleSets)
				{
					set.taskTypeSet = "WordPuzzleSet";
					allTasks.Add(set);
				}
			}

			// Shuffle runs once per load, so GetTasks and ReturnTaskByTaskId see the same order
			// until the next LoadTaskSets.
			allTasks.Shuffle();
		}

		public List<TaskGenericType> GetTasks(int categoryId, int levelId)
		{
			// Both ids must match; returns a new list in allTasks order, empty when nothing
			// matches.
			return allTasks.Where(item => item.categoryId == categoryId && item.levelId == levelId).ToList();
		}

		public TaskGenericType ReturnTaskByTaskId(int taskId)
		{
			return allTasks.FirstOrDefault(item => item.taskId == taskId);
		}

		public Sprite ReturnSprite(string filename)
		{
			return Tools.LoadResourceSprite(dataManager.ReturnFolderPath(PathFolderType.images)+filename);
		}

		string PrepareFilePath(string baseFilename)
		{
            // Example: content folder "content/", baseFileName "tasks", separator "_" and language
            // "en" give "content/tasks_en". With singleLanguageFile set, the suffix is dropped and
            // the result is "content/tasks".
            return dataManager.ReturnFolderPath(PathFolderType.content) + baseFilename + (settings.singleLanguageFile ? string.Empty : dataManager.settings.fileNameSeparator + dataManager.settings.language);
		}
	}
}
