using Akka.Actor;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Actor
{
    /// <summary>
    /// Class NamedProps.
    /// Implements the <see cref="System.IEquatable{NamedProps}" />
    /// </summary>
    /// <seealso cref="System.IEquatable{NamedProps}" />
    public class NamedProps : IEquatable<NamedProps>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NamedProps"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="props">The props.</param>
        public NamedProps(string name, Props props)
        {
            // Both are checked here because Equals and GetHashCode use them without null checks.
            Name = name.ThrowIfNullOrEmpty();
            Props = props.ThrowIfNull();
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Null, or any object that is not a NamedProps, compares unequal. A subclass instance
            // is compared on Name and Props alone.
            return Equals(obj as NamedProps);
        }

        /// <summary>
        /// Determines whether the specified <see cref="NamedProps" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns><c>true</c> if the specified <see cref="NamedProps" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public bool Equals([AllowNull] NamedProps other)
        {
            // Name compares ordinally and case-sensitively. Props decides its own equality.
            return other is not null &&
                   Name == other.Name &&
                   Props.Equals(other.Props);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // This must use the same members as Equals, so that equal instances hash alike in
            // dictionaries and sets.
            return HashCode.Combine(Name, Props);
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; }
        /// <summary>
        /// Gets the props.
        /// </summary>
        /// <value>The props.</value>
        public Props Props { get; }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString()
        {
            return $"Name: {Name}, Props: {Props}";
        }
    }
}
