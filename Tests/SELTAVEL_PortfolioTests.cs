/*
 * Drives the computer's portfolio and social media programs in a played game and compares what
 * they show with the nodes and files that DataCraftServer holds. do_OpenProgram goes through the
 * computer's start menu. do_Screenshot takes one screenshot and ends it with whichever click it is
 * given. get_IsActive reads one child's active flag on the n-th sidebar item. Rounds are found by
 * the inkopen app identifier and read with the current access token. Judging a round on the
 * server, then powering the screen off and opening the program again, shows the refreshed
 * portfolio.
 */
using System.Linq;
using SELTAVEL;
using SELTAVEL.PortfolioApp;
using Telrevia.DataCraft.Unity.Api;
using UnityEngine;
using Xunit;
using static Tests.SELTAVEL_GameTests;

namespace Tests
{
    /// <summary> The portfolio and social media programs of the computer, on the DataCraft stand-in's seed, through the Player's commands. </summary>
    public class SELTAVEL_PortfolioTests : EngineTest
    {
        /// <summary>
        /// App identifier of the lesson these tests start and turn in; it also forms the screenshot
        /// objects' names u-student{inkopen}0_0 and 0_1.
        /// </summary>
        const string inkopen = "7b2408479c0a4e459b9f5f2b632bf72d";

        /// <summary>
        /// Opens the computer, then its start menu, then the named program, and waits 3 for the
        /// program to load.
        /// </summary>
        static void do_OpenProgram(string button) => do_Commands("click computer", "wait 1", "click startButton", "click " + button, "wait 3");

        /// <summary>
        /// accept is the last click: acceptButton keeps the shot and
        /// ScreenshotCamera_UI/closeButton drops it, which is why three shots in the first test
        /// leave two.
        /// </summary>
        static void do_Screenshot(string accept) => do_Commands("click screenshotButton", "wait 2", "click takeScreenshotButton", "wait 1", accept, "wait 3");

        /// <summary>
        /// n counts from 1 over the sidebar items in child order, so n = 2 reads element 1.
        /// </summary>
        static bool get_IsActive(string name, int n) => GameObject.Find("sidebarView").GetComponentsInChildren<SidebarItemView>()[n - 1].transform.Find(name).gameObject.activeSelf;

        [Fact]
        public void A_started_lesson_gets_its_screenshots_is_turned_in_and_once_judged_shows_completed_and_unlocks_the_next_day()
        {
            do_Play(() =>
            {
                do_OpenProgram("portfolioButton");
                // Six lessons are listed: items 2 and 5 are locked, and item 6 is locked by the
                // teacher.
                Assert.Equal(6, Object.FindObjectsByType<SidebarItemView>(FindObjectsSortMode.None).Length);
                Assert.True(get_IsActive("lockContainer", 2) && get_IsActive("lockContainer", 5) && get_IsActive("lockByTeacherContainer", 6));

                // '#4' picks the fourth sidebar item, the one read at index 3 further down. Its
                // lesson is started and its evidence tab opened.
                do_Commands("click sidebarItemPrefab(Clone)#4", "wait 2", "click lessonStartButton", "wait 2", "click bewijslastTab");
                do_Screenshot("click acceptButton");
                do_Screenshot("click ScreenshotCamera_UI/closeButton");
                do_Screenshot("click acceptButton");
                // Single fails the test if the server holds no round, or more than one, for this
                // lesson.
                PortfolioItemNode round = DataCraftServer.Get_Nodes<PortfolioItemNode>(Telrevia.DataCraft.Lib.DCLib.Instance.AccessToken, false)
                    .Single(p => p.Les.AppIdentifier == inkopen);
                // Of three shots the second was closed, so two files are on the server and two
                // children are in the container.
                Assert.Equal(2, round.BewijsBestanden.Count);
                Assert.Equal(2, GameObject.Find("screenshotContainer").transform.childCount);

                // The note is saved before turning in, and the confirmation is accepted; the
                // server node then has Sent set and the note as Bewijslast.
                do_Commands("type noteField Twee leveranciers", "click saveButton", "wait 1", "click turnInButton", "wait 1", "click okButton", "wait 2");
                round = DataCraftServer.Get_Nodes<PortfolioItemNode>(Telrevia.DataCraft.Lib.DCLib.Instance.AccessToken, false).Single(p => p.Les.AppIdentifier == inkopen);
                Assert.True(round.Sent);
                Assert.Equal("Twee leveranciers", round.Bewijslast);

                // Judging at 60 on the server, then restarting the screen and reopening the
                // program, unlocks item 5.
                DataCraftServer.Do_JudgeLatestRound("student", 60, inkopen);
                do_Commands("click screenPowerButton", "wait 2");
                do_OpenProgram("portfolioButton");
                Assert.False(get_IsActive("lockContainer", 5));
                // The controller's status colour for lesson 3 must match the background of the
                // fourth sidebar item, index 3 counting from 0.
                Color green = Object.FindFirstObjectByType<PortfolioController>().GetStatusViewColorPairForLesson(3, out _).BackgroundColor;
                Assert.Equal(green, GameObject.Find("sidebarView").GetComponentsInChildren<SidebarItemView>()[3].transform.Find("selectedBackgroundImage").GetComponent<UnityEngine.UI.Image>().color);

                // The lesson's boost is not granted until the day ends and its unlock window is
                // continued.
                Assert.False(QuestManager.Instance.Get_HasUnlock(UnlockType.Service_Delivery_Discount));
                do_Commands("click screenPowerButton", "wait 2", "wait 150", "click endOfDayScreen/continueButton", "wait 5", "click Window_LessonUnlock(Clone)/continueButton", "wait 3");
                Assert.True(QuestManager.Instance.Get_HasUnlock(UnlockType.Service_Delivery_Discount));
            });
        }

        [Fact]
        public void A_screenshot_of_the_open_round_is_renamed_or_removed_in_its_popup()
        {
            do_Play(() =>
            {
                do_OpenProgram("portfolioButton");
                do_Commands("click sidebarItemPrefab(Clone)#4", "wait 2", "click lessonStartButton", "wait 2");
                do_Screenshot("click acceptButton");
                do_Screenshot("click acceptButton");
                // The first screenshot is renamed in its popup and the second one removed, each
                // chosen by its object name.
                do_Commands($"click u-student{inkopen}0_0", "wait 1", "type TitleField Hooischuur", "click editScreenshotPopup/saveButton", "wait 1",
                    $"click u-student{inkopen}0_1", "wait 1", "click removeButton", "wait 1");

                PortfolioItemNode round = DataCraftServer.Get_Nodes<PortfolioItemNode>(Telrevia.DataCraft.Lib.DCLib.Instance.AccessToken, false).Single(p => p.Les.AppIdentifier == inkopen);
                // One file is left on the server, named with .png added to the typed title, and
                // one child is left in the container, named by the title.
                Assert.Equal("Hooischuur.png", Assert.Single(round.BewijsBestanden).ExtraProperties.FileName);
                Assert.Equal(new[] { "Hooischuur" }, GameObject.Find("screenshotContainer").transform.Cast<Transform>().Select(t => t.name));
            });
        }

        [Fact]
        public void A_social_media_post_once_unlocked_is_a_stored_square_screenshot_counted_with_the_posts()
        {
            do_Play(() =>
            {
                do_OpenProgram("socialMediaButton");
                // Without the SocialMedia unlock, clicking the post button is refused.
                Assert.False(Program.Do_Command("click postButton"));

                // The unlock is added directly; powering the screen off and reopening the program
                // makes posting available.
                QuestManager.Instance.Do_AddUnlock(UnlockType.SocialMedia);
                do_Commands("click screenPowerButton", "wait 2");
                do_OpenProgram("socialMediaButton");
                do_Commands("click postButton", "wait 2", "click takeScreenshotButton", "wait 1", "click acceptButton", "wait 3");

                // One post is counted by the customer manager, shown in postsText, and stored as
                // one server node.
                Assert.Equal(1, CustomerManager.Instance.Get_TotalSocialMediaPosts());
                Assert.Equal("1", GameObject.Find("postsText").GetComponent<TMPro.TMP_Text>().text);
                SocialMediaPostNode post = Assert.Single(DataCraftServer.Get_Nodes<SocialMediaPostNode>(Telrevia.DataCraft.Lib.DCLib.Instance.AccessToken, false));
                // LoadImage replaces the 2x2 size with the stored file's own size, so equal width
                // and height show a square image.
                Texture2D image = new Texture2D(2, 2);
                image.LoadImage(DataCraftServer.Get_File(Telrevia.DataCraft.Lib.DCLib.Instance.AccessToken, post.Image.Id));
                Assert.Equal(image.width, image.height);
            });
        }
    }
}
