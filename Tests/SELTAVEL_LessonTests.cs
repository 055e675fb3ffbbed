/*
 * Checks lesson locks and lesson completion against seeded lesson data, with game calls and user
 * switches under different sign-ins. The constructor runs before each xUnit test, so every test
 * starts with the seed path set and the student signed in. get_Result runs the engine loop until
 * an Awaitable finishes and then takes its result, and do_Save wraps a node save so it fits
 * get_Result. The completion test signs in as the teacher to judge a saved round and as the
 * student to ask which lessons are completed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELTAVEL;
using SELTAVEL.PortfolioApp;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.Unity;
using Telrevia.DataCraft.Unity.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> Lesson locks and completion, on the lessons of the DataCraft stand-in's seed (Kostprijsberekening requires SWOT). </summary>
    public class SELTAVEL_LessonTests : EngineTest
    {
        public SELTAVEL_LessonTests()
        {
            // The seed path must be set before the first sign-in, which checks users against the
            // seed.
            Environment.SetEnvironmentVariable(DataCraftServer.seedPathSetting, Path.Combine(Application.projectRoot, "stubs", "DataCraft", "Seed"));
            do_SignIn("student", "hooi-en-stro");
        }

        static void do_SignIn(string userName, string password) => DCLib.Instance.SignIn(DataCraftServer.Get_PasswordGrant(userName, password));

        static T get_Result<T>(Awaitable<T> awaitable)
        {
            EngineLoop.Do_RunUntil(() => awaitable.IsCompleted, 64);
            // If the awaitable has not finished within 64 steps, this call is where the test
            // fails.
            return awaitable.GetAwaiter().GetResult();
        }

        [Fact]
        public void A_lesson_stays_locked_until_its_required_lesson_is_completed()
        {
            List<LesNode> lessons = get_Result(LessonUtility.FetchAllLessonNodesAsync());
            Assert.Equal(new[] { "SWOT, ondernemerschap", "Kostprijsberekening", "I&R", "Inkopen", "Leveranciers", "Voorraadbeheer" }, lessons.Select(l => l.Title));
            LesNode first = lessons[0], second = lessons[1];

            // The first argument is null, and only the list of completed lessons decides the lock.
            Assert.True(second.IsLocked(null, new List<LesNode>()));
            Assert.False(second.IsLocked(null, new List<LesNode> { first }));
        }

        [Fact]
        public void A_lesson_counts_as_completed_once_its_judgement_reaches_the_games_threshold()
        {
            // The student hands in a round of Inkopen; the teacher judges it just below the threshold GameManager passes.
            const string inkopen = "7b2408479c0a4e459b9f5f2b632bf72d";
            PortfolioItemNode round = DataCraft.CreateUserNode<PortfolioItemNode>();
            round.Les = NodeReference<LesNode>.Create(inkopen);
            round.Sent = true;
            // The round has to be saved and marked sent before a teacher can judge it.
            get_Result(do_Save(round));

            do_SignIn("docent", "zadel-42");
            PortfolioItemJudgementNode judgement = new PortfolioItemJudgementNode
            {
                AppIdentifier = "J1", ScopeId = round.ScopeId, PortfolioItem = NodeReference<PortfolioItemNode>.Create(round), OverallScore = 49
            };
            get_Result(do_Save(judgement));

            do_SignIn("student", "hooi-en-stro");
            // A score of 49 stays under the threshold of 50.
            Assert.Empty(get_Result(LessonUtility.GetCompletedLessonsAsync(50f)));

            do_SignIn("docent", "zadel-42");
            judgement.OverallScore = 50;
            get_Result(do_Save(judgement));

            do_SignIn("student", "hooi-en-stro");
            // A score of 50 counts, so the threshold is inclusive, and only the judged lesson is
            // listed.
            Assert.Equal(new[] { inkopen }, get_Result(LessonUtility.GetCompletedLessonsAsync(50f)).Select(l => l.AppIdentifier));
        }

        static async Awaitable<bool> do_Save(NodeModel node)
        {
            await DataCraft.SaveNodeAsync(node);
            return true;
        }
    }
}
