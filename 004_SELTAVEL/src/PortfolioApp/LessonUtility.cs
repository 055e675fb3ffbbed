using System.Collections.Generic;
using System.Linq;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.NodeModels;
using Telrevia.DataCraft.Unity;
using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// Lesson state from DataCraft: fetching lessons, rounds (portfolio items) and judgements, and deriving from them
    /// whether a lesson is started, busy, sent, completed or locked. A lesson's rounds are its portfolio items, in the
    /// order they were created.
    /// </summary>
    public static class LessonUtility
    {
        /// <summary>
        /// Score of a sent round that has no judgement yet; negative, so it keeps the sent colour.
        /// </summary>
        public const float notJudgedScore = -1f;

        // Fetching
        /// <summary>
        /// All lessons, ordered by their Index.
        /// </summary>
        public static async Awaitable<List<LesNode>> FetchAllLessonNodesAsync()
        {
            var lessons = await DataCraft.GetNodesAsync<LesNode>();
            return lessons.OrderBy(l => l.Index).ToList();
        }

        /// <summary>
        /// The user's rounds of the given lessons. A round's AppIdentifier ends in its round count after the same
        /// prefix (scope id and lesson identifier), so ordering by length, then text, gives creation order.
        /// </summary>
        public static async Awaitable<List<PortfolioItemNode>> FetchAllPortfolioItemNodesAsync(List<LesNode> lessons)
        {
            var lessonIds = new HashSet<string>(lessons.Select(l => l.AppIdentifier));
            var items = await DataCraft.GetNodesAsync<PortfolioItemNode>();
            return items.Where(p => p.Les != null && lessonIds.Contains(p.Les.AppIdentifier))
                .OrderBy(p => p.AppIdentifier?.Length ?? 0)
                .ThenBy(p => p.AppIdentifier, System.StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// The judgements of the given rounds, at most userPageSize of them.
        /// </summary>
        public static async Awaitable<List<PortfolioItemJudgementNode>> FetchAllUserPortfolioItemJudgementNodesAsync(int userPageSize, List<PortfolioItemNode> portfolioItems)
        {
            var itemIds = new HashSet<string>(portfolioItems.Select(p => p.AppIdentifier));
            var judgements = await DataCraft.GetNodesAsync<PortfolioItemJudgementNode>();
            return judgements.Where(j => j.PortfolioItem != null && itemIds.Contains(j.PortfolioItem.AppIdentifier))
                .Take(userPageSize)
                .ToList();
        }

        // Completed
        /// <summary>
        /// Lessons whose portfolio score (the judgement of their latest round) is at least scoreThreshold.
        /// </summary>
        public static List<LesNode> GetCompletedLessons(float scoreThreshold, List<LesNode> lessons, List<PortfolioItemNode> portfolioItems, List<PortfolioItemJudgementNode> judgements)
        {
            return lessons.Where(l => l.GetPortfolioScore(portfolioItems, judgements) >= scoreThreshold).ToList();
        }

        /// <summary>
        /// Fetches lessons, rounds and judgements, then returns the completed lessons as GetCompletedLessons does.
        /// </summary>
        public static async Awaitable<List<LesNode>> GetCompletedLessonsAsync(float scoreThreshold)
        {
            var lessons = await FetchAllLessonNodesAsync();
            var portfolioItems = await FetchAllPortfolioItemNodesAsync(lessons);
            var judgements = await FetchAllUserPortfolioItemJudgementNodesAsync(1000, portfolioItems);
            return GetCompletedLessons(scoreThreshold, lessons, portfolioItems, judgements);
        }

        // Locks
        /// <summary>
        /// Locked by the teacher: the lesson is in the user's LockedLessons.
        /// </summary>
        public static bool IsLockedForUser(this LesNode lesson, UserNode user)
        {
            return user?.LockedLessons != null && user.LockedLessons.Any(r => r != null && r.AppIdentifier == lesson.AppIdentifier);
        }

        /// <summary>
        /// Locked while any required lesson is not among the completed lessons.
        /// </summary>
        public static bool IsLockedByRequirements(this LesNode lesson, List<LesNode> completedLessons)
        {
            if (lesson.Requirements == null || lesson.Requirements.Length == 0)
            {
                return false;
            }
            return lesson.Requirements.Any(r => r != null && !completedLessons.Any(c => c.AppIdentifier == r.AppIdentifier));
        }

        public static bool IsLocked(this LesNode lesson, UserNode user, List<LesNode> completedLessons)
        {
            return lesson.IsLockedForUser(user) || lesson.IsLockedByRequirements(completedLessons);
        }

        // Progress
        /// <summary>
        /// Adds the lesson to the user's StartedLessons and saves the user node; starting it again changes nothing.
        /// </summary>
        public static async Awaitable StartLesson(LesNode lesson)
        {
            var user = SingletonMonoBehaviour<PortfolioInstance>.Instance.UserNode;
            if (get_HasStarted(user, lesson))
            {
                return;
            }
            user.StartedLessons ??= new DataCraftList<NodeReference<LesNode>>();
            user.StartedLessons.Add(NodeReference<LesNode>.Create(lesson));
            await DataCraft.SaveNodeAsync(user);
        }

        public static bool IsStarted(this LesNode lesson, UserNode user)
        {
            return get_HasStarted(user, lesson);
        }

        private static bool get_HasStarted(UserNode user, LesNode lesson)
        {
            return user?.StartedLessons != null && user.StartedLessons.Any(r => r != null && r.AppIdentifier == lesson.AppIdentifier);
        }

        /// <summary>
        /// Busy once the lesson has at least one round.
        /// </summary>
        public static bool IsBusy(this LesNode lesson, List<PortfolioItemNode> portfolioItems)
        {
            return get_Rounds(lesson, portfolioItems).Count > 0;
        }

        /// <summary>
        /// Sent when the latest round has been handed in.
        /// </summary>
        public static bool IsSent(this LesNode lesson, List<PortfolioItemNode> portfolioItems)
        {
            var lastRound = get_Rounds(lesson, portfolioItems).LastOrDefault();
            return lastRound != null && lastRound.Sent;
        }

        /// <summary>
        /// The score of the latest round's judgement; notJudgedScore when there is no round or no judgement.
        /// </summary>
        public static float GetPortfolioScore(this LesNode lesson, List<PortfolioItemNode> portfolioItems, List<PortfolioItemJudgementNode> judgements)
        {
            var lastRound = get_Rounds(lesson, portfolioItems).LastOrDefault();
            return get_Score(lastRound, judgements) ?? notJudgedScore;
        }

        /// <summary>
        /// The score of the judgement of round roundIndex, null when that round does not exist or is not judged.
        /// </summary>
#pragma warning disable CS1998 // Completes at once, so callers may read the result synchronously.
        public static async Awaitable<float?> GetPortfolioScoreForIndex(this LesNode lesson, int roundIndex, List<PortfolioItemNode> portfolioItems, List<PortfolioItemJudgementNode> judgements)
        {
            var rounds = get_Rounds(lesson, portfolioItems);
            return roundIndex >= 0 && roundIndex < rounds.Count ? get_Score(rounds[roundIndex], judgements) : null;
        }
#pragma warning restore CS1998

        private static List<PortfolioItemNode> get_Rounds(LesNode lesson, List<PortfolioItemNode> portfolioItems)
        {
            return portfolioItems?.Where(p => p != null && p.Les != null && p.Les.AppIdentifier == lesson.AppIdentifier).ToList() ?? new List<PortfolioItemNode>();
        }

        private static float? get_Score(PortfolioItemNode round, List<PortfolioItemJudgementNode> judgements)
        {
            var judgement = round == null ? null : judgements?.LastOrDefault(j => j.PortfolioItem != null && j.PortfolioItem.AppIdentifier == round.AppIdentifier);
            return judgement?.OverallScore;
        }
    }
}
