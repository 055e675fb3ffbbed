/*
 * Rebuilds the pills from a lesson's student files and links each time ResetContent is called,
 * destroying the previous pills first so that switching lessons leaves none behind. Nothing is
 * fetched while the list is built. A file is saved to disk on its first click, under its stored
 * Value, and later clicks open that local copy as it is.
 */
using System.Collections.Generic;
using System.IO;
using NaughtyAttributes;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.NativeOpenFile;
using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// The attachments tab: one pill per student file and per student link of the lesson. A file is downloaded to
    /// persistentDataPath when clicked and opened with the system's default program; a link opens in the browser.
    /// </summary>
    public class BijlagenView : View
    {
        [BoxGroup("References")]
        [SerializeField, Required] private TextPill attachmentPrefab;
        [BoxGroup("References")]
        [SerializeField, Required] private RectTransform attachmentContainer;

        /// <summary>
        /// Holds only the pills this view created, so ResetContent destroys exactly those and
        /// leaves anything else in the container alone.
        /// </summary>
        private readonly List<TextPill> attachments = new List<TextPill>();

#pragma warning disable CS1998 // Files are downloaded on click, not here.
        public async Awaitable ResetContent(LesNode lesson)
        {
            foreach (var attachment in attachments)
            {
                Destroy(attachment.gameObject);
            }
            attachments.Clear();

            if (lesson.FilesForStudent != null)
            {
                foreach (var file in lesson.FilesForStudent)
                {
                    // Entries without a file are skipped; the label uses the stored file name and
                    // falls back to Value when there is none.
                    if (file != null && file.HasFile)
                    {
                        // The lambda captures this loop's file, so each pill opens its own
                        // attachment.
                        do_AddAttachment(file.ExtraProperties?.FileName ?? file.Value, () => on_OpenFile(file));
                    }
                }
            }
            if (lesson.LinksForStudent != null)
            {
                foreach (var link in lesson.LinksForStudent)
                {
                    if (!string.IsNullOrEmpty(link))
                    {
                        do_AddAttachment(link, () => Application.OpenURL(link));
                    }
                }
            }
        }
#pragma warning restore CS1998

        private void do_AddAttachment(string label, System.Action onClick)
        {
            var attachment = Instantiate(attachmentPrefab, attachmentContainer);
            attachment.gameObject.SetActive(true);
            attachment.Do_Setup(label, null, null, null, onClick);
            attachments.Add(attachment);
        }

        private async void on_OpenFile(DataCraftFile file)
        {
            // Because the path is keyed by Value alone, a copy already on disk is opened without
            // downloading again.
            var path = Path.Combine(Application.persistentDataPath, file.Value);
            if (!File.Exists(path))
            {
                var data = await file.DownloadByteArrayAsync();
                // On a failed download nothing is written and nothing is opened, so the next click
                // tries again.
                if (data == null)
                {
                    Debug.LogError("Attachment could not be downloaded: " + file.Value);
                    return;
                }
                File.WriteAllBytes(path, data);
            }
            NativeOpenFile.Open(path);
        }
    }
}
