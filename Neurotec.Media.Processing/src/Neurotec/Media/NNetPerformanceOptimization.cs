/*
 * Names the performance goals an NNet setting can pick; the values are 0, 1, 2 and 4, not
 * consecutive.
 */
using System.Security;
using Neurotec.Interop;

namespace Neurotec.Media
{
	public enum NNetPerformanceOptimization
	{
		Default = 0,
		Latency = 1,
		Throughput = 2,
		ServerThroughput = 4,
	}
}
