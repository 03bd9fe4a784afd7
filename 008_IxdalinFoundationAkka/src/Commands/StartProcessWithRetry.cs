/*
 * Sealed StartProcess that also counts the remaining launch attempts. The count is mutable:
 * IsRetriable reports whether any attempts remain, and DecreaseRetryTimes lowers the count in
 * place and returns the same object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    public sealed class StartProcessWithRetry
        : StartProcess
    {
        [JsonConstructor]
        public StartProcessWithRetry(Guid id,
            string fileName,
            int retryTimes,
            string? arguments = default,
            bool createNoWindow = true,
            bool useShellExecute = false,
            bool waitForExit = false,
            bool redirectStandardOutput = false,
            bool redirectStandardError = false,
            TimeSpan timeout = default)
            : base(id, fileName, arguments, createNoWindow, useShellExecute, waitForExit, redirectStandardOutput, redirectStandardError, timeout)
        {
            RetryTimes = retryTimes;
        }

        public StartProcessWithRetry(string fileName,
            int retryTimes,
            string? arguments = default,
            bool createNoWindow = true,
            bool useShellExecute = false,
            bool waitForExit = false,
            bool redirectStandardOutput = false,
            bool redirectStandardError = false,
            TimeSpan timeout = default)
            : base(fileName, arguments, createNoWindow, useShellExecute, waitForExit, redirectStandardOutput, redirectStandardError, timeout)
        {
            RetryTimes = retryTimes;
        }

        /// <summary>
        /// Binds to the inherited Equals(StartProcess), so RetryTimes is ignored; objects that are
        /// not StartProcessWithRetry become null and compare unequal.
        /// </summary>
        public override bool Equals(object? obj) => Equals(obj as StartProcessWithRetry);

        /// <summary>
        /// Matches the base hash, so equal objects hash alike despite differing counts.
        /// </summary>
        public override int GetHashCode() => System.HashCode.Combine(this.FileName, this.Arguments);

        public override string ToString() => this.FileName + " " + this.Arguments;

        public int RetryTimes { get; private set; }

        public bool IsRetriable
        {
            // Zero or negative counts are not retriable; for example, 2 allows two decrements
            // before this turns false.
            get { return RetryTimes > 0; }
        }

        public StartProcess DecreaseRetryTimes()
        {
            // Mutates this instance, so every holder of the reference sees the lower count;
            // nothing stops it going below zero.
            RetryTimes--;
            return this;
        }
    }
}
