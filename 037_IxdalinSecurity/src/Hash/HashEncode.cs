using System;

using Ixdalin.Foundation;

namespace Ixdalin.Security.Hash
{
    /// <summary>
    /// Contains the different encoding of content
    /// </summary>
    public class HashEncode : Enumeration
    {
        /// <summary>
        /// Empty constructor required for serialization.
        /// </summary>
        public HashEncode()
        {
        }

        /// <summary>
        /// Every encoding switch matches BASE64 and HEX by name. Renaming or adding a member means
        /// updating each switch.
        /// </summary>
        private HashEncode(int value, String name)
            : base(value, name)
        {
        }

        /// <summary>
        /// Encode to BASE 64
        /// </summary>
        public static readonly HashEncode BASE64 = new(0, nameof(BASE64));

        /// <summary>
        /// Encode to hexadecimal
        /// </summary>
        public static readonly HashEncode HEX = new(1, nameof(HEX));
    }
}
