using System.Collections.Generic;
using MHUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> 003 eased lerps run by the loop. </summary>
    public class MHUtils_CoroutinesTests : EngineTest
    {
        [Fact]
        public void An_eased_lerp_passes_through_eased_values_and_ends_exactly_on_its_target_after_its_duration()
        {
            List<float> values = new List<float>();
            bool done = false;
            float startTime = Time.time;
            Coroutines.PlayCoroutine(Coroutines.FloatLerp(v => values.Add(v), 0.1f, 0.7f, 0.5f, EaseType.EaseInOut, CalculateType.Cubic), () => done = true);

            EngineLoop.Do_RunSeconds(0.25f);
            Assert.False(done);
            // Halfway through an in-out curve sits halfway between the two values; a quarter in, it is still slow.
            Assert.Equal(0.4f, values[^1], 3);
            Assert.True(values[values.Count / 2] < 0.1f + 0.6f * 0.25f);

            Assert.True(EngineLoop.Do_RunUntil(() => done, 64));
            Assert.True(Time.time - startTime >= 0.5f);
            Assert.Equal(0.1f, values[0]);
            Assert.Equal(0.7f, values[^1]);
            for (int i = 1; i < values.Count; i++) Assert.True(values[i] >= values[i - 1]);
            Assert.True(values.Count > 30);
        }
    }
}
