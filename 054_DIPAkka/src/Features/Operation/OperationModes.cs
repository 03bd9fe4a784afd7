/*
 * Fixed set of three operation modes built on the Enumeration base, with values 0 to 2 and names
 * equal to their field names.
 */
using System;
using Ixdalin.Foundation;

namespace DIP.Akka.Features.Operation {
    public class OperationModes : Enumeration {
        public static readonly OperationModes GARTEVO = new(0, nameof(GARTEVO));
        public static readonly OperationModes VRM = new(1, nameof(VRM));
        public static readonly OperationModes iSCSI = new(2, nameof(iSCSI));

        /// <summary>
        /// The constructor is private, so code outside the class cannot create further modes.
        /// </summary>
        OperationModes(int value, String name) : base(value, name) { }

        /// <summary>
        /// Names are returned in value order: GARTEVO, VRM, iSCSI.
        /// </summary>
        public static String[] GetOperationModes() {
            return new String[] { GARTEVO.Name, VRM.Name, iSCSI.Name };
        }
    }
}
