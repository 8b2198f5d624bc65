using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Neurotec.Runtime.InteropServices;

namespace Neurotec
{
    /// <summary>
    /// The exception that is thrown when an error occurs during call to the native library.
    /// </summary>
    [Serializable]
    public class ClrException : NeurotecExternalException, INeurotecException
    {
        /// <summary>
        /// Gets native error code.
        /// </summary>
        public int Code { get { return code; } }

        /// <summary>
        /// Gets the native strack trace of the error.
        /// </summary>
        public string UnmanagedStackTrace { get { return callStack; } }

        /// <summary>
        /// Gets the managed strack trace of the error.
        /// </summary>
        public string ManagedStackTrace { get { return base.StackTrace; } }

        /// <summary>
        /// Stays 0 when one of the public constructors is used, since they never set it.
        /// </summary>
        private int code;
        /// <summary>
        /// Stays null with the public constructors, and then StackTrace is just the managed trace.
        /// </summary>
        private string callStack;

        /// <summary>
        /// Initializes a new instance of <see cref="ClrException"/> by serialized data.
        /// </summary>
        /// <param name="info">SerializationInfo that holds the serialized object data of the exception being thrown.</param>
        /// <param name="context">StreamingContext that contains contextual information about the source or destination.</param>
        protected ClrException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Both keys must match the ones GetObjectData writes, or deserialization throws.
            code = info.GetInt32("Code");
            callStack = info.GetString("CallStack");
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ClrException"/> from native method call.
        /// </summary>
        /// <param name="code">Native error code.</param>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="callStack">Native stack trace where the error occurred.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception,
        /// or a null reference if no inner exception is specified.
        /// </param>
        protected ClrException(int code, string message, string callStack, Exception innerException)
            : base(message, innerException)
        {
            // The code is kept here, apart from the base ErrorCode, which this constructor does
            // not set.
            this.code = code;
            this.callStack = callStack;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ClrException"/> with specified native error code.
        /// 
        /// This constructor initializes the <see cref="ClrException"/> property
        /// to a default message for the given error code.
        /// </summary>
        /// <param name="code">Native error code.</param>
        protected ClrException(int code)
            : this(code, NError.GetDefaultMessage(code), null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ClrException"/> with specified error message.
        /// </summary>
        /// <param name="code">Native error code.</param>
        /// <param name="message">The message that describes the error.</param>
        protected ClrException(int code, string message, Exception innerException)
            : this(code, message, null, innerException)
        {
        }

        /// <summary>
        /// Used for errors raised by the runtime itself, which get the fixed code -93; the CLR's
        /// own error (an HRESULT) goes to ErrorCode.
        /// </summary>
        internal ClrException(string message, int externalError, string callStack, Exception innerException)
            : this(-93, message, callStack, innerException)
        {
            HResult = externalError;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ClrException"/> class.
        /// </summary>
        public ClrException()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ClrException"/> with specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ClrException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ClrException"/> with specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception,
        /// or a null reference if no inner exception is specified.
        /// </param>
        public ClrException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serializes the code and the call stack so a deserialized copy keeps both. Subclasses
        /// that add state must call this base method.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("Code", code, typeof(int));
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
    }
}
