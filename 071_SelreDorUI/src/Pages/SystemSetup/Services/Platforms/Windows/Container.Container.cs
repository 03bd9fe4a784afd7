/*
 * Windows ISystemSetupService that stores the wizard's current step as a DWORD registry value. The
 * constructor loads it, SaveSetupCurrentStep writes it and then updates CurrentStep, and
 * CleanProgress deletes the value from its key under LocalMachine.
 */
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;
using System;
using Microsoft.Win32;

namespace SelreDor.UI.Pages.SystemSetup.Services.Platforms.Windows
{
    [SupportedOSPlatform("windows")]
    [ExcludeFromCodeCoverage]
    internal sealed class RegistrySystemSetupService : ISystemSetupService
    {
        private ushort _currentStep;

        public ushort CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                // Every assignment raises CurrentStepChanged, even when the value is unchanged.
                _currentStep = value;
                CurrentStepChanged?.Invoke(this, _currentStep);
            }
        }

        public event EventHandler<ushort> CurrentStepChanged;

        public RegistrySystemSetupService()
        {
            // GetValue yields the default 0 for a missing value and null for a missing key, and
            // Convert.ToUInt16 turns null into 0. Either way setup starts at step 0.
            CurrentStep = Convert.ToUInt16(Registry.GetValue(Resource.SELREDOR_REGISTRY_PATH, Resource.SYSTEM_SETUP_STEP_VALUE_NAME, 0));
        }

        public void SaveSetupCurrentStep(ushort step)
        {
            Registry.SetValue(Resource.SELREDOR_REGISTRY_PATH, Resource.SYSTEM_SETUP_STEP_VALUE_NAME,
                                        step, RegistryValueKind.DWord);
            CurrentStep = step;
        }

        public void CleanProgress()
        {
            // The stored path begins with the LocalMachine root name, which OpenSubKey rejects, so
            // that prefix is stripped. The key is opened writable.
            using (RegistryKey selredorRegistry = Registry.LocalMachine.OpenSubKey(Resource.SELREDOR_REGISTRY_PATH.Replace(Registry.LocalMachine.Name + "\\", string.Empty), true))
            {
                if (selredorRegistry == null)
                    return;

                // A missing value is ignored. The in-memory CurrentStep is left unchanged.
                selredorRegistry.DeleteValue(Resource.SYSTEM_SETUP_STEP_VALUE_NAME, false);
            }
        }
    }
}
