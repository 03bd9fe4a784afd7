/*
 * Declares what a network settings view model exposes: address and name fields held as FieldState
 * values, a chosen adapter, status flags, a change event and two actions.
 */
namespace SelreDor.UI.NetworkSettings.ViewModels;

using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using SelreDor.UI.Components.Models;

public interface INetworkSettingsViewModel : IDisposable
{
    // Properties
    bool AutoSettings { get; set; }
    FieldState<string> ComputerName { get; }

    FieldState<string> DefaultGateway { get; }

    FieldState<string> DNSAlternative { get; }

    FieldState<string> DNSPrefered { get; }

    FieldState<string> IPAddress { get; }

    FieldState<string> SubnetMask { get; }
    NetworkInterface SelectedNetworkAdapter { get; set; }
    /// <summary>
    /// Held in a HashSet, so adapters that compare equal appear once and callers get no ordering.
    /// </summary>
    HashSet<NetworkInterface> NetworkAdapters { get; }
    bool NetworkAdapterDisabled { get; }
    bool IsLocalNetworkConnected { get; }
    bool Loading { get; }

    // Events
    event EventHandler PropertyChanged;

    // Methods
    void ApplyNetworkSettings();
    bool ChangeComputerName();
}
