using System;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;

/*
 * Description
 * Single operation details of software update, an attribute in **operation history** of update activity.
 * The operation detail can be fetched from
 * 
 * **~thing~/features/SoftwareUpdatable/properties/lastOperation/operationEventDetails/lastOperationDetails**
 * 
 * or
 * 
 * **~thing~/features/SoftwareUpdatable/properties/lastFailedOperation/operationEventDetails/lastOperationDetails**
 * 
 * or in **operation history** properties 
 * 
 * **~thing~/features/SoftwareUpdatable/properties/operationHistory/orderdList/1/operationEventDetails/operationDetails**
 * 
 * **<report source="myECU">**
 * **<targetSoftware name="MySampleSwPackage_1",version="1.0.0",group="mygroup",type="zip">**
 * **<currentOperation operation="deployment",correlationId="2""c43cfd-4b95-4c56-a0c2-84a33d1d8b93",status="200",result="accepted",progress="-1"/>**
 * **</targetSoftware>**
 * **</report>**
 */
public sealed record OperationDetails(string CorrelationId, string Status, string Message, string SoftwareName, string SoftwareVersion, string StatusCode, int Progress);
