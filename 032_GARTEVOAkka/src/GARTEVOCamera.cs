/*
 * One camera entry inside a camera export. Newtonsoft.Json honours the DataContract and DataMember
 * attributes, so only the marked properties below are read from or written to the export JSON. The
 * contract namespace matches the one on GARTEVOCameraExport.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;
using Akka.Actor;
using Akka.Event;
using GARTEVO.Akka.Message.Commands;
using GARTEVO.Akka.Message.Events;
using GARTEVO.Akka.Services.Interfaces;
using Ixdalin.Foundation.Collections.Generic;
using Newtonsoft.Json;
using Result = Ixdalin.Foundation.Result;
using GARTEVO.Akka.Services;

namespace GARTEVO.Akka;

[DataContract(Namespace = "http://www.vms-vendor.example/Vms/GartevoCameraExport/2021/02")]
public sealed class GARTEVOCamera
{
    [DataMember]
    public Guid Id { get; set; }

    [DataMember]
    public string DisplayName { get; set; }

    [DataMember]
    public string ConnectionString { get; set; }

    [DataMember]
    public string ProgId { get; set; }

    [DataMember]
    public int VideoInputNumber { get; set; }
}
