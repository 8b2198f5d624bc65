/*
 * Wraps a native biometric connection object, registering the class with NTypeMap so native
 * handles are turned into this type. It adds a typed Owner view and a Name property that is read
 * and written through native calls on each access.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
    public class NBiometricConnection : NExpandableObject
    {
        static NBiometricConnection()
        {
            NTypeMap.Add(NBiometricConnectionTypeOf, typeof(NBiometricConnection), h => new NBiometricConnection(h), new Type[] { typeof(NBiometricEngine) });
        }

        [DllImport("NBiometrics")]
        private static extern int NBiometricConnectionTypeOf(out HNObject hValue);
        public static NType NativeType
        {
            get { return NObject.GetObject<NType>(NBiometricConnectionTypeOf, true); }
        }

        [DllImport("NBiometrics")]
        private static extern int NBiometricConnectionGetName(HNObject hConnection, out HNString hValue);
        [DllImport("NBiometrics")]
        private static extern int NBiometricConnectionSetNameN(HNObject hConnection, HNString hValue);

        protected NBiometricConnection(HNObject handle)
            : base(handle)
        {
        }

        public NBiometricEngine Owner
        {
            // Casts the base owner to NBiometricEngine; a null owner stays null, and an owner of
            // any other type raises InvalidCastException.
            get { return (NBiometricEngine)base.Owner; }
        }

        /// <summary>
        /// No value is kept on the managed side; every get and set goes to native code.
        /// </summary>
        public String Name
        {
            get
            {
                return GetString(NBiometricConnectionGetName);
            }

            set
            {
                SetString(NBiometricConnectionSetNameN, value);
            }
        }
    }
}
