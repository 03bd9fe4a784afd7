/*
 * Event data holding one bool taken from the side-menu message payload; the value can still be
 * changed after construction.
 */
using System;

namespace ZalviTro
{
    public class SideMenuEventArgs : EventArgs
    {
        private bool _msg;

        public SideMenuEventArgs(bool messageData)
        {
            _msg = messageData;
        }

        public bool Message
        {
            get { return _msg; }
            set { _msg = value; }
        }
    }
}
