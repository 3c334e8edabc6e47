/*
 * Data shapes for lesson result reports. Report collects a lesson's timing, score and per-item
 * attempts. ReportResponse mirrors it and adds userId and reportId. The Root classes wrap either
 * one under a single report member. DateTimeConverter fixes how the date fields are written and
 * read by Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Template.Helpers
{
    [Serializable]
    public class Report
    {
        public int lessonId;

        [JsonConverter (typeof (DateTimeConverter))]
        public DateTime startDateTime;
        [JsonConverter (typeof (DateTimeConverter))]
        public DateTime finishDateTime;

        public string completeCondition;

        /// <summary>
        /// A new report starts at 3 stars rather than 0.
        /// </summary>
        public int stars = 3;
        public int coins;
        public int gems;

        public int correct;
        public int wrong;

        public int totalDuration;

        public List<ReportItem> items = new List<ReportItem>();

        public Report (int lessonId) {
            this.lessonId = lessonId;
        }

        public Report (Report results) {
            lessonId = results.lessonId;
            startDateTime = results.startDateTime;
            finishDateTime = results.finishDateTime;
            stars = results.stars;
            completeCondition = results.completeCondition;
            coins = results.coins;
            gems = results.gems;
            correct = results.correct;
            wrong = results.wrong;
            totalDuration = results.totalDuration;
            // The list is new, so adding or removing items does not affect the source report, but
            // both lists share the same ReportItem objects.
            items = new List<ReportItem>(results.items);
        }

        /// <summary>
        /// Parameterless constructors here and below let a deserializer create the object and then
        /// fill its fields.
        /// </summary>
        public Report () {}
    }

    [Serializable]
    public class ReportResponse
    {
        public int userId;
        public int reportId;
        public int lessonId;

        [JsonConverter (typeof (DateTimeConverter))]
        public DateTime startDateTime;
        [JsonConverter (typeof (DateTimeConverter))]
        public DateTime finishDateTime;

        public string completeCondition;

        public int stars = 3;
        public int coins;
        public int gems;

        public int correct;
        public int wrong;

        public int totalDuration;

        public List<ReportItem> items = new List<ReportItem>();
    }

    [Serializable]
    public class RootReport
    {
        public Report report;

        public RootReport (Report report) {
            this.report = report;
        }

        public RootReport () {}
    }

    [Serializable]
    public class RootReportResponse
    {
        public ReportResponse report;

        public RootReportResponse (ReportResponse report) {
            this.report = report;
        }

        public RootReportResponse () {}
    }

    public class DateTimeConverter : IsoDateTimeConverter 
    {
        public DateTimeConverter () {
            // The pattern gives a four-digit year, month and day, a literal T, 24-hour time to
            // whole seconds, then the UTC offset with a colon, such as +02:00. Fractional seconds
            // are not written.
            DateTimeFormat = "yyyy-MM-ddTHH:mm:sszzz";
        }
    }

    [Serializable]
    public class ReportItem : ToStringSerializedJson
    {
        public int itemId;

        public string result;

        public int duration;

        /// <summary>
        /// Starts empty; each Attempt records one answer with its status.
        /// </summary>
        public List<Attempt> attempts = new List<Attempt>();

        public ReportItem (int itemId) {
            this.itemId = itemId;
        }

        public ReportItem () {}
    }

    [Serializable]
    public class Attempt : ToStringSerializedJson
    {
        public string answer;

        public string status;

        public Attempt (string answer, string status) {
            this.answer = answer;
            this.status = status;
        }

        public Attempt () {}
    }
}
