/*
 * Lists device monitoring modes, with 0 for unspecified and 255 for unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANDeviceMonitoringMode
	{
		Unspecified = 0,
		Controlled = 1,
		Assisted = 2,
		Observed = 3,
		Unattended = 4,
		Unknown = 255
	}
}
