/*
 * Event payload carrying a double progress value, set after parameterless construction.
 */
using System;

namespace CommLayer
{
    public class ProgressStatusEventArgs : EventArgs
    {
        public double Progress { get; set; }
        public ProgressStatusEventArgs() { }
    }
}
