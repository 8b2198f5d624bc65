using System;
using System.IO;
using System.Runtime.Serialization;

namespace Neurotec
{
    /// <summary>
    /// The exception that is thrown when an I/O error occurs.
    /// </summary>
    [Serializable]
    internal sealed class NIOException : IOException, INeurotecException
    {
        /// <summary>
        /// The native call stack, which StackTrace puts before the managed trace.
        /// </summary>
        private string callStack;

        private NIOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Restores the native call stack that GetObjectData stored under "CallStack".
            callStack = info.GetString("CallStack");
        }

        internal NIOException(string message, string callStack, Exception innerException)
            : base(message, innerException)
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
                // This native code is fixed for this exception type.
                return -14;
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
