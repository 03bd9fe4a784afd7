/*
 * Fixed lookup data for recognising appliance hardware, plus install-time paths, a WMI query and a
 * registry location. Each DIP bundles an identifier, a model string and a SKU string, and IsMe
 * tests a reported model and SKU pair against one entry. The static lists group entries into
 * overlapping sets, so one entry can belong to several and callers test membership in the set they
 * need. The WMI scope and query are used by HelperSystem.GetWMIClassProperty, and the Property
 * names are keys that can be passed to it.
 */
using System;
using System.Collections.Generic;

namespace SystemManager.Utils
{
    public struct ConstantsUtils
    {
        /// <summary>
        /// Several entries share a model string and differ only by SKU, so a match needs both
        /// values, as IsMe does.
        /// </summary>
        public static readonly DIP DIP_74 = new DIP("DIP 74", "IXDALIN CCTV APP AIO7", "DIP-74XS");
        public static readonly DIP DIP_64 = new DIP("DIP 64", "IXDALIN CCTV APP AIO6", "DIP-64XW");
        public static readonly DIP DIP_44 = new DIP("DIP 44", "IXDALIN CCTV APP AIO4", "DIP-44XW");
        public static readonly DIP DIP_73 = new DIP("DIP 73", "IXDALIN CCTV APP AIO7", "DIP-73XS");
        public static readonly DIP DIP_5K = new DIP("DIP 5K", "IXDALIN CCTV APP AIO5", "DIP-524W");
        public static readonly DIP DIP_72 = new DIP("DIP 72", "IXDALIN CCTV APP AIO7", "DIP-728S");
        public static readonly DIP DIP_45 = new DIP("DIP 45", "IXDALIN CCTV APP AIO4", "DIP-45XW");
        public static readonly DIP DIP_65 = new DIP("DIP 65", "IXDALIN CCTV APP AIO6", "DIP-65XW");

        /// <summary>
        /// Lists hold references to the entries above, and DIP does not override Equals, so
        /// Contains only finds these exact instances. For example, DIP_72 and DIP_5K appear in all
        /// four lists, while DIP_74 appears only in ACCEPTED_DIPS.
        /// </summary>
        public static readonly List<DIP> SUPER_MICRO_DIPS = new List<DIP> { DIP_64, DIP_44, DIP_73, DIP_72, DIP_5K };
        public static readonly List<DIP> ACCEPTED_DIPS = new List<DIP> { DIP_74, DIP_64, DIP_44, DIP_73, DIP_72, DIP_5K, DIP_45, DIP_65 };
        public static readonly List<DIP> COMPATIBILITY_DIPS = new List<DIP> { DIP_73, DIP_72, DIP_5K };
        public static readonly List<DIP> LEGACY_DIPS = new List<DIP> { DIP_72, DIP_5K };

        public struct System
        {
            public struct Paths
            {
                /// <summary>
                /// %ProgramW6432% names the 64-bit Program Files folder; if the variable is
                /// undefined, ExpandEnvironmentVariables returns the text unchanged.
                /// </summary>
                public static readonly string PFILES = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
                public static readonly string PDATA = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                public static readonly string DESKTOP = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                public static readonly string USER_PROFILE = Environment.ExpandEnvironmentVariables("%USERPROFILE%");
            }

            public struct Search
            {
                /// <summary>
                /// The scope resolves to \\.\ROOT\WMI. The query below is a verbatim string, so its
                /// InstanceName literal keeps doubled backslashes, which WQL reads as escaped
                /// single ones.
                /// </summary>
                public const string SCOPE = "\\\\.\\ROOT\\WMI";
                public const string SYSTEM_INFO = @"SELECT * FROM MS_SystemInformation Where InstanceName=""ROOT\\mssmbios\\0000_0""";
            }

            public struct Property
            {
                public const string MODEL = "SystemProductName";
                public const string SKU = "SystemSKU";
            }
        }

        public readonly struct SystemManager
        {
            public const string IS_SUPER_MICRO_DIP_REGISTRY_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
            public const string IS_SUPER_MICRO_DIP_REGISTRY_VALUE = @"IsSuperMicroDip";
        }
    }

    public class DIP
    {
        public DIP(string id, string model, string sku)
        {
            ID = id;
            Model = model;
            SKU = sku;
        }

        public string ID { get; }
        public string Model { get; }
        public string SKU { get; }

        /// <summary>
        /// Uses ordinal, case-sensitive equality on both fields; a null model or sku argument gives
        /// false.
        /// </summary>
        public bool IsMe(string model, string sku) => Model.Equals(model) && SKU.Equals(sku);
    }
}
