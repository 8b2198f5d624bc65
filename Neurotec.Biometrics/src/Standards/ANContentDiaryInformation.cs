using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a contents diary information object.</para></summary>
    [Serializable]
	public struct ANContentDiaryInformation
    {
        #region Private fields

        /// <summary>
        /// Field order follows the native layout of the registered underscore type. Each optional
        /// date is held as a has-flag plus a tick count, because a long field cannot express null
        /// across the boundary.
        /// </summary>
        private uint _segmentIdentifier;
        private ushort[] _trackChannelList;
        private ulong _relativeStartTime;
        private ulong _relativeEndTime;
        private string _comment;
        /// <summary>
        /// When the flag is false the paired tick field holds -1 as a placeholder. When it is true
        /// the field holds DateTime ticks, for example 2 000 000 000 ticks of 100 ns each equal 200
        /// seconds after 1 January 0001.
        /// </summary>
        private bool _hasTaggedDate;
        private long _taggedDate;
        private bool _hasTaggedStartTime;
        private long _taggedStartTime;
        private bool _hasTaggedEndTime;
        private long _taggedEndTime;
        private bool _hasOriginalRecordingDate;
        private long _originalRecordingDate;
        private bool _hasSegmentRecordingStartTime;
        private long _segmentRecordingStartTime;
        private bool _hasSegmentRecordingEndTime;
        private long _segmentRecordingEndTime;
        private string _timeSourceDescription;
        private string _timingComment;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers with the disposable underscore type, which carries the strings and the track
        /// channel array.
        /// </summary>
        static ANContentDiaryInformation()
        {
            NTypeMap.AddDisposable(ANContentDiaryInformationTypeOf, typeof(ANContentDiaryInformation), typeof(ANContentDiaryInformation_), Type.EmptyTypes);
        }
        /// <summary>
        /// Read through the native type-of function each time.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANContentDiaryInformationTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANContentDiaryInformation"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="segmentIdentifier">
        ///A <see cref="UInt32"/> value that represents the segment identifier.
        ///</param>
        ///<param name="trackChannelList">
        ///A <see cref="UInt16"/> array that represents the track channel list.
        ///</param>
        ///<param name="relativeStartTime">
        ///A <see cref="UInt64"/> value that represents the relative time in microseconds of the start position where this audio occurs.
        ///</param>
        ///<param name="relativeEndTime">
        ///A <see cref="UInt64"/> value that represents the audio segment diary information segment end-time.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the audio segment diary information comment.
        ///</param>
        ///<param name="taggedDate">
        ///A <see cref="DateTime"/> value that represents the tagged date.
        ///</param>
        ///<param name="taggedStartTime">
        ///A <see cref="DateTime"/> value that represents the tagged start-time.
        ///</param>
        ///<param name="taggedEndTime">
        ///A <see cref="DateTime"/> value that represents the tagged end-time.
        ///</param>
        ///<param name="originalRecordingDate">
        ///A <see cref="DateTime"/> value that represents the original recording date.
        ///</param>
        ///<param name="segmentRecordingStartTime">
        ///A <see cref="DateTime"/> value that represents the segment recording start-time.
        ///</param>
        ///<param name="segmentRecordingEndTime">
        ///A <see cref="DateTime"/> value that represents the segment recording end-time.
        ///</param>
        ///<param name="timeSourceDescription">
        ///A <see cref="String"/> value that represents the time source description.
        ///</param>
        ///<param name="timingComment">
        ///A <see cref="String"/> value that represents the timing comment.
        ///</param>
        public ANContentDiaryInformation(uint segmentIdentifier, ushort[] trackChannelList, ulong relativeStartTime, ulong relativeEndTime, string comment, Nullable<DateTime> taggedDate, Nullable<DateTime> taggedStartTime, Nullable<DateTime> taggedEndTime, Nullable<DateTime> originalRecordingDate, Nullable<DateTime> segmentRecordingStartTime, Nullable<DateTime> segmentRecordingEndTime, string timeSourceDescription, string timingComment)
		{
			// Arrays and strings are stored as given, without copying or validation.
			_segmentIdentifier = segmentIdentifier;
			_trackChannelList = trackChannelList;
			_relativeStartTime = relativeStartTime;
			_relativeEndTime = relativeEndTime;
			_comment = comment;
			_timingComment = timingComment;
			_timeSourceDescription = timeSourceDescription;
			// Each nullable date becomes a flag plus ticks, or -1 when absent. Like the property
			// setters, the constructor converts a Local argument to UTC before storing its ticks.
			_hasTaggedDate = taggedDate.HasValue;
			_taggedDate = taggedDate.HasValue ? ToUtcTicks(taggedDate.Value) : -1L;
			_hasTaggedStartTime = taggedStartTime.HasValue;
			_taggedStartTime = taggedStartTime.HasValue ? ToUtcTicks(taggedStartTime.Value) : -1L;
			_hasTaggedEndTime = taggedEndTime.HasValue;
			_taggedEndTime = taggedEndTime.HasValue ? ToUtcTicks(taggedEndTime.Value) : -1L;
			_hasOriginalRecordingDate = originalRecordingDate.HasValue;
			_originalRecordingDate = originalRecordingDate.HasValue ? ToUtcTicks(originalRecordingDate.Value) : -1L;
			_hasSegmentRecordingStartTime = segmentRecordingStartTime.HasValue;
			_segmentRecordingStartTime = segmentRecordingStartTime.HasValue ? ToUtcTicks(segmentRecordingStartTime.Value) : -1L;
			_hasSegmentRecordingEndTime = segmentRecordingEndTime.HasValue;
			_segmentRecordingEndTime = segmentRecordingEndTime.HasValue ? ToUtcTicks(segmentRecordingEndTime.Value) : -1L;
		}

		private static long ToUtcTicks(DateTime value)
		{
			return value.Kind == DateTimeKind.Local ? value.ToUniversalTime().Ticks : value.Ticks;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANContentDiaryInformationTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="UInt32"/> value that represents the segment identifier.</para>
        ///</summary>
        public uint SegmentIdentifier { get { return _segmentIdentifier; } set { _segmentIdentifier = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="UInt16"/> array that represents the track channel list.</para>
        ///</summary>
        public ushort[] TrackChannelList { get { return _trackChannelList; } set { _trackChannelList = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="UInt64"/> value that represents the relative time in microseconds of the start position where this audio occurs.</para>
        ///</summary>
        public ulong RelativeStartTime { get { return _relativeStartTime; } set { _relativeStartTime = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="UInt64"/> value that represents the audio segment diary information segment end-time.</para>
        ///</summary>
        public ulong RelativeEndTime { get { return _relativeEndTime; } set { _relativeEndTime = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio segment diary information comment.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        ///<summary>
        ///<para>Gets or sets a <see cref="DateTime"/> value that represents the tagged date.</para>
        ///</summary>
        public Nullable<DateTime> TaggedDate
        {
            get
            {
                // The stored ticks are always read back as UTC, whatever kind the assigned value
                // had.
                return !_hasTaggedDate ? (Nullable<DateTime>)null : new DateTime(_taggedDate, DateTimeKind.Utc);
            }
            set
            {
                if (value.HasValue)
                {
                    _hasTaggedDate = true;
                    // A Local value is converted to UTC before its ticks are stored, so the
                    // getter's UTC kind is correct. Unspecified and Utc values are stored as is.
                    if (value.Value.Kind == DateTimeKind.Local)
                    {
                        value = value.Value.ToUniversalTime();
                    }
                    _taggedDate = value.Value.Ticks;
                }
                else
                {
                    _hasTaggedDate = false;
                    // Clearing resets the ticks to the same -1 placeholder the constructor uses,
                    // keeping both paths consistent.
                    _taggedDate = -1L;
                }
            }
        }
        
        ///<summary>
        ///<para>Gets or sets a <see cref="DateTime"/> value that represents the tagged start-time.</para>
        ///</summary>
        public Nullable<DateTime> TaggedStartTime
        {
            get
            {
                // Returns null when the flag is clear; otherwise it rebuilds a UTC DateTime from
                // the stored ticks.
                return !_hasTaggedStartTime ? (Nullable<DateTime>)null : new DateTime(_taggedStartTime, DateTimeKind.Utc);
            }
            set
            {
                if (value.HasValue)
                {
                    _hasTaggedStartTime = true;
                    // Local times are normalized to UTC so that reading back with UTC kind gives
                    // the same instant.
                    if (value.Value.Kind == DateTimeKind.Local)
                    {
                        value = value.Value.ToUniversalTime();
                    }
                    _taggedStartTime = value.Value.Ticks;
                }
                else
                {
                    _hasTaggedStartTime = false;
                    _taggedStartTime = -1L;
                }
            }
        }
        
        ///<summary>
        ///<para>Gets or sets a <see cref="DateTime"/> value that represents the tagged end-time.</para>
        ///</summary>
        public Nullable<DateTime> TaggedEndTime
        {
            get
            {
                // Null when unset, otherwise ticks reinterpreted as UTC.
                return !_hasTaggedEndTime ? (Nullable<DateTime>)null : new DateTime(_taggedEndTime, DateTimeKind.Utc);
            }
            set
            {
                if (value.HasValue)
                {
                    _hasTaggedEndTime = true;
                    // Converts a Local value to UTC first; other kinds keep their ticks unchanged.
                    if (value.Value.Kind == DateTimeKind.Local)
                    {
                        value = value.Value.ToUniversalTime();
                    }
                    _taggedEndTime = value.Value.Ticks;
                }
                else
                {
                    _hasTaggedEndTime = false;
                    _taggedEndTime = -1L;
                }
            }
        }
        
        ///<summary>
        ///<para>Gets or sets a <see cref="DateTime"/> value that represents the original recording date.</para>
        ///</summary>
        public Nullable<DateTime> OriginalRecordingDate
        {
            get
            {
                // Unset yields null; a set value comes back with UTC kind.
                return !_hasOriginalRecordingDate ? (Nullable<DateTime>)null : new DateTime(_originalRecordingDate, DateTimeKind.Utc);
            }
            set
            {
                if (value.HasValue)
                {
                    _hasOriginalRecordingDate = true;
                    // Normalizes a Local date to UTC before storing, to match the getter.
                    if (value.Value.Kind == DateTimeKind.Local)
                    {
                        value = value.Value.ToUniversalTime();
                    }
                    _originalRecordingDate = value.Value.Ticks;
                }
                else
                {
                    _hasOriginalRecordingDate = false;
                    _originalRecordingDate = -1L;
                }
            }
        }
        
        ///<summary>
        ///<para>Gets or sets a <see cref="DateTime"/> value that represents the segment recording start-time.</para>
        ///</summary>
        public Nullable<DateTime> SegmentRecordingStartTime
        {
            get
            {
                // Null when the flag is clear, otherwise the stored ticks as UTC.
                return !_hasSegmentRecordingStartTime ? (Nullable<DateTime>)null : new DateTime(_segmentRecordingStartTime, DateTimeKind.Utc);
            }
            set
            {
                if (value.HasValue)
                {
                    _hasSegmentRecordingStartTime = true;
                    // A Local value becomes UTC before its ticks are stored.
                    if (value.Value.Kind == DateTimeKind.Local)
                    {
                        value = value.Value.ToUniversalTime();
                    }
                    _segmentRecordingStartTime = value.Value.Ticks;
                }
                else
                {
                    _hasSegmentRecordingStartTime = false;
                    _segmentRecordingStartTime = -1L;
                }
            }
        }
        
        ///<summary>
        ///<para>Gets or sets a <see cref="DateTime"/> value that represents the segment recording end-time.</para>
        ///</summary>
        public Nullable<DateTime> SegmentRecordingEndTime
        {
            get
            {
                // Returns null when unset; otherwise the stored ticks read as a UTC time.
                return !_hasSegmentRecordingEndTime ? (Nullable<DateTime>)null : new DateTime(_segmentRecordingEndTime, DateTimeKind.Utc);
            }
            set
            {
                if (value.HasValue)
                {
                    _hasSegmentRecordingEndTime = true;
                    // Local input is converted to UTC so a round trip preserves the instant.
                    if (value.Value.Kind == DateTimeKind.Local)
                    {
                        value = value.Value.ToUniversalTime();
                    }
                    _segmentRecordingEndTime = value.Value.Ticks;
                }
                else
                {
                    _hasSegmentRecordingEndTime = false;
                    _segmentRecordingEndTime = -1L;
                }
            }
        }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the time source description.</para>
        ///</summary>
        public string TimeSourceDescription { get { return _timeSourceDescription; } set { _timeSourceDescription = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the timing comment.</para>
        ///</summary>
        public string TimingComment { get { return _timingComment; } set { _timingComment = value; } }
        
        #endregion
    }
}
