/*
 * Declares a generic handler delegate for event notifications.
 */
namespace Neurotec
{
    using System;

    /// <summary>
    /// T must derive from EventArgs; handlers return nothing.
    /// </summary>
    public delegate void EventInvoker<T>(T ea) where T : EventArgs;
}
