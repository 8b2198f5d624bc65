namespace Neurotec.Biometrics
{
	/// <summary>Represents fingerprint matching speed option.</summary>
    [System.Serializable]
    [System.Obsolete("Use NMatchingSpeed instead.")]
	public enum  NfmSpeed
	{
		/// <summary>Low matching speed option</summary>
        Low = 0,
        /// <summary>
        /// Kept alongside the newer speed setting so existing callers still compile; the values
        /// step by 128.
        /// </summary>
        Medium = 128,
		/// <summary>High matching speed option</summary>
        High = 256
    }
}
