namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Code 0 is reserved, so a default value names no data type.
	/// </summary>
	[System.Serializable]
	public enum BdifFPExtendedDataTypeId
	{
		ReservedForFuture = 0,
		Segmentation = 1,
		Annotation = 2,
		Comment = 3
	}
}
