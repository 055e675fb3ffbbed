/*
 * Keeps two serialized lists of report ids in an asset, one for reports marked handled and one for
 * hidden ones, with query, mark and unmark methods for each.
 */
using UnityEngine;
using System.Collections.Generic;
using NaughtyAttributes;

namespace SELTAVEL
{
    public class BugReportInfo : ScriptableObject
    {
        public bool Get_IsHandled(string id)
        {
            return handledReports.Contains(id);
        }

        public bool Get_IsHidden(string id)
        {
            return hiddenReports.Contains(id);
        }

        /// <summary>
        /// Checks the list first so an id is never added twice; do_RecordChanges runs before the
        /// list changes and only when a change follows.
        /// </summary>
        public void Do_SetHandled(string id)
        {
            if (Get_IsHandled(id))
                return;

            do_RecordChanges();

            handledReports.Add(id);
        }

        public void Do_SetHidden(string id)
        {
            if (Get_IsHidden(id))
                return;

            do_RecordChanges();

            hiddenReports.Add(id);
        }

        /// <summary>
        /// Unmarking has no guard: if the id is absent, List.Remove does nothing, but
        /// do_RecordChanges still runs.
        /// </summary>
        public void Do_SetUnhandled(string id)
        {
            do_RecordChanges();

            handledReports.Remove(id);
        }

        public void Do_SetUnhidden(string id)
        {
            do_RecordChanges();

            hiddenReports.Remove(id);
        }

        private void do_RecordChanges()
        {
        }

        [DisableIf("true")]
        [SerializeField] private List<string> handledReports = new List<string>();
        [DisableIf("true")]
        [SerializeField] private List<string> hiddenReports = new List<string>();
    }
}
