/*
 * Drives a lesson portfolio screen: it loads lesson, portfolio-item and judgement nodes through
 * LessonUtility, fills the sidebar with one entry per lesson, and renders the selected lesson's
 * content, attachments and evidence rounds. OpenPortfolioAsync is the entry point and awaits
 * LoadAllNodes before any view is built. LoadViews then sets currentLesson, currentLessonIndex and
 * currentPortfolioItems, which StartSelectedLesson, EnsureCreatedPortfolioItemNode,
 * SavePortfolioItem and TurnInPortfolioItem read afterwards. Status colours for the sidebar and
 * status line come from GetStatusViewColorPairForLesson. Saving and turning in act on the last
 * portfolio item of the current lesson, which is treated as the active round.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telrevia.NativeOpenFile;
using MH.SELTAVELGlobal;
using Telrevia.DataCraft;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Lib.Interfaces;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.Lib.Models.Files;
using Telrevia.DataCraft.NodeModels;
using Telrevia.DataCraft.Unity;
using Telrevia.DataCraft.Unity.Api;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SELTAVEL.PortfolioApp
{
    [AddComponentMenu("SELTAVEL/PortfolioV2/Controllers/PortfolioController")]
    public class PortfolioController : ViewController
    {
        /// <summary>
        /// OpenPortfolioAsync looks up an image in ImageCache under this key and, when one is
        /// found, adds it as a new screenshot to the last portfolio item of the opened lesson.
        /// </summary>
        public const string imageCacheKey = "portfolio_pic";

        [Header("References")]
        [SerializeField, Required]
        private SidebarView sidebarView;
        [SerializeField, Required]
        private TabGroupView tabGroupView;
        [SerializeField, Required]
        private LessonContentView lessonContentView;
        /// <summary>
        /// Replaced wholesale by LoadAllNodes; positions in this list are the lesson indexes used
        /// by the sidebar, LoadViews and currentLessonIndex.
        /// </summary>
        [field: SerializeField]
        public List<LesNode> Lessons { get; private set; } = new();
        /// <summary>
        /// Portfolio items of all lessons; EnsureCreatedPortfolioItemNode appends new items here as
        /// well as to currentPortfolioItems, so later status queries see them without a reload.
        /// </summary>
        [field: SerializeField]
        public List<PortfolioItemNode> PortfolioItems { get; private set; } = new();
        /// <summary>
        /// Judgements are matched to items through the AppIdentifier of their PortfolioItem
        /// reference.
        /// </summary>
        [field: SerializeField]
        public List<PortfolioItemJudgementNode> PortfolioItemsJudgements { get; private set; } = new();
        [SerializeField, Required]
        public BewijslastView bewijslastView;
        [SerializeField, Required]
        public BijlagenView bijlagenView;
        [SerializeField, Required]
        private StatusColorLibrary statusColorLibrary;
        [SerializeField, Required]
        private TabView bewijsLastTabView;
        [SerializeField, Required]
        private Image statusLine;
        [SerializeField, Required]
        private GameObject errorOverlay;
        [SerializeField, Required]
        private OverlayView loadingOverlayView;
        /// <summary>
        /// Derived in LoadAllNodes and used by every requirement-lock check in this class.
        /// </summary>
        [field: SerializeField]
        public List<LesNode> CompletedLessons { get; private set; } = new();

        [Header("Asset References")]
        [SerializeField, Required]
        private PortfolioDataAsset portfolioDataAsset;
        public PortfolioDataAsset PortfolioDataAsset => portfolioDataAsset;

        [SerializeField, Required]
        private PortfolioPopup savePopup;
        private LesNode currentLesson;
        /// <summary>
        /// Static, so the value outlives a controller instance and OpenPortfolioAsync reopens on
        /// the same lesson index; it starts at 0.
        /// </summary>
        private static int currentLessonIndex = 0;
        /// <summary>
        /// Items of the current lesson in PortfolioItems order; the last entry is treated as the
        /// current round.
        /// </summary>
        private List<PortfolioItemNode> currentPortfolioItems = new();

        /// <summary>
        /// Each fetch needs the previous result: items need the lessons, judgements need the items,
        /// and completed lessons need all three. With no lessons it hides the tab group and shows
        /// the error overlay, leaving the other lists unchanged.
        /// </summary>
        public async Awaitable LoadAllNodes()
        {
            loadingOverlayView.gameObject.SetActive(true);
            Lessons = await LessonUtility.FetchAllLessonNodesAsync();
            if (Lessons == null || Lessons.Count == 0)
            {
                tabGroupView.gameObject.SetActive(false);
                loadingOverlayView.gameObject.SetActive(false);
                errorOverlay.SetActive(true);
                return;
            }
            PortfolioItems = await LessonUtility.FetchAllPortfolioItemNodesAsync(Lessons);
            PortfolioItemsJudgements = await LessonUtility.FetchAllUserPortfolioItemJudgementNodesAsync(userPageSize: 1000, portfolioItems: PortfolioItems);
            // The 50f passed here matches the 50 cut-off used for the green status in
            // GetStatusViewColorPairForLesson.
            CompletedLessons = LessonUtility.GetCompletedLessons(50f, Lessons, PortfolioItems, PortfolioItemsJudgements);
            loadingOverlayView.gameObject.SetActive(false);
        }

        public async Awaitable OpenPortfolioAsync()
        {
            // Set reusable controller
            bewijslastView.Do_Initialize();
            // Must finish before the sidebar loop, which reads Lessons and CompletedLessons.
            await LoadAllNodes();
            sidebarView.ClearItems();
            for (var i = 0; i < Lessons.Count; i++)
            {
                var sidebarItem = sidebarView.Add(Lessons[i].Index, Lessons[i].Theme, Lessons[i].Title);
                var colorPair = GetStatusViewColorPairForLesson(i, out var isNotStarted);
                // Only lessons that are not started keep the sidebar's default status colour.
                sidebarItem.HasCustomStatusColor = !isNotStarted;
                sidebarItem.SetStatusColor(colorPair);
                // The teacher lock is checked first, so a lesson locked both ways shows only the
                // locked-by-teacher state.
                if (LessonUtility.IsLockedForUser(Lessons[i], SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode))
                {
                    sidebarItem.SetLockedByTeacherState(true);
                }
                else if (LessonUtility.IsLockedByRequirements(Lessons[i], CompletedLessons))
                {
                    sidebarItem.SetLockedState(true);
                }
            }
            // Returns before LoadViews, which indexes into Lessons and would fail on an empty
            // list.
            if (Lessons == null || Lessons.Count == 0)
            {
                return;
            }
            // Restores the previous lesson through the static currentLessonIndex and the tab
            // through TabGroupView.selectedTabIndex; on the first open the lesson index is 0.
            await LoadViews(currentLessonIndex, true, TabGroupView.selectedTabIndex);
            sidebarView.Do_SetItemSelected(currentLessonIndex);
            var statusPairAfterLoading = GetStatusViewColorPairForLesson(currentLessonIndex, out var isNotStartedAfterLoad);
            statusLine.color = isNotStartedAfterLoad ? new Color(0.94f, 0.94f, 0.94f) : statusPairAfterLoading.BackgroundColor;
            // The cached image is attached only when the opened lesson has at least one portfolio
            // item, and always to its last one.
            if (currentPortfolioItems is { Count: > 0 } && ImageCache.Get_CachedImage(imageCacheKey, out var resultTexture2D))
            {
                await bewijslastView.Do_AddNewScreenshot(currentPortfolioItems.Last(), resultTexture2D);
            }
        }

        /// <summary>
        /// Checks run in priority order: sent, then busy, then started, then not started. For a
        /// sent lesson the score picks the pair: 72 gives resultGreener, 30 gives resultRed.
        /// isNotStarted is set to true only on the final branch.
        /// </summary>
        public StatusViewColorPair GetStatusViewColorPairForLesson(int lessonIndex, out bool isNotStarted)
        {
            isNotStarted = false;
            var lesson = Lessons[lessonIndex];
            if (lesson.IsSent(PortfolioItems))
            {
                var score = lesson.GetPortfolioScore(PortfolioItems, PortfolioItemsJudgements);
                if (score >= 50)
                {
                    return statusColorLibrary.resultGreener;
                }
                // A negative score, e.g. -1, fails both checks and gives the plain sent pair.
                if (score >= 0)
                {
                    return statusColorLibrary.resultRed;
                }

                return statusColorLibrary.sent;
            }
            if (lesson.IsBusy(PortfolioItems))
            {
                return statusColorLibrary.busy;
            }
            if (lesson.IsStarted(SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode))
            {
                return statusColorLibrary.started;
            }
            isNotStarted = true;
            return statusColorLibrary.notStarted;
        }

        /// <summary>
        /// Uses the same cut-offs as GetStatusViewColorPairForLesson but returns just the
        /// background colour: 50 gives green, 49.5 gives red, and null or a negative score gives
        /// null.
        /// </summary>
        public Color? GetStatusColor(float? score)
        {
            if (score == null)
            {
                return null;
            }
            if (score >= 50)
            {
                return statusColorLibrary.resultGreener.BackgroundColor;
            }
            if (score >= 0)
            {
                return statusColorLibrary.resultRed.BackgroundColor;
            }

            return null;
        }

        /// <summary>
        /// Acts only when the lesson is not busy or has no items, and then only when it is neither
        /// locked for the user nor locked by requirements, the same condition that shows the start
        /// button in LoadViews.
        /// </summary>
        public async void StartSelectedLesson()
        {
            // Only start the lesson when it has not yet been started
            var isBusy = currentLesson.IsBusy(currentPortfolioItems);
            if (!isBusy || currentPortfolioItems.Count == 0)
            {
                if (!currentLesson.IsLockedForUser(SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode) && !currentLesson.IsLockedByRequirements(CompletedLessons))
                {
                    // After starting, the views are updated in place without refetching: the
                    // button is hidden, the evidence tab is enabled, and the sidebar item and
                    // status line switch to the busy colour.
                    await LessonUtility.StartLesson(currentLesson);
                    lessonContentView.SetLessonStartButtonActive(false);
                    lessonContentView.SetLessonStartButtonText("Les is gestart");
                    bewijsLastTabView.SetDisabledState(false);

                    sidebarView.SelectedSidebarItem.HasCustomStatusColor = true;
                    sidebarView.SelectedSidebarItem.SetStatusColor(statusColorLibrary.busy);
                    statusLine.color = statusColorLibrary.busy.BackgroundColor;

                    // A first item is created only when the user's StartedLessons lists this
                    // lesson; LoadViews then rebuilds the panels without switching tabs, since
                    // selectLessonContent is false.
                    await EnsureCreatedPortfolioItemNode();
                    await LoadViews(currentLessonIndex, false, 0);
                }
            }
        }

        /// <summary>
        /// Does nothing for a locked lesson. Otherwise it creates a new item in two cases: the
        /// lesson has no items yet but appears in the user's StartedLessons, or the last item's
        /// judgement has StartNewRound set, which opens another round.
        /// </summary>
        private async Awaitable EnsureCreatedPortfolioItemNode()
        {
            if (LessonUtility.IsLocked(currentLesson, SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode, CompletedLessons))
                return;

            var lastPortfolioItem = currentPortfolioItems.LastOrDefault();
            // We need to create a new PortfolioItemNode when:
            var createNewPortfolioItemNode = lastPortfolioItem == null && SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode.StartedLessons.Any(nodeReference => nodeReference.AppIdentifier == Lessons[currentLessonIndex].AppIdentifier);
            if (lastPortfolioItem is not null)
            {
                // Only the first judgement found for the last item is considered.
                var lastPortfolioItemJudgement = PortfolioItemsJudgements.FirstOrDefault(j => j.PortfolioItem.AppIdentifier == lastPortfolioItem.AppIdentifier);
                if (lastPortfolioItemJudgement is not null && lastPortfolioItemJudgement.StartNewRound)
                {
                    createNewPortfolioItemNode = true;
                }
            }
            if (createNewPortfolioItemNode)
            {
                var portfolioItem = DataCraft.CreateUserNode<PortfolioItemNode>();
                portfolioItem.Les = NodeReference<LesNode>.Create(currentLesson.AppIdentifier);
                // An empty scope id is only logged; creation still goes ahead with it.
                if (string.IsNullOrEmpty(DCLib.Instance.DefaultUserScopeId))
                {
                    Debug.LogError("Why is the DefaultUserScopeId empty? This should not happen.");
                }
                // The identifier joins scope id, lesson identifier and the current item count;
                // with scope "u1", lesson "L3" and two existing items it becomes "u1L32".
                portfolioItem.AppIdentifier = DCLib.Instance.DefaultUserScopeId + Lessons[currentLessonIndex].AppIdentifier + currentPortfolioItems.Count;
                await DataCraft.SaveNodeAsync(portfolioItem);
                // Added to both lists so the new round is immediately the last item for saving and
                // for status checks.
                currentPortfolioItems.Add(portfolioItem);
                PortfolioItems.Add(portfolioItem);
            }
        }

        /// <summary>
        /// Sets the shared current-lesson state first, since the status, lock and item checks below
        /// and the later save methods all read it.
        /// </summary>
        public async Awaitable LoadViews(int index, bool selectLessonContent, int tabIndex)
        {
            var selectedLesson = Lessons[index];
            currentLesson = selectedLesson;
            // Update current lesson index
            currentLessonIndex = index;
            // Update current portfolio items
            currentPortfolioItems = PortfolioItems.Where(p => p.Les.AppIdentifier == selectedLesson.AppIdentifier).ToList();
            var statusViewColorPair = GetStatusViewColorPairForLesson(currentLessonIndex, out var isNotStarted);
            // Set status line color
            statusLine.color = isNotStarted ? new Color(0.94f, 0.94f, 0.94f) : statusViewColorPair.BackgroundColor;
            // LessonContentView
            lessonContentView.SetLessonContent(selectedLesson.Theme, selectedLesson.Title, selectedLesson.ShortDescription, selectedLesson.XP, selectedLesson.Description);
            // Only the first requirement is shown; LoadFromPreloadedList resolves the references
            // against Lessons so Requirements[0].Node has its Index.
            if (selectedLesson.Requirements is { Length: > 0 })
            {
                selectedLesson.Requirements.LoadFromPreloadedList(Lessons);
                lessonContentView.requiredLessonPill.gameObject.SetActive(true);
                lessonContentView.requiredLessonPill.LabelText = "Les " + selectedLesson.Requirements[0].Node.Index;
            }
            else
            {
                lessonContentView.requiredLessonPill.gameObject.SetActive(false);
            }

            // The start button is shown only when the lesson is not busy or has no items, and is
            // not locked for the user or by requirements.
            lessonContentView.SetLessonStartButtonActive((!selectedLesson.IsBusy(currentPortfolioItems) || currentPortfolioItems.Count == 0) && !selectedLesson.IsLockedForUser(SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode) && !selectedLesson.IsLockedByRequirements(CompletedLessons));
            // Button text priority: handed in wins over started or busy, and both win over the
            // default.
            if (selectedLesson.IsSent(currentPortfolioItems))
            {
                lessonContentView.SetLessonStartButtonText("Les is ingeleverd");
            }
            else if (selectedLesson.IsStarted(SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode) || selectedLesson.IsBusy(currentPortfolioItems))
            {
                lessonContentView.SetLessonStartButtonText("Les is gestart");
            }
            else
            {
                lessonContentView.SetLessonStartButtonText("Les starten");
            }
            await bijlagenView.ResetContent(selectedLesson);

            // The evidence tab is usable once the lesson is started or has a busy item.
            if (selectedLesson.IsStarted(SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode) || selectedLesson.IsBusy(currentPortfolioItems))
            {
                // Bewijslast tab is enabled when the user has selected a lesson that he/she has started.
                bewijsLastTabView.SetDisabledState(false);
            }
            else
            {
                // Bewijslast tab is disabled when the user has not started the selected lesson.
                bewijsLastTabView.SetDisabledState(true);
            }

            var lastPortfolioItem = currentPortfolioItems.LastOrDefault();
            // With at least one item on a started lesson, a judgement may require a new round, so
            // the last item is read again after the call.
            if (lastPortfolioItem != null && selectedLesson.IsStarted(SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode))
            {
                await EnsureCreatedPortfolioItemNode();
                lastPortfolioItem = currentPortfolioItems.LastOrDefault();
            }

            // Show score buttons
            bewijslastView.RoundsBar.ClearAllButtons();
            bewijslastView.ClearAllScreenshotAreas();
            int roundIndex = 0;
            // roundIndex counts only non-null items, so each button's colour comes from the score
            // of its own round. Each OnClick captures that iteration's portfolioItem, since
            // foreach gives a fresh variable per pass.
            foreach (PortfolioItemNode portfolioItem in currentPortfolioItems)
            {
                if (portfolioItem != null)
                {
                    bewijslastView.RoundsBar.AddRoundButton(OnClick, GetStatusColor(currentLesson.GetPortfolioScoreForIndex(roundIndex, currentPortfolioItems, PortfolioItemsJudgements).GetAwaiter().GetResult()));
                    roundIndex++;
                }
                // Shows the clicked round: its note, editability (only while not Sent), and its
                // image files. A file already present under persistentDataPath is loaded from
                // disk; otherwise it is downloaded, and a failed download is logged and skipped.
                async void OnClick()
                {
                    bewijslastView.Do_SetNote(portfolioItem.Bewijslast);
                    bewijslastView.ClearAllScreenshotAreas();
                    bewijslastView.Do_SetIsEditable(!portfolioItem.Sent);
                    if (portfolioItem?.BewijsBestanden == null || portfolioItem.BewijsBestanden.Count == 0)
                    {
                        return;
                    }

                    foreach (var file in portfolioItem?.BewijsBestanden)
                    {
                        if (file.HasFile)
                        {
                            // Make texture file and add to the bewijslastView
                            if (file.ExtraProperties.ContentType.EndsWith("png", StringComparison.InvariantCultureIgnoreCase) ||
                                file.ExtraProperties.ContentType.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) ||
                                file.ExtraProperties.ContentType.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The display name strips image extensions from Value, e.g.
                                // "shot.png" becomes "shot".
                                var screenshotName = file.Value.Replace(".png", "").Replace(".jpg", "").Replace(".jpeg", "");
                                var path = Path.Combine(Application.persistentDataPath, file.Value);
                                if (!File.Exists(path))
                                {
                                    try
                                    {
                                        var texture = await file.DownloadTexture2DAsync(_ => {});
                                        if (texture != null)
                                        {
                                            bewijslastView.Do_AddScreenshot(texture, screenshotName);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.LogError("Failed to download texture: " + ex.Message);
                                    }
                                }
                                else
                                {
                                    var texture = LoadPNG(path);
                                    if (texture != null)
                                    {
                                        bewijslastView.Do_AddScreenshot(texture, screenshotName);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Show the screenshots of the latest round
            if (lastPortfolioItem?.BewijsBestanden?.Count > 0)
            {
                // The latest round is shown by default. Here the name comes from
                // ExtraProperties.FileName without its extension, or is empty when FileName is
                // null.
                foreach (var file in lastPortfolioItem.BewijsBestanden)
                {
                    if (!file.HasFile)
                    {
                        continue;
                    }
                    var contentType = file.ExtraProperties.ContentType;
                    if (!contentType.EndsWith("png", StringComparison.InvariantCultureIgnoreCase) &&
                        !contentType.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) &&
                        !contentType.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }
                    var fileName = file.ExtraProperties.FileName;
                    var screenshotName = fileName != null ? Path.GetFileNameWithoutExtension(fileName) : string.Empty;
                    var path = Path.Combine(Application.persistentDataPath, file.Value);
                    // A local copy takes precedence over downloading; continue skips the download
                    // even when loading the local copy returns null.
                    if (File.Exists(path))
                    {
                        var localTexture = LoadPNG(path);
                        if (localTexture != null)
                        {
                            bewijslastView.Do_AddScreenshot(localTexture, screenshotName);
                        }
                        continue;
                    }
                    try
                    {
                        var downloadedTexture = await file.DownloadTexture2DAsync(_ => {});
                        if (downloadedTexture != null)
                        {
                            bewijslastView.Do_AddScreenshot(downloadedTexture, screenshotName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to download texture: " + ex.Message);
                    }
                }
            }

            // With no item the note is cleared and editing is turned off.
            bewijslastView.Do_SetNote(lastPortfolioItem?.Bewijslast);
            bewijslastView.Do_SetIsEditable(lastPortfolioItem != null && !lastPortfolioItem.Sent);

            // The tab switches only on request; StartSelectedLesson passes false to stay on the
            // current tab.
            if (selectLessonContent)
            {
                tabGroupView.SelectTab(tabIndex);
            }
        }

        /// <summary>
        /// Reloads the chosen lesson and always switches to the requested tab.
        /// </summary>
        public async void OnLessonSelected(int lessonIndex, int tabIndex)
        {
            await LoadViews(lessonIndex, true, tabIndex);
        }

        /// <summary>
        /// Returns null for a missing file. Texture2D.LoadImage decodes PNG or JPG data and resizes
        /// the texture, so the 2x2 start size does not matter.
        /// </summary>
        public static Texture2D LoadPNG(string filePath)
        {
            if (File.Exists(filePath))
            {
                var fileData = File.ReadAllBytes(filePath);
                var texture = new Texture2D(2, 2); // Initial size can be replaced by LoadImage
                texture.LoadImage(fileData); // Replaces the content of the texture with the image; resizes automatically
                return texture;
            }
            return null;
        }

        /// <summary>
        /// Writes the current note into the last item of the current lesson and saves it; does
        /// nothing when the lesson has no items.
        /// </summary>
        public async void SavePortfolioItem()
        {
            if (currentPortfolioItems == null || currentPortfolioItems.Count == 0)
            {
                return;
            }

            var lastPortfolioItem = currentPortfolioItems.Last();
            lastPortfolioItem.Bewijslast = bewijslastView.Get_Note();
            await DataCraft.SaveNodeAsync(lastPortfolioItem);
        }

        /// <summary>
        /// The work runs only when the popup invokes the callback. Sent is set before saving and
        /// reset if the save throws, so the in-memory node does not stay marked as sent. The status
        /// colours and read-only state change only after a successful save; any exception is logged
        /// and the popup is hidden.
        /// </summary>
        public void TurnInPortfolioItem()
        {
            savePopup.Show(async () =>
            {
                try
                {
                    var lastPortfolioItem = currentPortfolioItems.LastOrDefault();
                    if (lastPortfolioItem == null)
                    {
                        return;
                    }
                    lastPortfolioItem.Bewijslast = bewijslastView.Get_Note();
                    lastPortfolioItem.Sent = true;
                    try
                    {
                        await DataCraft.SaveNodeAsync(lastPortfolioItem);
                    }
                    catch
                    {
                        lastPortfolioItem.Sent = false;
                        throw;
                    }
                    savePopup.gameObject.SetActive(false);
                    statusLine.color = statusColorLibrary.sent.BackgroundColor;
                    sidebarView.SelectedSidebarItem.SetStatusColor(statusColorLibrary.sent);
                    bewijslastView.Do_SetIsEditable(false);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    savePopup.gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Maps tab 0 to lesson content, 1 to attachments and 2 to the evidence view; other indexes
        /// do nothing.
        /// </summary>
        public void OnTabSelected(int index)
        {
            switch(index)
            {
                case 0:
                    lessonContentView.BringForward();
                    break;
                    
                case 1:
                    bijlagenView.BringForward();
                    break;
        
                case 2:
                    bewijslastView.BringForward();
                    break;
            }
        }
    }
}
