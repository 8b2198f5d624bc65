/*
 * Holds a public base class for coded exceptions that carry a native call stack, the internal
 * exception for the generic error code, and an object backed by a native handle that exposes a
 * property bag. The exception types here and in the files above share one pattern: keep the native
 * stack, serialize it under "CallStack", and prefix it to StackTrace.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Neurotec.Interop;
using Neurotec.Runtime.InteropServices;

namespace Neurotec
{
	[Serializable]
	public abstract class NeurotecExceptionBase : SystemException, INeurotecException
	{
		private readonly int _code;
		private readonly string _callStack;

		#region Constructor

		/// <summary>
		/// Reads the same "Code" and "CallStack" keys that GetObjectData writes; renaming one side
		/// breaks deserialization.
		/// </summary>
		protected NeurotecExceptionBase(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_code = info.GetInt32("Code");
			_callStack = info.GetString("CallStack");
		}

		/// <summary>
		/// A null message is replaced by the native default message for the code. An empty string
		/// is kept as given.
		/// </summary>
		protected NeurotecExceptionBase(int code, string message, string callStack, Exception innerException)
			: base(message ?? NError.GetDefaultMessage(code), innerException)
		{
			_code = code;
			_callStack = callStack;
		}

		protected NeurotecExceptionBase(int code, string message, Exception innerException)
			: this(code, message, null, innerException)
		{
		}

		#endregion

		#region Public methods

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Code", _code, typeof(int));
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		#endregion

		#region Public properties

		/// <summary>
		/// With a null _callStack the concatenation gives only the managed trace.
		/// </summary>
		public override string StackTrace { get { return _callStack + base.StackTrace; } }

		public int Code { get { return _code; } }

		#endregion
	}

	[Serializable]
	internal sealed class NException : Exception, INeurotecException
	{
		private readonly string _callStack;

		private NException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NException(string message, string callStack, Exception innerException)
			: base(message, innerException)
		{
			_callStack = callStack;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		public override string StackTrace { get { return _callStack + base.StackTrace; } }

		public int Code { get { return NResult.Error; } }
	}

	public class NExpandableObject : NObject, ICloneable
	{
		[DllImport("NCore")]
		private static extern int NExpandableObjectTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NExpandableObjectGetProperties(HNObject hObject, out HNObject hValue);

		/// <summary>
		/// Registers with NTypeMap the native type query, this managed type, a factory that wraps a
		/// handle in NExpandableObject, and NPropertyBag as an associated type.
		/// </summary>
		static NExpandableObject()
		{
			NTypeMap.Add(NExpandableObjectTypeOf, typeof(NExpandableObject), h => new NExpandableObject(h), new Type[] { typeof(NPropertyBag) });
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(NExpandableObjectTypeOf, true); } }

		protected NExpandableObject(HNObject handle) : base(handle) { }

		#region Public properties

		/// <summary>
		/// Obtained from native code through NExpandableObjectGetProperties using GetObject.
		/// </summary>
		public NPropertyBag Properties { get { return GetObject<NPropertyBag>(NExpandableObjectGetProperties, true); } }

		#endregion
	}
}
