using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Neurotec.Runtime.InteropServices;

namespace Neurotec
{
    /// <summary>
    /// The exception that is thrown when a call to a native source returns a value indicating an error.
    /// </summary>
    [Serializable]
    internal sealed class NExternalException : NeurotecExternalException, INeurotecException
    {
        /// <summary>
        /// The native call stack, which StackTrace puts before the managed trace.
        /// </summary>
        private string callStack;

        private NExternalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            callStack = info.GetString("CallStack");
        }

        /// <summary>
        /// errorCode goes to ErrorCode on the base, while Code always returns the fixed value
        /// below.
        /// </summary>
        internal NExternalException(string message, int errorCode, string callStack, Exception innerException)
            : base(message, errorCode, innerException)
        {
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
                // This is fixed and independent of the errorCode given to the constructor.
                return -90;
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
