using System;
using System.IO;
using IxdalinMvvmFramework;

namespace ZalviTro
{
    /// <summary>
    /// Holds the licence text read from a file and reports whether the user accepted it.
    /// </summary>
    public class LicenseDialogViewModel : BaseViewModel
    {
        private Action<bool> _onClose;

        public LicenseDialogViewModel(string licensePath)
            : base()
        {
            LicenseText = File.ReadAllText(licensePath);
        }

        public string LicenseText { get; }

        /// <summary>
        /// Sets the action that receives the user's answer.
        /// </summary>
        public void OnClose(Action<bool> onClose)
        {
            _onClose = onClose;
        }

        public void Close(bool accepted)
        {
            _onClose?.Invoke(accepted);
        }
    }
}
