using System.Collections.Generic;
using System.IO;
using System.Linq;
using NaughtyAttributes;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.Unity;
using Telrevia.NativeOpenFile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// The evidence tab: the rounds bar, the note and the screenshots of a round, and the save and hand-in buttons,
    /// which call the PortfolioController above this view. Screenshots are kept as PNG files under persistentDataPath;
    /// clicked, one of a round still open is edited in the screenshot popup (its title, or removed), one of a sent
    /// round opens with the system's default program.
    /// </summary>
    public class BewijslastView : View
    {
        [field: BoxGroup("References")]
        [field: SerializeField, Required] public RoundsBarView RoundsBar { get; private set; }
        [BoxGroup("References")]
        [SerializeField, Required] private TMP_InputField noteField;
        [BoxGroup("References")]
        [SerializeField, Required] private Button saveButton;
        [BoxGroup("References")]
        [SerializeField, Required] private Button turnInButton;
        [BoxGroup("References")]
        [SerializeField, Required] private Button screenshotPrefab;
        [BoxGroup("References")]
        [SerializeField, Required] private RectTransform screenshotContainer;
        [BoxGroup("References")]
        [SerializeField, Required] private PortfolioPopup_EditScreenshot editScreenshotPopup;

        private readonly List<Button> screenshotAreas = new List<Button>();
        private PortfolioController portfolioController;

        /// <summary>
        /// Finds the controller and hooks the buttons to it, once.
        /// </summary>
        public void Do_Initialize()
        {
            if (portfolioController != null)
            {
                return;
            }
            portfolioController = GetComponentInParent<PortfolioController>(true);
            saveButton.onClick.AddListener(() => portfolioController.SavePortfolioItem());
            turnInButton.onClick.AddListener(() => portfolioController.TurnInPortfolioItem());
        }

        public void Do_SetNote(string note)
        {
            noteField.text = note ?? string.Empty;
        }

        public string Get_Note()
        {
            return noteField.text;
        }

        public void Do_SetIsEditable(bool isEditable)
        {
            noteField.interactable = isEditable;
            saveButton.interactable = isEditable;
            turnInButton.interactable = isEditable;
        }

        public void ClearAllScreenshotAreas()
        {
            foreach (var screenshotArea in screenshotAreas)
            {
                Destroy(screenshotArea.gameObject);
            }
            screenshotAreas.Clear();
        }

        public void Do_AddScreenshot(Texture2D texture, string screenshotName)
        {
            var screenshotArea = Instantiate(screenshotPrefab, screenshotContainer);
            screenshotArea.gameObject.SetActive(true);
            screenshotArea.name = screenshotName;
            var image = screenshotArea.GetComponentInChildren<RawImage>(true);
            if (image != null)
            {
                image.texture = texture;
            }
            var label = screenshotArea.GetComponentInChildren<TextMeshProUGUI>(true);
            if (label != null)
            {
                label.text = screenshotName;
            }
            screenshotArea.onClick.AddListener(() => on_ScreenshotClicked(screenshotArea, texture));
            screenshotAreas.Add(screenshotArea);
        }

        /// <summary>
        /// Attaches a new screenshot to the round: written as a PNG under persistentDataPath, added to the round's
        /// files and uploaded with it. A sent round is read-only and gets nothing.
        /// </summary>
        public async Awaitable Do_AddNewScreenshot(PortfolioItemNode portfolioItem, Texture2D texture)
        {
            if (portfolioItem.Sent)
            {
                Debug.LogWarning("The round is sent already; the screenshot is not attached.");
                return;
            }
            var screenshotName = portfolioItem.AppIdentifier + "_" + portfolioItem.BewijsBestanden.Count;
            var fileName = screenshotName + ".png";
            var data = texture.EncodeToPNG();
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), data);

            var file = DataCraftFile.CreateEmpty(portfolioItem, nameof(PortfolioItemNode.BewijsBestanden));
            portfolioItem.BewijsBestanden.Add(file);
            await file.UploadFileAsync(data, fileName, portfolioItem);
            Do_AddScreenshot(texture, screenshotName);
        }

        private void on_ScreenshotClicked(Button screenshotArea, Texture2D texture)
        {
            // The file is found by its title among the rounds still open; only those can be edited.
            PortfolioItemNode round = noteField.interactable ? portfolioController.PortfolioItems.FirstOrDefault(p => !p.Sent
                && p.BewijsBestanden.Any(f => Path.GetFileNameWithoutExtension(f.ExtraProperties?.FileName) == screenshotArea.name)) : null;
            if (round == null)
            {
                on_OpenScreenshot(texture, screenshotArea.name);
                return;
            }
            DataCraftFile file = round.BewijsBestanden.First(f => Path.GetFileNameWithoutExtension(f.ExtraProperties?.FileName) == screenshotArea.name);
            editScreenshotPopup.Do_SetPopup(texture, screenshotArea.name, async title =>
            {
                file.ExtraProperties.FileName = title + ".png";
                screenshotArea.name = title;
                var label = screenshotArea.GetComponentInChildren<TextMeshProUGUI>(true);
                if (label != null)
                {
                    label.text = title;
                }
                await DataCraft.SaveNodeAsync(round);
            }, async () =>
            {
                round.BewijsBestanden.Remove(file);
                screenshotAreas.Remove(screenshotArea);
                Destroy(screenshotArea.gameObject);
                await DataCraft.SaveNodeAsync(round);
            });
        }

        private void on_OpenScreenshot(Texture2D texture, string screenshotName)
        {
            var path = Path.Combine(Application.persistentDataPath, screenshotName + ".png");
            if (!File.Exists(path))
            {
                File.WriteAllBytes(path, texture.EncodeToPNG());
            }
            NativeOpenFile.Open(path);
        }
    }
}
