namespace Neurotec.DeviceManager
{
	/// <summary>Represents the method that will handle a fingerprint scanner's image scanned event.</summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="ea">An <see cref="FPScannerImageScannedEventArgs" /> that contains the event data.</param>
	public delegate void FPScannerImageScannedEventHandler(object sender, FPScannerImageScannedEventArgs ea);

	/// <summary>
	/// Handler for events raised when a fingerprint scanner is reported by the scanner manager.
	/// </summary>
	public delegate void FPScannerManScannerEventHandler(object sender, FPScannerManScannerEventArgs e);
}
