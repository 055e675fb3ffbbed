/*
 * Tests the token keepers on their own, with no game objects. A keeper stays on while any token it
 * gave out is unreturned, and it reports only changes of state to its callback. Tokens can be
 * returned at once, after a delay run on the engine loop, or all together as a group. Timed
 * actions fire once when the checked clock reaches their time, and the hijack keeper hands the
 * input to the group added last.
 */
using System.Collections.Generic;
using MHUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> The token keepers behind disabled input, paused time, hidden HUD, timeouts and hijacked touches. </summary>
    public class MHUtils_TokenTests : EngineTest
    {
        [Fact]
        public void Keeper_StaysOnUntilEveryTokenIsReturned_AndAReturnedTokenCannotSwitchItOffTwice()
        {
            var states = new List<bool>();
            // The callback gets the keeper's new state each time it changes, and states records
            // those changes in order.
            var keeper = new ActionTokenKeeper(states.Add);
            ActionToken window = null, popup = null;

            keeper.Do_RefreshToken(ref window);
            // Refreshing a ref that already holds a token adds no second one, since the recorded
            // states show only one switch on.
            keeper.Do_RefreshToken(ref window);
            keeper.Do_RefreshToken(ref popup);
            Assert.True(keeper.Get_HasTokens());

            ActionToken windowCopy = window;
            ActionToken.Do_Return(ref window);
            Assert.Null(window);
            Assert.True(keeper.Get_HasTokens());

            // Returning again, whether through the old copy or the now-null ref, does not count;
            // the popup token still keeps the keeper on.
            windowCopy.Do_Return();
            ActionToken.Do_Return(ref window);
            Assert.True(keeper.Get_HasTokens());

            ActionToken.Do_Return(ref popup);
            Assert.False(keeper.Get_HasTokens());
            // One switch on and one off, however many calls were made between them.
            Assert.Equal(new[] { true, false }, states);

            var group = new ActionTokenGroup();
            var colliderA = new ActionTokenKeeper();
            var colliderB = new ActionTokenKeeper();
            // One group holds a token from each keeper, so a single return switches both off.
            colliderA.Do_AddToken(ref group);
            colliderB.Do_AddToken(ref group);
            group.Do_Return();
            Assert.False(colliderA.Get_HasTokens() || colliderB.Get_HasTokens());
        }

        [Fact]
        public void DelayedReturn_SwitchesTheKeeperOffAfterItsSecondsOnTheLoop()
        {
            var keeper = new ActionTokenKeeper();
            ActionToken token = null;
            keeper.Do_RefreshToken(ref token);
            // Returned with a 6 second delay: still on after 5 seconds of loop time, off by 6.5.
            token.Do_Return(6f);

            EngineLoop.Do_RunSeconds(5f);
            Assert.True(keeper.Get_HasTokens());
            EngineLoop.Do_RunSeconds(1.5f);
            Assert.False(keeper.Get_HasTokens());
        }

        [Fact]
        public void TimedAction_RunsOnceWhenTheClockReachesItsTime_UnlessCancelled()
        {
            var keeper = new TimedActionTokenKeeper();
            int timeouts = 0, cancelled = 0;
            keeper.Get_TimedAction(10, () => timeouts++);
            TimedActionToken talk = keeper.Get_TimedAction(10, () => cancelled++);

            // At 9 neither action is due. The second one is cancelled before 10, so only the first
            // runs, and it does not run again at 11.
            keeper.Do_CheckTriggers(9);
            TimedActionToken.Do_Cancel(ref talk);
            keeper.Do_CheckTriggers(10);
            keeper.Do_CheckTriggers(11);

            Assert.Equal(1, timeouts);
            Assert.Equal(0, cancelled);
        }

        [Fact]
        public void Hijack_GoesToTheLatestGroup_AndEndsWhenEveryGroupIsReturned()
        {
            var keeper = new HijackTokenKeeper<string>();
            var picker = new HijackTokenGroup<string>("picker");
            var selector = new HijackTokenGroup<string>("selector");

            // The group added last holds the hijack; once it is returned, the one added before
            // takes over.
            keeper.Do_AddToken(picker);
            keeper.Do_AddToken(selector);
            Assert.Equal("selector", keeper.Get_Hijack());

            selector.Do_Return();
            Assert.Equal("picker", keeper.Get_Hijack());
            picker.Do_Return();
            Assert.False(keeper.Get_IsHijacked());
        }
    }
}
