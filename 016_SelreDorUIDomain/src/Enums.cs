/*
 * Defines an operation mode type on the Enumeration base class, with five fixed static instances
 * and three static methods that convert between those instances and strings. FromDisplayName and
 * FromOperationMode both lowercase their input and switch on the result. GetOperationModeName
 * works in the other direction, and only for the three real modes. The two parsers differ in how
 * they handle text they do not recognise: FromDisplayName throws, while FromOperationMode falls
 * back to NONE or UNDEFINED.
 */
using Ixdalin.Foundation;
using System;

namespace SelreDor.UI.Domain
{
    public class Enums
    {
        /// <summary>
        /// Numeric values 0 to 4 and names are fixed here. Only GARTEVO, VRM and ISCSI are real modes;
        /// UNDEFINED and NONE are the fallbacks used by FromOperationMode.
        /// </summary>
        public sealed class OperationModeStatus : Enumeration
        {
            public static readonly OperationModeStatus UNDEFINED = new OperationModeStatus(0, "UNDEFINED");
            public static readonly OperationModeStatus NONE = new OperationModeStatus(1, "NONE");
            public static readonly OperationModeStatus GARTEVO = new OperationModeStatus(2, "GARTEVO");
            public static readonly OperationModeStatus VRM = new OperationModeStatus(3, "VRM");
            public static readonly OperationModeStatus ISCSI = new OperationModeStatus(4, "ISCSI");

            public OperationModeStatus(int value, string name) : base(value, name)
            {
            }

            /// <summary>
            /// Returns the display text for a real mode; for ISCSI this is "iSCSI", not the
            /// instance name, and NONE or UNDEFINED reach the throw.
            /// </summary>
            public static string GetOperationModeName(OperationModeStatus operationModeStatus)
            {
                if (operationModeStatus == GARTEVO)
                {
                    return "GARTEVO";
                }
                else if (operationModeStatus == VRM)
                {
                    return "VRM";
                }
                else if (operationModeStatus == ISCSI)
                {
                    return "iSCSI";
                }
                else
                {
                    throw new InvalidOperationException("'" + operationModeStatus.Name + "' is not a valid operation mode.");
                }
            }

            /// <summary>
            /// Matches after ToLower, so "VRM" or "Vrm" give VRM and "iSCSI Storage" gives ISCSI;
            /// plain "iscsi" and any other text throw, and a null name throws at the ToLower call.
            /// </summary>
            public static OperationModeStatus FromDisplayName(String name)
            {
                switch (name.ToLower())
                {
                    case "vrm":
                        {
                            return VRM;
                        }
                    case "gartevo":
                        {
                            return GARTEVO;
                        }
                    case "iscsi storage":
                        {
                            return ISCSI;
                        }
                    default:
                        {
                            throw new InvalidOperationException("Unknown operation mode package " + name);
                        }
                }
            }

            /// <summary>
            /// Uses the same lowercase matching but expects "iscsi" for ISCSI; for example, "ISCSI"
            /// gives ISCSI, "" gives NONE and "xyz" gives UNDEFINED, so only a null name throws.
            /// </summary>
            public static OperationModeStatus FromOperationMode(String name)
            {
                switch (name.ToLower())
                {
                    case "vrm":
                        {
                            return VRM;
                        }
                    case "gartevo":
                        {
                            return GARTEVO;
                        }
                    case "iscsi":
                        {
                            return ISCSI;
                        }
                    case "":
                        {
                            return NONE;
                        }
                    default:
                        {
                            return UNDEFINED;
                        }
                }
            }
        }
    }
}
