/*
 * Serializable pair of background and text colours applied by SidebarItemView.SetStatusColor.
 */
using System;
using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    [Serializable]
    public struct StatusViewColorPair
    {
        public Color BackgroundColor;
        public Color TextColor;
    }
}
