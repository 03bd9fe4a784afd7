/*
 * Defines a fixed set of operation mode values on the Enumeration base and converts between them
 * and strings. The three lookups behave differently. GetOperationModeName turns a mode into its
 * display text. FromDisplayName parses display labels and throws on unknown text.
 * FromOperationMode parses short mode names and falls back to NONE or UNDEFINED instead of
 * throwing.
 */
using System;
using Ixdalin.Foundation;

namespace SelreDor.UI.Akka
{
    public class OperationModeStatus : Enumeration
    {
        public static readonly OperationModeStatus UNDEFINED = new(0, "UNDEFINED");
        public static readonly OperationModeStatus NONE = new(1, "NONE");
        public static readonly OperationModeStatus GARTEVO = new(2, "GARTEVO");
        public static readonly OperationModeStatus VRM = new(3, "VRM");
        public static readonly OperationModeStatus ISCSI = new(4, "ISCSI");

        /// <summary>
        /// Passes no value or name to the base; the five static instances use the private
        /// constructor instead.
        /// </summary>
        public OperationModeStatus()
        {
            // only for Bindings
        }

        private OperationModeStatus(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Only GARTEVO, VRM and ISCSI map to a name; UNDEFINED and NONE throw. ISCSI yields "iSCSI",
        /// not its Name "ISCSI".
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
            throw new InvalidOperationException("'" + operationModeStatus.Name + "' is not a valid operation mode.");
        }

        public static OperationModeStatus FromDisplayName(string name)
        {
            OperationModeStatus status;
            // Matching ignores case through ToLower, and a null name throws NullReferenceException
            // before any case is tried.
            switch (name.ToLower())
            {
                case "vrm":
                    status = VRM;
                    break;

                case "gartevo":
                    status = GARTEVO;
                    break;

                // The ISCSI label here is "iscsi storage", so plain "iSCSI" reaches the default
                // case and throws.
                case "iscsi storage":
                    status = ISCSI;
                    break;

                default:
                    throw new InvalidOperationException("Unknown operation mode package " + name);
            }
            return status;
        }

        public static OperationModeStatus FromOperationMode(string name)
        {
            OperationModeStatus status;
            switch (name.ToLower())
            {
                case "vrm":
                    status = VRM;
                    break;

                case "gartevo":
                    status = GARTEVO;
                    break;

                case "iscsi":
                    status = ISCSI;
                    break;

                // An empty string maps to NONE; any other unmatched text, such as "iscsi storage",
                // yields UNDEFINED.
                case "":
                    return NONE;

                default:
                    return UNDEFINED;
            }
            return status;
        }
    }
}
