/*
 * A game manager variant for inspecting player bug reports. Start opens the bug report viewer
 * window. When the window picks a report, the static Do_LoadSaveFile forwards it to the singleton
 * instance. That instance records the report and loads its save into a simulated game. The toggle
 * buttons flip handled and hidden flags in BugReportInfo, keyed by the report's AppIdentifier, and
 * update the indicator objects to match.
 */
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using MHUtils;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Unity;
using Telrevia.DataCraft.NodeModels;

namespace SELTAVEL
{
    public class GameManager_BugReportViewer : GameManagerBase
    {
        [Header("Bug Report Viewer")]
        [SerializeField] private BugReportInfo bugReportInfo;
        [SerializeField] private MH_Button bugReportViewerButton;
        [SerializeField] private MH_Button showReportButton;
        [SerializeField] private MH_Button toggleHandledButton;
        [SerializeField] private MH_Button toggleHiddenButton;
        [SerializeField] private GameObject isHandledObject;
        [SerializeField] private GameObject isHiddenObject;
        [SerializeField] private EditorSaveFile editorSaveFile;
        
        /// <summary>
        /// Kept as serialized fields so the loaded report and save categories can be viewed in the
        /// inspector and saved back through the editor button.
        /// </summary>
        [SerializeField] private BugReport currentBugReport;
        [SerializeField] private SaveFileCategory[] currentSaveFile;

        /// <summary>
        /// Identifier and report text of the loaded report, used by the show and toggle buttons.
        /// They are null until a report has been loaded.
        /// </summary>
        private string bugReportID;
        private string bugReport;

        protected override void Awake()
        {
            base.Awake();
            bugReportViewerButton.onButtonPressed.AddListener(on_BugReportViewerButton);
            showReportButton.onButtonPressed.AddListener(on_ShowReportButton);
            toggleHandledButton.onButtonPressed.AddListener(on_ToggleHandled);
            toggleHiddenButton.onButtonPressed.AddListener(on_ToggleHidden);
        }

        private void Start()
        {
            on_BugReportViewerButton();
        }

        /// <summary>
        /// The cast uses 'as', so if the singleton is a different GameManagerBase it gives null and
        /// the call throws.
        /// </summary>
        public static void Do_LoadSaveFile(BugReportNode bugReport, SaveFile saveFile)
        {
            (Singleton<GameManagerBase>.Instance as GameManager_BugReportViewer).do_LoadSaveFile(bugReport, saveFile);
        } 

        private void do_LoadSaveFile(BugReportNode bugReport, SaveFile saveFile)
        {
            // Report state is stored before loading the save, so the buttons act on this report
            // during the simulation.
            bugReportID = bugReport.AppIdentifier; 
            this.bugReport = bugReport.Report;
            currentBugReport = new BugReport(bugReport);
            currentSaveFile = saveFile.Get_Categories().ToArray();
            
            isHiddenObject.SetActive(bugReportInfo.Get_IsHidden(bugReport.AppIdentifier));
            isHandledObject.SetActive(bugReportInfo.Get_IsHandled(bugReport.AppIdentifier)); 
            
            // Calls the base overload that takes a save and a load type, loading as Simulated
            // before the simulation starts.
            do_LoadSaveFile(saveFile, LoadType.Simulated);
            do_StartSimulation();
        }
        
        [Button("Save to EditorSaveFile")]
        protected void do_SaveToEditorSaveFile()
        {
            // Rebuilds a SaveFile from the categories captured at the last load, so a report must
            // have been loaded first.
            SaveFile save = new SaveFile(currentSaveFile);
            editorSaveFile.Do_Save(save);
        }
        
        private void on_BugReportViewerButton()
        {
            Singleton<WindowManager>.Instance.Do_AddWindow<Window_BugReportViewer>(false);
        }

        private void on_ShowReportButton()
        {
            Window_Popup.Show(LocString.SKIP(bugReport), false); 
        }

        private void on_ToggleHidden()
        {
            // Flips the flag, then reads it back so the indicator shows the stored state and not
            // an assumed one.
            if(bugReportInfo.Get_IsHidden(bugReportID))
            {
                bugReportInfo.Do_SetUnhidden(bugReportID);
            }
            else
            {
                bugReportInfo.Do_SetHidden(bugReportID);
            }
            isHiddenObject.SetActive(bugReportInfo.Get_IsHidden(bugReportID));
        }

        private void on_ToggleHandled()
        {
            if(bugReportInfo.Get_IsHandled(bugReportID))
            {
                bugReportInfo.Do_SetUnhandled(bugReportID);
            }
            else
            {
                bugReportInfo.Do_SetHandled(bugReportID);
            }
            isHandledObject.SetActive(bugReportInfo.Get_IsHandled(bugReportID));
        }
    }
}
