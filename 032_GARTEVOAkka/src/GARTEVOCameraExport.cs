/*
 * Root of a camera export: a configuration id and its cameras. DataSchemaNumber stays 1 when the
 * JSON omits it.
 */
using System;
using System.Runtime.Serialization;

namespace GARTEVO.Akka;

[DataContract(Namespace = "http://www.vms-vendor.example/Vms/GartevoCameraExport/2021/02")]
public sealed class GARTEVOCameraExport
{
    [DataMember]
    public int DataSchemaNumber { get; set; } = 1;

    [DataMember]
    public Guid ConfigId { get; set; }

    [DataMember]
    public GARTEVOCamera[] Cameras { get; set; }
}
