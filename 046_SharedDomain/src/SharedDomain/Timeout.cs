/*
 * Wraps a TimeSpan so installation timeouts can be range-checked, divided across the commands of a
 * sequence and converted back to TimeSpan implicitly.
 */
using System;

namespace SharedDomain
{
    public record Timeout(TimeSpan Duration)
    {
        /// <summary>
        /// The default TimeSpan is zero, so a timeout built this way reports IsZero as true.
        /// </summary>
        public Timeout() : this(default(TimeSpan))
        { }

        public bool IsZero => Duration.Equals(TimeSpan.Zero);

        /// <summary>
        /// Both bounds are inclusive, so with a minimum of 10 s and a maximum of 60 s, exactly 60 s
        /// is valid and 61 s is not.
        /// </summary>
        public bool IsInvalidForInstallation(Timeout minimum, Timeout maximum) =>
            Duration > maximum.Duration ||
            Duration < minimum.Duration;

        public bool IsInvalidForInstallation(TimeSpan minimum, TimeSpan maximum) =>
            IsInvalidForInstallation(new Timeout(minimum), new Timeout(maximum));

        /// <summary>
        /// Example: 60 s over a sequence of 4 gives 15 s per command.
        /// </summary>
        public Timeout DivideBySequenceSize(int sequenceSize) =>
            new Timeout(Duration.Divide(sequenceSize));

        public static implicit operator TimeSpan(Timeout timeout) => timeout.Duration;
    }
}
