/*
 * Checks that a callback queued from a worker thread runs on the thread recorded as main, once
 * Update is pumped there.
 */
using System.Threading;
using Xunit;

namespace TheBridge.Tests
{
    public class WorkQueueTests
    {
        [Fact]
        public void WorkAddedFromAnotherThreadRunsOnTheMainThreadWhenPumped()
        {
            // The test thread is recorded as main before the worker starts and queues its
            // callback.
            WorkQueue.main = Thread.CurrentThread;
            Thread ranOn = null;
            var worker = new Thread(() => WorkQueue.Add(() => ranOn = Thread.CurrentThread));
            worker.Start();
            while (worker.IsAlive)
            {
                WorkQueue.Update();
                Thread.Sleep(1);
            }
            Assert.Same(Thread.CurrentThread, ranOn);
        }
    }
}
