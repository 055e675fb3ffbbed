/*
 * Builds the round buttons in the order they are added and numbers them by how many are already in
 * the list. The caller therefore clears the bar before a rebuild and adds rounds oldest first.
 */
using System;
using System.Collections.Generic;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// The row of round buttons above the evidence, one per round of the lesson, coloured by its judgement.
    /// </summary>
    public class RoundsBarView : View
    {
        [BoxGroup("References")]
        [SerializeField, Required] private Button roundButtonPrefab;
        [BoxGroup("References")]
        [SerializeField, Required] private RectTransform roundButtonContainer;

        private readonly List<Button> roundButtons = new List<Button>();

        public void ClearAllButtons()
        {
            foreach (var roundButton in roundButtons)
            {
                Destroy(roundButton.gameObject);
            }
            roundButtons.Clear();
        }

        /// <summary>
        /// A null colour keeps the button's default colour.
        /// </summary>
        public void AddRoundButton(Action onClick, Color? color)
        {
            var roundButton = Instantiate(roundButtonPrefab, roundButtonContainer);
            roundButton.gameObject.SetActive(true);
            // With no buttons yet the first is "Ronde 1"; with two already present the next is
            // "Ronde 3". The same text becomes the label.
            roundButton.name = "Ronde " + (roundButtons.Count + 1);
            var label = roundButton.GetComponentInChildren<TextMeshProUGUI>(true);
            if (label != null)
            {
                label.text = roundButton.name;
            }
            if (color != null && roundButton.image != null)
            {
                roundButton.image.color = color.Value;
            }
            // A null onClick is allowed; the button then does nothing when pressed.
            roundButton.onClick.AddListener(() => onClick?.Invoke());
            roundButtons.Add(roundButton);
        }
    }
}
