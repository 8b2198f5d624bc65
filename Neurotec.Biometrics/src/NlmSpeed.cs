namespace Neurotec.Biometrics
{
	/// <summary>Represents matching speed.</summary> 
    [System.Serializable]
    [System.Obsolete("Use NMatchingSpeed instead.")]   
    public enum NlmSpeed
    {
        /// <summary>Low matching speed option</summary>
        Low = 0,
        /// <summary>High matching speed option</summary>
        High = 256
    }
}
