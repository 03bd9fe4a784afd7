/*
 * Defines a fixed set of operation modes as an Enumeration subclass, where each instance pairs an
 * integer value with its own member name. It also converts between modes and strings in three
 * directions with different failure rules. GetOperationModeName gives a label only for GARTEVO,
 * VRM and ISCSI. FromDisplayName parses package display names and throws on anything unrecognised.
 * FromOperationMode parses raw mode text and never throws for a non-null string: it falls back to
 * NONE or UNDEFINED instead.
 */
using Ixdalin.Foundation;

namespace SelreDor.UI.Akka.Contracts
{
    public sealed class OperationModeStatus : Enumeration
    {
        public static readonly OperationModeStatus UNDEFINED = new(0, nameof(UNDEFINED));
        public static readonly OperationModeStatus NONE = new(1, nameof(NONE));
        public static readonly OperationModeStatus GARTEVO = new(2, nameof(GARTEVO));
        public static readonly OperationModeStatus VRM = new(3, nameof(VRM));
        public static readonly OperationModeStatus ISCSI = new(4, nameof(ISCSI));

        /// <summary>
        /// Public parameterless constructor that calls the base constructor implicitly; the named
        /// static instances above use the private constructor instead.
        /// </summary>
        public OperationModeStatus()
        {
        }

        private OperationModeStatus(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Only GARTEVO, VRM and ISCSI have names. UNDEFINED and NONE throw. ISCSI is spelled "iSCSI"
        /// here.
        /// </summary>
        public static string GetOperationModeName(OperationModeStatus operationModeStatus)
        {
            if (operationModeStatus == GARTEVO)
            {
                return "GARTEVO";
            }

            if (operationModeStatus == VRM)
            {
                return "VRM";
            }

            if (operationModeStatus == ISCSI)
            {
                return "iSCSI";
            }

            throw new InvalidOperationException($"'{operationModeStatus.Name}' is not a valid operation mode.");
        }

        public static OperationModeStatus FromDisplayName(string name)
        {
            OperationModeStatus operationMode;
            // Lower-casing makes the match case-insensitive, so "VRM" and "Vrm" both give VRM; a
            // null name throws before the switch is reached.
            switch (name.ToLower())
            {
                case "vrm":
                    operationMode = VRM;
                    break;
                case "gartevo":
                    operationMode = GARTEVO;
                    break;
                // For iSCSI the display name carries the word "storage", so "iSCSI Storage"
                // matches here, while plain "iscsi" reaches default and throws.
                case "iscsi storage":
                    operationMode = ISCSI;
                    break;
                default:
                    throw new InvalidOperationException("Unknown operation mode package " + name);
            }

            return operationMode;
        }

        public static OperationModeStatus FromOperationMode(string name)
        {
            OperationModeStatus operationMode;
            switch (name.ToLower())
            {
                case "vrm":
                    operationMode = VRM;
                    break;
                case "gartevo":
                    operationMode = GARTEVO;
                    break;
                case "iscsi":
                    operationMode = ISCSI;
                    break;
                // An empty string maps to NONE. Any other unmatched text, including "iscsi
                // storage", yields UNDEFINED rather than throwing, unlike FromDisplayName.
                case "":
                    operationMode = NONE;
                    break;
                default:
                    operationMode = UNDEFINED;
                    break;
            }

            return operationMode;
        }
    }
}
