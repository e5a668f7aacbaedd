/*
 * Checks the progress values a DALI layer reports while tracked writes complete. Track connects
 * the layer and records each ProgressReceiver value under a lock, then releases a semaphore.
 * WaitFor uses that semaphore to block until a given value appears, failing after Timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class ProgressTests : ManagerTestBase
    {
        private readonly List<double> _progress = new List<double>();
        private readonly SemaphoreSlim _progressed = new SemaphoreSlim(0);

        [Fact]
        public void ProgressRisesToCompleteAndTrackingEnds()
        {
            var layer = Track();
            var node = Manager.GetNetworkLayout(CommType.CommTypeDali).Root;
            var later = DateTime.Now.AddMilliseconds(200);

            layer.TrackStart();
            for (byte i = 0; i < 3; i++)
            {
                // The three writes are scheduled 200, 250 and 300 ms ahead, and all are queued
                // before TrackStopCounting. The total is therefore fixed at 3, and progress runs
                // 0, 1/3, 2/3, 1.
                Manager.DataContainerWrite(node, 1, i, new byte[] { i }, later.AddMilliseconds(50 * i));
            }
            layer.TrackStopCounting();
            WaitFor(1);
            // A read after tracking has ended must not add progress. Awaiting its answer lets any
            // such report arrive before the assertion.
            var afterEnd = new TaskCompletionSource<CommunicationMessage>();
            Manager.DataContainerRead(node, 1, 0, 1, m => afterEnd.TrySetResult(m));
            Await(afterEnd);

            lock (_progress)
            {
                Assert.Equal(new[] { 0, 0.33, 0.67, 1 }, _progress.Select(p => Math.Round(p, 2)));
            }
        }

        [Fact]
        public void FeaturesShareTheProgress()
        {
            var layer = Track();
            var node = Manager.GetNetworkLayout(CommType.CommTypeDali).Root;

            // Tracking with 2 splits progress between two features: the first write alone reaches
            // 0.5, and the second completes it.
            layer.TrackStart(2);
            Manager.DataContainerWrite(node, 1, 0, new byte[] { 1 });
            WaitFor(0.5);
            Manager.DataContainerWrite(node, 1, 1, new byte[] { 2 });
            WaitFor(1);
        }

        private ICommunicationLayer Track()
        {
            var layer = InitConnected(CommType.CommTypeDali, Device("DALI USB", "COM3"));
            layer.ProgressReceiver += (s, e) =>
            {
                lock (_progress)
                {
                    _progress.Add(e.Progress);
                }
                _progressed.Release();
            };
            return layer;
        }

        private void WaitFor(double progress)
        {
            while (true)
            {
                lock (_progress)
                {
                    // Contains compares doubles exactly, so WaitFor only suits values that are
                    // computed exactly, such as 0.5 and 1.
                    if (_progress.Contains(progress))
                    {
                        return;
                    }
                }
                Assert.True(_progressed.Wait(Timeout), $"progress {progress} not reached");
            }
        }
    }
}
