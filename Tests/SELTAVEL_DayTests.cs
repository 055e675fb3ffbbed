/*
 * Runs the day cycle and the localized text component through a game-manager subclass that records
 * each step it passes in a list. The first test loads a simulated save, speeds up game time and
 * waits for the end of day and the continue button, then clicks it and checks the next day's
 * steps. The second test loads the localization tables and then sets texts on a new component.
 */
using System.Collections.Generic;
using System.Linq;
using SELTAVEL;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary> The game day rolling over, and localized texts. </summary>
    public class SELTAVEL_DayTests : EngineTest
    {
        /// <summary> The game manager base with its steps noted as they run. </summary>
        public class DayGame : GameManagerBase
        {
            /// <summary>
            /// The overrides below fill this in call order, and the tests compare it as a whole, so
            /// one extra entry breaks every expected sequence.
            /// </summary>
            public List<string> steps = new List<string>();

            public void Do_Start()
            {
                do_LoadSaveFile(null, LoadType.Simulated);
                do_StartSimulation();
            }

            public override void On_EndOfDay(int day)
            {
                // This is logged before the base call, so it records the time the day ended, which
                // is 20:00 in the first test.
                steps.Add($"end {day} at {TimeManager.Instance.CurrentTime}");
                base.On_EndOfDay(day);
                steps.Add("end done");
            }

            public override void On_StartOfDay(int day)
            {
                steps.Add($"start {day}");
                base.On_StartOfDay(day);
            }

            public override void Do_SaveGameState()
            {
                // The day is read from the save data just built, and the expected "save 1" shows
                // the saved day is already the next one.
                do_CreateSaveFile().Get_FirstSaveData(TimeManager.dataKey, out SaveFileData data);
                steps.Add($"save {data.Get_Value("day", "")}");
            }

            /// <summary>
            /// "start done" is added only after the base lesson check has finished, so it always
            /// follows "start N".
            /// </summary>
            protected override async Awaitable do_CheckNewCompletedLessons()
            {
                await base.do_CheckNewCompletedLessons();
                steps.Add("start done");
            }
        }

        [Fact]
        public void The_day_ends_at_its_end_time_and_the_next_starts_after_continue()
        {
            DayGame game = new GameObject("game").AddComponent<DayGame>();
            game.Do_Start();
            TimeManager.Instance.Do_SetTimeMultiplier(10);

            Assert.True(EngineLoop.Do_RunUntil(() => game.steps.Contains("end done"), 64 * 20));
            Assert.True(EngineLoop.Do_RunUntil(() => GameObject.Find("continueButton") != null, 64 * 20));
            // The save entry falls between "end 0" and "end done", so the base end of day saves
            // before it returns.
            Assert.Equal(new[] { "start 0", "start done", "end 0 at 20:00", "end done", "save 1" }, game.steps);

            EventSystem.Do_Click(GameObject.Find("continueButton"));
            // Two more entries, making seven, mark the second start and its completed lesson
            // check.
            Assert.True(EngineLoop.Do_RunUntil(() => game.steps.Count == 7, 64 * 5));
            Assert.Equal(new[] { "start 1", "start done" }, game.steps.Skip(5));
            Assert.Equal(1, TimeManager.Instance.CurrentDay);
            Assert.True(EngineLoop.Do_RunUntil(() => TimeManager.Instance.CurrentTime.Get_IsAfter(GameTime.DayStartTime), 64 * 5));
        }

        [Fact]
        public void A_text_resolves_from_its_table_and_a_missing_key_shows_the_key()
        {
            Awaitable load = LocalizationManager.Do_LoadLocalization();
            Assert.True(EngineLoop.Do_RunUntil(() => load.IsCompleted, 64));
            LocalizationText text = new GameObject("text").AddComponent<LocalizationText>();

            // The third day of the second month, because the offset is daysInMonth + 2 days from
            // day 0.
            text.Do_SetText(new GameDate(GameDate.daysInMonth + 2).Get_Text());
            Assert.Equal("3 Zomer, jaar 1", text.GetComponent<TextMeshProUGUI>().text);
            // A key that the table lacks is shown as the key itself.
            text.Do_SetText(new LocString("Localization", "[NO_SUCH_KEY]"));
            Assert.Equal("[NO_SUCH_KEY]", text.GetComponent<TextMeshProUGUI>().text);
            // SKIP text is shown as given, with no table lookup.
            text.Do_SetText(LocString.SKIP("[YES]"));
            Assert.Equal("[YES]", text.GetComponent<TextMeshProUGUI>().text);
        }
    }
}
