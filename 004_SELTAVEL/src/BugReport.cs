/*
 * Serializable record of one bug report: the constructor copies the report text, app version,
 * platform and date from a BugReportNode into public fields.
 */
using UnityEngine;
using System;

namespace SELTAVEL
{
    [Serializable]
    public class BugReport
    {
        public BugReport(BugReportNode node)
        {
            bugReport = node.Report;
            this.appVersion = node.AppVersion;
            this.platform = node.Platform;
            this.date = node.Date;
        }

        public string bugReport;
        public string appVersion;
        public string platform;
        public DateTime date;
    }
}
