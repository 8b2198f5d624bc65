using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Neurotec
{
    /// <summary>
    /// Native function call fails with the error given.
    /// </summary>
    [Serializable]
    internal sealed class NWin32Exception : Win32Exception, INeurotecException
    {
        /// <summary>
        /// The native call stack, which StackTrace puts before the managed trace.
        /// </summary>
        private string callStack;

        private NWin32Exception(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            callStack = info.GetString("CallStack");
        }

        /// <summary>
        /// The base takes the error code first and the message second, the reverse of this
        /// constructor's order.
        /// </summary>
        internal NWin32Exception(string message, int errorCode, string callStack)
            : base(errorCode, message)
        {
            // ErrorCode reads HResult, so it holds the error too (NSocketException reads it).
            HResult = errorCode;
            this.callStack = callStack;
        }

        /// <summary>
        /// The base has no constructor that takes both the error and an inner exception, so the
        /// error goes to HResult, which ErrorCode reads.
        /// </summary>
        internal NWin32Exception(string message, int errorCode, string callStack, Exception innerException)
            : base(message, innerException)
        {
            HResult = errorCode;
            this.callStack = callStack;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Stores the native call stack under the same key the serialization constructor reads
            // back.
            info.AddValue("CallStack", callStack, typeof(String));
        }
        
        public override string StackTrace
        {
            get
            {
                // Puts the native frames before the managed trace. A null callStack adds nothing.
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
                // This is fixed and independent of the system error code in NativeErrorCode.
                return -91;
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
