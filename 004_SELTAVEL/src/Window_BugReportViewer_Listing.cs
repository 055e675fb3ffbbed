/*
 * One row of the bug report viewer. It shows a report's version, platform, date and text, loads
 * the user's name asynchronously, and shows handled and hidden indicators. It hides itself
 * according to the owner's current filter. The toggle buttons change flags in BugReportInfo,
 * reapply the stored filter, and then ask the owner through a callback to rebuild the layout so
 * hidden rows leave no gap. The open-save button passes the report to the owner's callback.
 */
using System;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Unity;
using TMPro;
using UnityEngine;
using MHUtils;
using Telrevia.DataCraft.NodeModels;
using NaughtyAttributes;


namespace SELTAVEL
{
    public class Window_BugReportViewer_Listing : MonoBehaviour
    {
        [SerializeField] private BugReportInfo bugReportInfo;
        [SerializeField] private MH_Button setHandledButton;
        [SerializeField] private MH_Button setHiddenButton;
        [SerializeField] private GameObject isHandledObject;
        [SerializeField] private GameObject isHiddenObject;
        
        
        [SerializeField] private TextMeshProUGUI userNameText;
        [SerializeField] private TextMeshProUGUI appVersionText;
        [SerializeField] private TextMeshProUGUI platformText;
        [SerializeField] private TextMeshProUGUI dateText;
        [SerializeField] private TextMeshProUGUI reportText;
        
        [SerializeField] private MH_Button fullReportButton;
        [SerializeField] private MH_Button openSaveFileButton;
        
        /// <summary>
        /// The last filter applied, reused after a toggle so the row can hide or show itself
        /// without asking the owner again.
        /// </summary>
        private Window_BugReportViewer.Visibility visibility;

        private BugReportNode bugReport;
        /// <summary>
        /// Callbacks supplied by the owner. Each is invoked with a null check, so a row works
        /// without them.
        /// </summary>
        private Action<BugReportNode> onOpenSaveFile;
        private Action onRebuildLayout;
        
        
        private void Awake()
        {
            setHandledButton.onButtonPressed.AddListener(on_ToggleHandled);
            setHiddenButton.onButtonPressed.AddListener(on_ToggledHidden);
            fullReportButton.onButtonPressed.AddListener(on_FullReportButton);
            openSaveFileButton.onButtonPressed.AddListener(on_OpenSaveFileButton);
        }

        public async void Do_SetBugReport(BugReportNode bugReport, Window_BugReportViewer.Visibility visibility, Action<BugReportNode> onOpenSaveFile, Action onRebuildLayout)
        {
            this.bugReport = bugReport;
            this.onOpenSaveFile = onOpenSaveFile; 
            this.onRebuildLayout = onRebuildLayout;
            // The placeholder stays until the user lookup finishes or fails.
            userNameText.text = "...";
            appVersionText.text = bugReport.AppVersion;
            platformText.text = bugReport.Platform;
            // ToShortDateString follows the current culture, so the format changes with the
            // machine's locale.
            dateText.text = bugReport.Date.ToShortDateString();
            reportText.text = bugReport.Report;
            
            // The filter is applied before the await, so the row is shown or hidden at once,
            // whatever the user lookup does.
            Do_SetVisibility(visibility);
            
            if (bugReport.User == null)
            {
                userNameText.text = "null";
                return;
            }
            
            // Both a missing user reference and a failed lookup show "null" as the name.
            var user = await bugReport.User.LoadNodeAsync();
            if (user == null)
            {
                userNameText.text = "null";
                return;
            }

            userNameText.text = user.DisplayName;
        }

        /// <summary>
        /// Requires Do_SetBugReport to have run first, because it reads bugReport.AppIdentifier.
        /// The indicators are refreshed on every call.
        /// </summary>
        public void Do_SetVisibility(Window_BugReportViewer.Visibility visibility)
        {
            this.visibility = visibility;
            
            isHandledObject.SetActive(bugReportInfo.Get_IsHandled(bugReport.AppIdentifier));
            isHiddenObject.SetActive(bugReportInfo.Get_IsHidden(bugReport.AppIdentifier));
            
            switch (visibility)
            {
                case Window_BugReportViewer.Visibility.NONE:
                    gameObject.SetActive(false);
                    break;
                case Window_BugReportViewer.Visibility.All:
                    gameObject.SetActive(true);
                    break;
                case Window_BugReportViewer.Visibility.Unhidden:
                    gameObject.SetActive(bugReportInfo.Get_IsHidden(bugReport.AppIdentifier) == false);
                    break;
                // Shows the row only when the report is neither hidden nor handled. For example, a
                // report that is handled but not hidden is visible under All and Unhidden but not
                // here.
                case Window_BugReportViewer.Visibility.Unhandled:
                    gameObject.SetActive(bugReportInfo.Get_IsHidden(bugReport.AppIdentifier) == false && bugReportInfo.Get_IsHandled(bugReport.AppIdentifier) == false);
                    break;
            }
        }
        
        private void on_FullReportButton()
        {
            Window_Popup.Show(LocString.SKIP(bugReport.Report), false); 
        }
        
        private void on_OpenSaveFileButton()
        {
            onOpenSaveFile?.Invoke(bugReport); 
        }
        
        private void on_ToggleHandled()
        {
            if(bugReportInfo.Get_IsHandled(bugReport.AppIdentifier))
            {
                bugReportInfo.Do_SetUnhandled(bugReport.AppIdentifier);
            }
            else
            {
                bugReportInfo.Do_SetHandled(bugReport.AppIdentifier);
            }
            
            // Reapplies the filter so a row that no longer matches, such as one just marked
            // handled under Unhandled, disappears. The rebuild then closes the gap it leaves.
            Do_SetVisibility(visibility);
            onRebuildLayout?.Invoke();
        }

        private void on_ToggledHidden()
        {
            if(bugReportInfo.Get_IsHidden(bugReport.AppIdentifier))
            {
                bugReportInfo.Do_SetUnhidden(bugReport.AppIdentifier);
            }
            else
            {
                bugReportInfo.Do_SetHidden(bugReport.AppIdentifier);
            }
            
            Do_SetVisibility(visibility);
            onRebuildLayout?.Invoke();
        }
        
        /// <summary>
        /// Inspector-only actions that always clear the flag rather than toggling it, then refresh
        /// the row and layout like the buttons do.
        /// </summary>
        [Button("Set Unhandled")]
        protected void do_SetUnHandled()
        {
            bugReportInfo.Do_SetUnhandled(bugReport.AppIdentifier);
            Do_SetVisibility(visibility);
            onRebuildLayout?.Invoke();
        }

        [Button("Set Unhidden")]
         protected void do_SetUnHidden()
        {
            bugReportInfo.Do_SetUnhidden(bugReport.AppIdentifier);
            Do_SetVisibility(visibility);
            onRebuildLayout?.Invoke();
        }
    }
}
