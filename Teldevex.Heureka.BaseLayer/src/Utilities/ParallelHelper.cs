/*
 * Runs a delegate over every item of a collection in parallel with a bounded degree, and hands
 * each call a callback that stops the remaining work; both entry points return true when that
 * callback was used. RunInParallel runs serially when the degree is 1 or all items fit in one
 * chunk; otherwise it uses PLINQ over the items, or over chunks from Splitter.Split, and copies
 * the caller's UI culture to each worker. RunInParallelAsync runs batches one after another under
 * a semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class ParallelHelper
    {
        /// <summary>
        /// Run a loop in parallel. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="task"></param>
        /// <param name="degreeOfParallelism">0 means automatic</param>
        /// <param name="chunkSize"></param>
        public static bool RunInParallel<T>(ICollection<T> items, RunInParallelDelegate<T> task, int degreeOfParallelism, int? chunkSize = null)
        {
            try
            {
                return runInParallel<T>(items, task, degreeOfParallelism, chunkSize);
            }
            catch (OperationCanceledException)
            {
                // Once the callback cancels the token, WithCancellation makes PLINQ throw here,
                // and that counts as a requested stop.
                return true;
            }
            catch (AggregateException ex)
            {
                if (ex.InnerExceptions.Count == 1)
                    throw ex.InnerExceptions[0];

                // With several failures only their messages survive, joined by line breaks; the
                // original exception types are lost.
                throw new Exception(string.Join("\r\n", ex.InnerExceptions.Select(ie => ie.Message)));
            }
        }

        /// <summary>
        /// The asynchronous form of RunInParallel, on the items of a list: at most
        /// degreeOfParallelism items run at once (0 means one per processor), taken in batches of
        /// degreeOfParallelism * batchMultiplier, each awaited before the next. True when a task
        /// asked to cancel; the items not yet started are then skipped.
        /// </summary>
        public static async Task<bool> RunInParallelAsync<T>(this IList<T> items, RunInParallelDelegateAsync<T> task, int degreeOfParallelism, int batchMultiplier = 1)
        {
            // 0 becomes the processor count, for example 8 on an eight-core machine.
            degreeOfParallelism = degreeOfParallelism == 0 ? Environment.ProcessorCount : degreeOfParallelism;
            var tokenSource = new CancellationTokenSource();
            using (var throttle = new SemaphoreSlim(degreeOfParallelism))
            {
                // For example, a degree of 4 and a multiplier of 3 give batches of 12; a
                // multiplier below 1 counts as 1.
                foreach (var batch in Splitter.Split(items, degreeOfParallelism * Math.Max(1, batchMultiplier)))
                {
                    await Task.WhenAll(batch.Select(async item =>
                    {
                        await throttle.WaitAsync();
                        try
                        {
                            // Items still waiting on the semaphore when a cancel arrives skip
                            // their task.
                            if (!tokenSource.IsCancellationRequested)
                                await Task.Run(() => task(item, () => tokenSource.Cancel()));
                        }
                        finally
                        {
                            // Releasing in finally frees the slot even when a task throws; WhenAll
                            // then rethrows that exception.
                            throttle.Release();
                        }
                    }));
                    if (tokenSource.IsCancellationRequested)
                        break;
                }
            }
            return tokenSource.IsCancellationRequested;
        }

        private static bool runInParallel<T>(ICollection<T> items, RunInParallelDelegate<T> task, int degreeOfParallelism, int? chunkSize)
        {
            degreeOfParallelism = degreeOfParallelism == 0 ? Environment.ProcessorCount : degreeOfParallelism;

            var tokenSource = new CancellationTokenSource();
            // Captured once on the calling thread; each worker sets it before calling the
            // delegate, since pool threads keep their own culture.
            var ci = Thread.CurrentThread.CurrentUICulture;
            // For example, with a chunk size of 100 and 80 items, the items run in order on the
            // calling thread.
            if (degreeOfParallelism == 1 || (chunkSize.HasValue && items.Count <= chunkSize.Value))
            {
                foreach (var item in items)
                {
                    task(item, () => tokenSource.Cancel());
                    if (tokenSource.IsCancellationRequested)
                        break;
                }
            }
            else
            {
                var ct = tokenSource.Token;
                if (chunkSize != null)
                {
                    // Chunks run in parallel while the items within a chunk run in order; the
                    // return below ends only the current chunk, and the cancelled token stops the
                    // other chunks.
                    var query = Splitter.Split(items, chunkSize.Value).AsParallel().WithDegreeOfParallelism(degreeOfParallelism).WithCancellation(ct);
                    query.ForAll(chunk =>
                    {
                        Thread.CurrentThread.CurrentUICulture = ci;
                        foreach (var i in chunk)
                        {
                            task(i, () => tokenSource.Cancel());
                            if (tokenSource.IsCancellationRequested) return;
                        }
                    });
                }
                else
                {
                    var query = items.AsParallel().WithDegreeOfParallelism(degreeOfParallelism).WithCancellation(ct);
                    query.ForAll(i =>
                    {
                        Thread.CurrentThread.CurrentUICulture = ci;
                        // Items whose calls have already started still finish after a cancel.
                        if (!tokenSource.IsCancellationRequested)
                            task(i, () => tokenSource.Cancel());
                    });
                }
            }

            return tokenSource.IsCancellationRequested;
        }
    }
}
