/*
 * Wraps a failed COM call as a COMException whose HResult carries the failing HRESULT and which
 * also keeps the native call stack text. The stack is written under the "CallStack" key by
 * GetObjectData and read back under the same key by the private deserializing constructor, so it
 * survives serialization. StackTrace puts the native stack ahead of the managed one. Code is fixed
 * at -92 whatever HRESULT is carried.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Neurotec
{
    /// <summary>
    /// Represents the COM HRESULT value.
    /// </summary>
    [Serializable]
    internal sealed class NComException : COMException, INeurotecException
    {
        private string callStack;

        private NComException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            callStack = info.GetString("CallStack");
        }

        internal NComException(string message, int errorCode, string callStack, Exception innerException)
            : base(message, innerException)
        {
            // Assigned after the base constructor has run, so it replaces whatever HResult that
            // constructor set, and ErrorCode reports the caller's value.
            HResult = errorCode;
            this.callStack = callStack;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("CallStack", callStack, typeof(String));
        }
        
        public override string StackTrace
        {
            get
            {
                // A null callStack concatenates as an empty string, so only the managed trace is
                // returned then.
                return callStack + base.StackTrace;
            }
        }

        /// <summary>
        /// Native error code.
        /// </summary>
        public int Code
        {
            get
            {
                return -92;
            }
        }

        /// <summary>
        /// Stack trace of the native code.
        /// </summary>
        public string UnmanagedStackTrace
        {
            get
            {
                return callStack;
            }
        }

        /// <summary>
        /// Stack trace of the managed code.
        /// </summary>
        public string ManagedStackTrace
        {
            get
            {
                return base.StackTrace;
            }
        }
    }
}
