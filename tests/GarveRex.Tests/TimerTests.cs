/*
 * Checks a timer that runs a callback on a period: a callback that takes state must get that state
 * and fire more than once. Infinite times passed to Change must stop it, a later Change must
 * restart it, and Dispose must stop it again.
 */
using System;
using System.Threading;
using Xunit;

namespace GarveRex.Tests
{
    public class TimerTests
    {
        [Fact]
        public void StatefulActionGetsItsStateAndRepeatsOnItsPeriod()
        {
            var calls = new SemaphoreSlim(0);
            object seen = null;
            using (new TimerPCL.Timer(s => { seen = s; calls.Release(); }, "state", TimeSpan.Zero, TimeSpan.FromMilliseconds(20)))
            {
                // Two successful waits show the callback ran at least twice, so it repeated rather
                // than firing once.
                Assert.True(calls.Wait(2000));
                Assert.True(calls.Wait(2000));
            }
            Assert.Equal("state", seen);
        }

        [Fact]
        public void PlainActionStopsAfterChangeAndDispose()
        {
            int count = 0;
            var timer = new TimerPCL.Timer(() => Interlocked.Increment(ref count), null, TimeSpan.Zero, TimeSpan.FromMilliseconds(10));
            SpinWait.SpinUntil(() => count >= 2, 2000);
            Assert.True(timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan));
            // The 50 ms pause lets any callback already running finish before the count is read.
            Thread.Sleep(50);
            int stopped = count;
            Thread.Sleep(100);
            Assert.Equal(stopped, count);

            timer.Change(TimeSpan.Zero, TimeSpan.FromMilliseconds(10));
            SpinWait.SpinUntil(() => count > stopped, 2000);
            timer.Dispose();
            // The same pause is used here so a callback still running after Dispose does not
            // change the count.
            Thread.Sleep(50);
            int disposed = count;
            Thread.Sleep(100);
            Assert.Equal(disposed, count);
        }
    }
}
