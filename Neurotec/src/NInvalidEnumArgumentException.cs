using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Neurotec
{
    /// <summary>
    /// The exception that is thrown when the value of an argument is outside the allowable range of values
    /// as defined by an enumeration.
    /// </summary>
    [Serializable]
    internal sealed class NInvalidEnumArgumentException : InvalidEnumArgumentException, INeurotecException
    {
        /// <summary>
        /// The native call stack, which StackTrace puts before the managed trace.
        /// </summary>
        private string callStack;

        /// <summary>
        /// Restores the native call stack that GetObjectData stored under "CallStack".
        /// </summary>
        private NInvalidEnumArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            callStack = info.GetString("CallStack");
        }

        /// <summary>
        /// paramName is accepted but never passed to the base, so ParamName stays unset.
        /// </summary>
        internal NInvalidEnumArgumentException(string message, string paramName, string callStack)
            : base(message)
        {
            this.callStack = callStack;
        }

        internal NInvalidEnumArgumentException(string message, string callStack, Exception innerException)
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
                // Puts the native frames first. A null callStack just leaves the managed trace.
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
                // This native code is fixed for this exception type and does not depend on the
                // value that failed.
                return -16;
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
