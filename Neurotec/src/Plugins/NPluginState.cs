/*
 * Plugin states grouped by value: load failures from zero, unplugged reasons from 64, and Plugged
 * at 128.
 */
using Neurotec.IO;

namespace Neurotec.Plugins
{
	public enum NPluginState
	{
		None,
		LoadError,
		NotRecognized,
		InvalidModule,
		InterfaceTypeMismatch,
		InterfaceVersionMismatch,
		InvalidInterface,
		Unplugged = 64,
		Unused,
		Disabled,
		Duplicate,
		IncompatibleWithOtherPlugins,
		PluggingError,
		Plugged = 128
	}
}
