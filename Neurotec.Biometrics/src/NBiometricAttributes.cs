/*
 * Exposes a native biometric attributes object as a read-only dictionary keyed by attribute id,
 * plus scalar properties such as status, quality and confidences. Every property, lookup and
 * enumeration calls into the NBiometrics library through the object's SafeHandle, and each status
 * code goes to NResult.Check, so nothing is cached on the managed side. Dictionary access works by
 * index: the id is resolved to a native index, then id, value and threshold are read at that index
 * and copied into an immutable Attribute snapshot. Writes go only through SetAttributeValue and
 * the scalar setters; Attribute objects already handed out keep the values read when they were
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Text;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
    public class NBiometricAttributes : NObject, IReadOnlyDictionary<NBiometricAttributeId, NBiometricAttributes.Attribute>
    {
        /// <summary>
        /// Immutable snapshot of one attribute; its three fields are copied bytes, so a later
        /// SetAttributeValue on the owner never changes an existing instance.
        /// </summary>
        public class Attribute
        {
            private NBiometricAttributeId id;
            private byte value;
            private byte threshold;

            public Attribute(NBiometricAttributeId id, byte value, byte threshold)
            {
                this.id = id;
                this.value = value;
                this.threshold = threshold;
            }

            public NBiometricAttributeId Id
            {
                get { return id; }
            }

            /// <summary>
            /// Looks the name up in the native library on each read rather than storing it.
            /// </summary>
            public string Name
            {
                get { return AttributeIdToName(id); }
            }

            public byte Value
            {
                get { return value; }
            }

            public byte Threshold
            {
                get { return threshold; }
            }

            /// <summary>
            /// Equality covers all three fields, matching the fields mixed into GetHashCode, so
            /// equal snapshots hash alike.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == this) return true;
                Attribute that = obj as Attribute;
                if (that == null) return false;
                return this.id == that.id && this.value == that.value && this.threshold == that.threshold;
            }

            public override int GetHashCode()
            {
                // Example: id 2, value 10, threshold 50 gives 7*31+2=219, 219*31+10=6799,
                // 6799*31+50=210819.
                int hash = 7;
                hash = 31 * hash + (int)id;
                hash = 31 * hash + value;
                hash = 31 * hash + threshold;
                return hash;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(id);
                sb.Append(": ");
                sb.Append(value);
                // The threshold is printed only when it differs from 50; value 70 with threshold
                // 40 prints "Id: 70 (threshold: 40)", while threshold 50 prints just "Id: 70".
                if (threshold != 50)
                {
                    sb.Append(" (threshold: ");
                    sb.Append(threshold);
                    sb.Append(")");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Registers this class with NTypeMap together with a factory that wraps a native handle
        /// and the four listed attribute types.
        /// </summary>
        static NBiometricAttributes()
        {
            NTypeMap.Add(NBiometricAttributesTypeOf, typeof(NBiometricAttributes), h => new NBiometricAttributes(h), new Type[] { typeof(NEAttributes), typeof(NFAttributes), typeof(NLAttributes), typeof(NSAttributes) });
        }

        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesTypeOf(out HNObject hValue);
        public static NType NativeType
        {
            get { return NObject.GetObject<NType>(NBiometricAttributesTypeOf, true); }
        }


        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetBiometricType(HNObject hAttributes, out NBiometricType value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetStatus(HNObject hAttributes, out NBiometricStatus value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesSetStatus(HNObject hAttributes, NBiometricStatus value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetQuality(HNObject hAttributes, out byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesSetQuality(HNObject hAttributes, byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetDetectionConfidence(HNObject hAttributes, out byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesSetDetectionConfidence(HNObject hAttributes, byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetLivenessConfidence(HNObject hAttributes, out byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesSetLivenessConfidence(HNObject hAttributes, byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetAttributeCount(HNObject hAttributes, out int value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetAttributeId(HNObject hAttributes, int index, out NBiometricAttributeId value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetAttributeValue(HNObject hAttributes, int index, out byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetAttributeThreshold(HNObject hAttributes, int index, out byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetAttributeIndexOf(HNObject hAttributes, NBiometricAttributeId id, out int value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetAttributeValueById(HNObject hAttributes, NBiometricAttributeId id, out byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesSetAttributeValueById(HNObject hAttributes, NBiometricAttributeId id, byte value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesAttributeIdToNameN(NBiometricAttributeId id, out HNString value);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesAttributeNameToIdN(HNString value, out NBiometricAttributeId id);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetChild(HNObject hAttributes, out HNObject phValue);
        [DllImport("NBiometrics")]
        private static extern int NBiometricAttributesGetChildSubject(HNObject hAttributes, out HNObject phValue);

        /// <summary>
        /// Internal, so instances come from the factory registered above or from other code in this
        /// assembly that already holds a handle.
        /// </summary>
        internal NBiometricAttributes(HNObject handle)
            : base(handle)
        {
        }

        public NBiometricType BiometricType
        {
            get
            {
                NBiometricType value;
                NResult.Check(NBiometricAttributesGetBiometricType(SafeHandle, out value));
                return value;
            }
        }

        public NBiometricStatus Status
        {
            get
            {
                NBiometricStatus value;
                NResult.Check(NBiometricAttributesGetStatus(SafeHandle, out value));
                return value;
            }

            set
            {
                NResult.Check(NBiometricAttributesSetStatus(SafeHandle, value));
            }
        }

        public byte Quality
        {
            get
            {
                byte value;
                NResult.Check(NBiometricAttributesGetQuality(SafeHandle, out value));
                return value;
            }

            set
            {
                NResult.Check(NBiometricAttributesSetQuality(SafeHandle, value));
            }
        }

        public byte DetectionConfidence
        {
            get
            {
                byte value;
                NResult.Check(NBiometricAttributesGetDetectionConfidence(SafeHandle, out value));
                return value;
            }

            set
            {
                NResult.Check(NBiometricAttributesSetDetectionConfidence(SafeHandle, value));
            }
        }

        public byte LivenessConfidence
        {
            get
            {
                byte value;
                NResult.Check(NBiometricAttributesGetLivenessConfidence(SafeHandle, out value));
                return value;
            }

            set
            {
                NResult.Check(NBiometricAttributesSetLivenessConfidence(SafeHandle, value));
            }
        }

        /// <summary>
        /// Re-read from native code on every call; Count and each enumeration start use it.
        /// </summary>
        internal int GetAttributeCount()
        {
            int value;
            NResult.Check(NBiometricAttributesGetAttributeCount(SafeHandle, out value));
            return value;
        }

        internal NBiometricAttributeId GetAttributeId(int index)
        {
            NBiometricAttributeId value;
            NResult.Check(NBiometricAttributesGetAttributeId(SafeHandle, index, out value));
            return value;
        }

        internal byte GetAttributeThreshold(int index)
        {
            byte value;
            NResult.Check(NBiometricAttributesGetAttributeThreshold(SafeHandle, index, out value));
            return value;
        }

        internal byte GetAttributeValue(int index)
        {
            byte value;
            NResult.Check(NBiometricAttributesGetAttributeValue(SafeHandle, index, out value));
            return value;
        }

        internal int GetAttributeIndexOf(NBiometricAttributeId id)
        {
            int value;
            NResult.Check(NBiometricAttributesGetAttributeIndexOf(SafeHandle, id, out value));
            return value;
        }

        /// <summary>
        /// Makes three separate native calls at the same index and combines them into one snapshot.
        /// </summary>
        internal Attribute GetAttribute(int index)
        {
            return new Attribute(GetAttributeId(index), GetAttributeValue(index), GetAttributeThreshold(index));
        }

        /// <summary>
        /// The native string handle is disposed by the using block once it has been converted to a
        /// managed string.
        /// </summary>
        internal static string AttributeIdToName(NBiometricAttributeId id)
        {
            HNString hValue;
            NResult.Check(NBiometricAttributesAttributeIdToNameN(id, out hValue));
            using (hValue)
            {
                return hValue.ToString();
            }
        }

        internal static NBiometricAttributeId AttributeNameToId(string name)
        {
            // The managed name is wrapped in a native string only for the duration of the lookup
            // and disposed afterwards.
            using (NStringWrapper hValue = new NStringWrapper(name))
            {
                NBiometricAttributeId value;
                NResult.Check(NBiometricAttributesAttributeNameToIdN((HNString)hValue, out value));
                return value;
            }
        }

        /// <summary>
        /// Reads by id directly in native code, without the index lookup that the indexer and
        /// TryGetValue use.
        /// </summary>
        public byte GetAttributeValue(NBiometricAttributeId id)
        {
            byte value;
            NResult.Check(NBiometricAttributesGetAttributeValueById(SafeHandle, id, out value));
            return value;
        }

        public void SetAttributeValue(NBiometricAttributeId id, byte value)
        {
            NResult.Check(NBiometricAttributesSetAttributeValueById(SafeHandle, id, value));
        }

        public NBiometric Child
        {
            get
            {
                return GetObject<NBiometric>(NBiometricAttributesGetChild);
            }
        }

        public NSubject ChildSubject
        {
            get
            {
                return GetObject<NSubject>(NBiometricAttributesGetChildSubject);
            }
        }

        #region IReadOnlyDictionary<NBiometricAttributeId, Attribute> Members

        /// <summary>
        /// An index of -1 from the native lookup is treated as a missing key and raises
        /// KeyNotFoundException, as IReadOnlyDictionary requires.
        /// </summary>
        public Attribute this[NBiometricAttributeId key]
        {
            get
            {
                int index = GetAttributeIndexOf(key);
                if (index == -1) throw new KeyNotFoundException();
                return GetAttribute(index);
            }
        }

        /// <summary>
        /// Returns a lazy wrapper; ids are read from native code only when it is enumerated, and
        /// again on each new enumeration.
        /// </summary>
        public IEnumerable<NBiometricAttributeId> Keys
        {
            get { return new KeyEnumerable(this); }
        }

        public IEnumerable<Attribute> Values
        {
            get { return new ValueEnumerable(this); }
        }

        public int Count
        {
            get { return GetAttributeCount(); }
        }

        /// <summary>
        /// Uses the same -1 convention as the indexer, so ContainsKey and the indexer agree.
        /// </summary>
        public bool ContainsKey(NBiometricAttributeId key)
        {
            return GetAttributeIndexOf(key) != -1;
        }

        public IEnumerator<KeyValuePair<NBiometricAttributeId, Attribute>> GetEnumerator()
        {
            // The count is read once when enumeration starts; each step then builds a fresh
            // snapshot for index i.
            int count = GetAttributeCount();
            for (int i = 0; i < count; i++)
            {
                var attribute = GetAttribute(i);
                yield return new KeyValuePair<NBiometricAttributeId, Attribute>(attribute.Id, attribute);
            }
        }

        /// <summary>
        /// Returns null with false for an absent key instead of throwing, using one index lookup
        /// for both the check and the read.
        /// </summary>
        public bool TryGetValue(NBiometricAttributeId key, out Attribute value)
        {
            int index = GetAttributeIndexOf(key);
            if (index == -1)
            {
                value = null;
                return false;
            }
            value = GetAttribute(index);
            return true;
        }

        /// <summary>
        /// Walks indexes 0 to count-1 and yields only the id at each one, avoiding the value and
        /// threshold calls that full snapshots make.
        /// </summary>
        internal class KeyEnumerable : IEnumerable<NBiometricAttributeId>
        {
            private NBiometricAttributes attributes;

            public KeyEnumerable(NBiometricAttributes attributes)
            {
                this.attributes = attributes;
            }

            public IEnumerator<NBiometricAttributeId> GetEnumerator()
            {
                int count = attributes.GetAttributeCount();
                for (int i = 0; i < count; i++)
                {
                    yield return attributes.GetAttributeId(i);
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Like KeyEnumerable but yields full Attribute snapshots, costing three native reads per
        /// element.
        /// </summary>
        internal class ValueEnumerable : IEnumerable<Attribute>
        {
            private NBiometricAttributes attributes;

            public ValueEnumerable(NBiometricAttributes attributes)
            {
                this.attributes = attributes;
            }

            public IEnumerator<Attribute> GetEnumerator()
            {
                int count = attributes.GetAttributeCount();
                for (int i = 0; i < count; i++)
                {
                    yield return attributes.GetAttribute(i);
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<NBiometricAttributeId,Attribute>> Members

        /// <summary>
        /// Non-generic enumeration delegates to the generic iterator, so both yield the same
        /// key/value pairs.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
