/*
 * Keeps one Report in memory: SaveReport replaces it, ClearReport sets it to null, and
 * reportResponse is created along with the manager.
 */
using UnityEngine;

namespace Template.Helpers{
    public class ReportManager 
    {
        public Report report;
        public ReportResponse reportResponse = new ReportResponse();
        public ReportManager()
        {

        }
        public void SaveReport(Report report){
            this.report = report;
        }
        public void ClearReport(){
            this.report = null;
        }
    }
}
