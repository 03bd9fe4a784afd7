/*
 * Immutable serializable message carrying a single time span to wait.
 */
using System;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    public class Delay
    {
        public Delay(TimeSpan duration) => Duration = duration;

        public TimeSpan Duration { get; }
    }
}
