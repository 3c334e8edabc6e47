/*
 * Plain data model for an organisation's content tree. OrgSettings holds levels, each Level holds
 * nodes, each Node holds lessons, and each Lesson points to a Game and a ContentData of question
 * Items. Level, Node, Lesson, Game, ContentData and Item derive from DbItem for the shared code,
 * title, description and text fields. The level, node and lesson lookups are linear first-match
 * searches that return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Template.Helpers
{
    public class OrgSettings
	{
		public int tenantId;

		/// <summary>
		/// Starts as an empty list, so lookups here return null rather than throwing. nodes and
		/// lessons below have no initializer and must be set before their lookups are used.
		/// </summary>
		public List<Level> levels = new List<Level>();

		public Level ReturnLevelById (int id) {
			return levels.FirstOrDefault(level => level.levelId == id);
		}
		public Level ReturnLevelByTitle (string title) {
			// Title matching is exact and case-sensitive; with duplicate titles the first level
			// wins.
			return levels.FirstOrDefault(level => level.title == title);
		}
	}

    public class Level : DbItem
    {
        public int levelId;

        public List<Node> nodes;

        public Node ReturnNodeById (int id) {
            return nodes.FirstOrDefault(node => node.nodeId == id);
        }
    }

    public class Node : DbItem
    {
        public int nodeId;

        public string nodeState;

        public string bonusType;

        public List<Lesson> lessons;

        public Lesson ReturnLessonById (int id) {
            return lessons.FirstOrDefault(lesson => lesson.lessonId == id);
        }
    }

    public class Lesson : DbItem
    {
        public int lessonId;

        public Game game;

        public List<string> pages;

        public ContentData contentData;
    }

    public class Game : DbItem
    {
        public int gameId;

        public string gameState;

        public int stars;
    }

    public class ContentData : DbItem
    {
        public int contentId;

        public List<Item> items;
    }

    public class Item : DbItem
    {
        public int itemId;

        public string itemTag;

        public int itemPriority;

        public List<string> question;

        public string questionType;

        public string questionImageFile;
        public string questionAudioFile;

        public string correctAnswer;

        public List<string> correctItems;

        public string answerType;

        public string answerImageFile;
        public string answerAudioFile;

        public List<string> distractors;

        public List<string> distractorImageFiles;

        /// <summary>
        /// Strips leading and trailing whitespace in place from the tag, the two type fields, the
        /// four file names and every element of the four string lists, so " img.png " becomes
        /// "img.png". Null fields and lists are skipped. correctAnswer and the inherited DbItem
        /// fields are not touched.
        /// </summary>
        public void TrimFields () {

            if (itemTag != null) {
                itemTag = itemTag.Trim();
            }
            if (questionType != null) {
                questionType = questionType.Trim();
            }
            if (answerType != null) {
                answerType = answerType.Trim();
            }

            if (questionImageFile != null) {
                questionImageFile = questionImageFile.Trim();
            }
            if (questionAudioFile != null) {
                questionAudioFile = questionAudioFile.Trim();
            }
            if (answerImageFile != null) {
                answerImageFile = answerImageFile.Trim();
            }
            if (answerAudioFile != null) {
                answerAudioFile = answerAudioFile.Trim();
            }

            if (question != null) {

                for (int i = 0; i < question.Count; i++) {
                    question[i] = question[i].Trim();
                }
            }
            if (correctItems != null) {
                
                for (int i = 0; i < correctItems.Count; i++) {
                    correctItems[i] = correctItems[i].Trim();
                }
            }
            if (distractors != null) {

                for (int i = 0; i < distractors.Count; i++) {
                    distractors[i] = distractors[i].Trim();
                }
            }
            if (distractorImageFiles != null) {

                for (int i = 0; i < distractorImageFiles.Count; i++) {
                    distractorImageFiles[i] = distractorImageFiles[i].Trim();
                }
            }
        }
    }

    public class DbItem
    {
        public string shortCode;

        public string title;
        public string description;

        public string dataText;
    }

    /// <summary>
    /// Single-member wrapper that gives a top-level contentData object somewhere to land when data
    /// is read into it.
    /// </summary>
    public class RootContentData
    {
        public ContentData contentData;
    }

    [System.Serializable]
	public class RootOrgSettings
	{
		public OrgSettings orgSettings;
	}
}
