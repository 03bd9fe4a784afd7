/*
 * Finds the MAC address of the scanned device whose unit IP address equals one of this host's own
 * addresses and reports it to an actor. RequestDetails gathers every unicast address of every
 * local interface, then starts a scan whose callback receives the correlation id, reply actor and
 * address list as state. The callback parses each device's XML info and sends exactly one reply: a
 * MAC map or an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using Akka.Actor;
using AkkaActorRef = Akka.Actor.IActorRef;
using DIP.Akka.Features.VRM.Messages.Events;
using DIP.Akka.Features.VRM.Services.Contract;
using Vcs.RcpPlus;

namespace DIP.Akka.Features.VRM.Services {
#pragma warning disable IDE1006 // Naming Styles
    public class VRMConfigurationMapper : IVRMConfigurationMapper {
        private static void RcpCallbackMacAddress(object? obj, RcpHeader hdr, RcpInputStream ris) {
            // If the state is not the expected tuple, defaults apply; the empty address list then
            // triggers an error reply sent to Nobody.
            var state = obj as (Guid CorrelationId, AkkaActorRef CallbackActorRef, List<string> UnicastAddresses)? ?? (Guid.Empty, global::Akka.Actor.Nobody.Instance, new List<string>());
            if (!state.UnicastAddresses.Any()) {
                state.CallbackActorRef.Tell(new MappedVRMConfiguration(state.CorrelationId, new ArgumentNullException()));
                return;
            }

            var devices = NetworkScanner.getDeviceList();
            Exception? error = null;
            bool matched = false;

            for (int i = 0; i <= devices.GetUpperBound(0); i++) {
                try {
                    string res = NetworkScanner.getDeviceInfo(i);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(res);
                    var mac = doc["root"]?["device"]?["physAddress"]?.InnerText;
                    var unitIpAddress = doc["root"]?["device"]?["unitIPAddress"]?.InnerText;

                    if (state.UnicastAddresses.Any(address => address.Trim().Equals(unitIpAddress?.Trim(), StringComparison.CurrentCultureIgnoreCase))) {
                        state.CallbackActorRef.Tell(new MappedVRMConfiguration(state.CorrelationId, new Dictionary<string, string> { { "MAC", mac } }));
                        NetworkScanner.releaseDetailBuffers();
                        matched = true;
                        break;
                    }
                } catch (Exception ex) {
                    // Only the first failure is kept, and later devices are still tried.
                    error ??= ex;
                }
            }

            if (!matched) {
                // When nothing matched and nothing failed, the reply is a KeyNotFoundException.
                state.CallbackActorRef.Tell(new MappedVRMConfiguration(state.CorrelationId, error ?? new KeyNotFoundException()));
            }
        }

        public void RequestDetails(Guid correlationId, AkkaActorRef callbackActorRef) {
            var unicastAddresses = NetworkInterface.GetAllNetworkInterfaces().Select(netInterface => netInterface.GetIPProperties()).SelectMany(ipProps => ipProps.UnicastAddresses, (ipProps, addr) => addr.Address.ToString()).ToList();
            
            NetworkScanner.triggerScan(18, 0xff, 0, RcpCallbackMacAddress, (correlationId, callbackActorRef, unicastAddresses));
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
