/*
 * Declares a callback signature that takes two raw pointers.
 */
namespace Neurotec
{
    using System;

    /// <summary>
    /// Returns an int, whose meaning is set by each implementation.
    /// </summary>
    public delegate int NLibraryGetInfoWithHandle(IntPtr handle, IntPtr pValue);
}
