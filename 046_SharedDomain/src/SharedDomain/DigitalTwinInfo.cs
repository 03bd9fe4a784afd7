/*
 * Collects the string key names for digital twin message fields, grouped by feature: general
 * message keys, hard drives, network interfaces, software updates, dependency descriptions,
 * operation status and type plate data. Every key is a compile-time string constant inside a
 * nested Key struct, so it can be used in switch labels and attribute arguments. Several nested
 * structs reuse the same value, such as "name" or "correlationId", so a key value alone does not
 * show which section it belongs to. The two list methods under SoftwareUpdatableInfo gather some
 * of these keys, plus literals equal to top-level keys, into new lists.
 */
namespace SharedDomain;

using System;
using System.Collections.Generic;

public struct DigitalTwinInfo
{
    public struct Key
    {
        public const string Topic = "topic";
        public const string Headers = "headers";
        public const string Path = "path";
        public const string Value = "value";
        public const string Definition = "definition";
        public const string Properties = "properties";

        public const string Status = "status";
        public const string Certificate = "certificate";

        public const string Modes = "modes";
    }

    public struct HardDrivesInfo
    {
        public struct Key
        {
            public const string HardDrives = "hardDrives";
            public const string Name = "name";
            public const string VolumeLabel = "volumeLabel";
            public const string SizeInGB = "sizeInGB";
        }
    }

    public struct NetworkInterfacesInfo
    {
        public struct Key
        {
            public const string Interfaces = "interfaces";
            public const string IPv6 = "iPv6";
            public const string IPv4 = "iPv4";
            public const string MAC = "mac";
            public const string Name = "name";
            public const string Description = "description";
        }
    }

    public struct SoftwareUpdatableInfo
    {
        public struct Key
        {
            public const string SoftwareModuleType = "softwareModuleType";
            public const string InstalledDependencies = "installedDependencies";
            public const string ContextDependencies = "contextDependencies";
            /// <summary>
            /// Its value, "correlationId", matches OperationStatusInfo.Key.CorrelactionId, so
            /// either constant names the same field.
            /// </summary>
            public const string CorrelactionId = "correlationId";
            public const string SoftwareModules = "softwareModules";
            public const string SoftwareModule = "softwareModule";
            public const string Name = "name";
            public const string Version = "version";
            public const string Artifacts = "artifacts";
            public const string Download = "download";
            /// <summary>
            /// Unlike the lower camel case keys around it, this value is all upper case, so
            /// case-sensitive lookups must match "HTTP" exactly.
            /// </summary>
            public const string HTTP = "HTTP";
            public const string URL = "url";
            public const string Metadata = "metadata";
            public const string Timeout = "timeout";

            /// <summary>
            /// Builds a new list on every call holding six keys: the literal "path", equal to
            /// DigitalTwinInfo.Key.Path, followed by correlationId, name, version, timeout and url,
            /// so no caller shares a list instance with another.
            /// </summary>
            public static IEnumerable<string> SoftwareUpdatableOperationKeysList() => new List<string>()
            {
                "path", DigitalTwinInfo.SoftwareUpdatableInfo.Key.CorrelactionId, DigitalTwinInfo.SoftwareUpdatableInfo.Key.Name, DigitalTwinInfo.SoftwareUpdatableInfo.Key.Version, DigitalTwinInfo.SoftwareUpdatableInfo.Key.Timeout, DigitalTwinInfo.SoftwareUpdatableInfo.Key.URL
            };

            /// <summary>
            /// Builds a new list on every call holding eight keys: the literals "topic" and
            /// "value", equal to DigitalTwinInfo.Key.Topic and Key.Value, then softwareModules,
            /// softwareModule, artifacts, download, HTTP and metadata; none of them appear in
            /// SoftwareUpdatableOperationKeysList.
            /// </summary>
            public static IEnumerable<string> SoftwareUpdatableOperationKeyParentsList() => new List<string>()
            {
                "topic", "value", DigitalTwinInfo.SoftwareUpdatableInfo.Key.SoftwareModules, DigitalTwinInfo.SoftwareUpdatableInfo.Key.SoftwareModule, DigitalTwinInfo.SoftwareUpdatableInfo.Key.Artifacts, DigitalTwinInfo.SoftwareUpdatableInfo.Key.Download, DigitalTwinInfo.SoftwareUpdatableInfo.Key.HTTP, DigitalTwinInfo.SoftwareUpdatableInfo.Key.Metadata
            };
        }
    }

    public struct DependencyDescriptionInfo
    {
        public struct Key
        {
            /// <summary>
            /// Name and Version share their values with SoftwareUpdatableInfo.Key.Name and Version.
            /// </summary>
            public const string Name = "name";
            public const string Version = "version";
            public const string Group = "group";
            public const string Type = "type";
        }
    }

    public struct OperationStatusInfo
    {
        public struct Key
        {
            public const string CorrelactionId = "correlationId";
            public const string Status = "status";
            public const string Message = "message";
        }
    }

    public struct TypePlateInfo
    {
        public struct Key
        {
            public const string TypePlate = "typePlate";
            public const string TypePlateType = "typePlateType";
            public const string Manufacturer = "manufacturer";
            public const string SerialNumber = "serialNumber";
            public const string Details = "details";
            public const string Storage = "storage";
            public const string Model = "model";
            public const string Year = "year";
            public const string SystemSKU = "systemSKU";
            public const string HostName = "hostName";
            public const string CPU = "cpu";
            public const string RAM = "ram";
        }
    }
}
