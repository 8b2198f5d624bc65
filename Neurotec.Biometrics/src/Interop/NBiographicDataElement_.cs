/*
 * Holds a biographic data element in native form, as a sequential struct of two string handles and
 * a database type, and converts it to and from the managed NBiographicDataElement. Create builds
 * the native form from a managed value through the native library. ToStruct reads the handles back
 * into managed strings. Dispose passes the struct to the native library for release.
 */
using Neurotec.Interop;
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591
namespace Neurotec.Biometrics.Interop
{
    #region NBiographicDataElement_

    /// <summary>
    /// Field order and sequential layout must match the native struct, because instances are filled
    /// through out parameters and passed by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NBiographicDataElement_
    {
        public IntPtr hName;
        public IntPtr hDbColumn;
        public NDBType dbType;

        #region Native methods

		[DllImport("NBiometrics", EntryPoint = "NBiographicDataElementCreateN")]
        private static extern int NBiographicDataElementCreateN(HNString hName, HNString hDbColumn, NDBType dbType, out NBiographicDataElement_ value);

		[DllImport("NBiometrics", EntryPoint = "NBiographicDataElementDispose")]
        private static extern int NBiographicDataElementDispose([In] ref NBiographicDataElement_ value);

        #endregion

        public static NBiographicDataElement ToStruct(ref NBiographicDataElement_ value)
        {
            return new NBiographicDataElement(new HNString(value.hName, false).ToString(), new HNString(value.hDbColumn, false).ToString(), value.dbType);
        }

        public static void Create(NBiographicDataElement value, out NBiographicDataElement_ v)
        {
            // Each string wrapper lives only for the native create call and is disposed when its
            // using block ends.
            using (var _hName = new NStringWrapper(value.Name))
            using (var _hDbColumn = new NStringWrapper(value.DbColumn))
            {
                NResult.Check(NBiographicDataElementCreateN((HNString)_hName, (HNString)_hDbColumn, value.DbType, out v));
            }
        }

        public static void Dispose(ref NBiographicDataElement_ value)
        {
            NResult.Check(NBiographicDataElementDispose(ref value));
        }
    }

    #endregion
}

#pragma warning restore 1591
