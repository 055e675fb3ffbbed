using System.Linq;

namespace SELTAVEL
{
    public partial class Window_BugReportViewer
    {
        /// <summary>
        /// One listing per fetched report, newest first, filtered by the current visibility; then the layout is
        /// rebuilt.
        /// </summary>
        private void do_BuildView()
        {
            foreach (var listing in listings)
            {
                Destroy(listing.gameObject);
            }
            listings.Clear();

            if (nodes == null) return;
            foreach (var node in nodes.OrderByDescending(n => n.Date))
            {
                var listing = Instantiate(listingPrefab, listingLayout.RectTransform);
                listing.gameObject.SetActive(true);
                listing.Do_SetBugReport(node, visibility, on_OpenSaveFile, listingLayout.BuildLayout);
                listings.Add(listing);
            }
            listingLayout.BuildLayout();
        }
    }
}
