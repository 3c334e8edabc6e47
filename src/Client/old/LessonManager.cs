/*
 * Holds lesson content as a serializable tree of levels, each with its lessons and a table linking
 * map nodes to lesson ids, and answers lookups against it. Zenject injects the Settings that carry
 * the data, and Construct immediately runs LoadLessonData, which only logs the data as JSON when
 * debugOn is set. Every query first finds a level by number and then searches inside that level by
 * lesson id or node id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Newtonsoft.Json;

namespace Template.Client.old
{
[Serializable]
public class RootLessonData
{
    public LessonData lessonData = new LessonData();
}

[Serializable]
public class LessonData
{
    public List<LevelLessons> levelLessons = new List<LevelLessons>();
}

[Serializable]
public class LevelLessons
{
    public int level;
    public List<Lesson> lessons = new List<Lesson>();
    /// <summary>
    /// Each assign links one node to lesson ids that refer to entries of lessons in this same
    /// level.
    /// </summary>
    public List<LessonAssign> nodeLessonsAssigns = new List<LessonAssign>();
    
    public Lesson ReturnLessonByLessonId(int lessonId)
    {
        return this.lessons.FirstOrDefault(lesson => lesson.lessonId == lessonId);
    }

    public LessonAssign ReturnLessonAssignByNodeId(int nodeId)
    {
        return this.nodeLessonsAssigns.FirstOrDefault(assign => assign.nodeId == nodeId);
    }
}

[Serializable]
public class LessonAssign
{
    public int nodeId;
    public string nodeTitle;
    public int[] lessonIds;
}

[Serializable]
public class Lesson
{
    public int lessonId;
    public int gameId;
    public int contentId;
    public String[] pages;
}

public class LessonManager
{
    [Serializable]
    public class Settings
    {
        public bool debugOn;
        public LessonData lessonData = new LessonData();
        
        /// <summary>
        /// Returns the first level with a matching number, or null when none matches; the callers
        /// below use the result directly, so an unknown level ends in a NullReferenceException.
        /// </summary>
        public LevelLessons ReturnLessonsByLevel(int level)
        {
            return lessonData.levelLessons.FirstOrDefault(levelLessons => levelLessons.level == level);
        }
    }

    public Settings settings = new Settings();

    [Inject]
    public void Construct(Settings settings)
    {
        this.settings = settings;
        LoadLessonData();
    }

    public void LoadLessonData()
    {
        if(settings.debugOn)
        {
            // Wrapping the data in RootLessonData makes the logged JSON start with a lessonData
            // property.
            Debug.Log(JsonConvert.SerializeObject(new RootLessonData
            {
                lessonData = settings.lessonData
            }));
        }
    }

    public LessonAssign ReturnLessonAssingByLevelAndUnit(int level, int nodeId)
    {
        LevelLessons levelLessons = settings.ReturnLessonsByLevel(level);

        return levelLessons.ReturnLessonAssignByNodeId(nodeId);
    }

    /// <summary>
    /// Resolves each id in the node's lessonIds in the order given, so ids [3, 1] yield lesson 3
    /// and then lesson 1; an id missing from the level adds a null entry instead of being skipped.
    /// </summary>
    public List<Lesson> ReturnAssignedNodeLessons(int level, int nodeId)
    {
        LevelLessons levelLessons = settings.ReturnLessonsByLevel(level);
        LessonAssign nodeLessons = levelLessons.ReturnLessonAssignByNodeId(nodeId);
        List<Lesson> lessons = new List<Lesson>();
        
        foreach (var lessonId in nodeLessons.lessonIds)
        {
            lessons.Add(levelLessons.ReturnLessonByLessonId(lessonId));
        }

        return lessons;
    }

    public Lesson ReturnLesson(int level, int lessonId)
    {
        return settings.ReturnLessonsByLevel(level).ReturnLessonByLessonId(lessonId); 
    }
}
}
