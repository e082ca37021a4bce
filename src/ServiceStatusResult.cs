/*
 * The outcomes that status, start and stop calls report for a service.
 */
namespace WelsaBex
{
	public enum ServiceStatusResult
	{
		ServiceIsNotInstalled,
		ServiceIsStarted,
		ServiceIsStarting,
		ServiceIsStopping,
		ServiceIsStopped,
		StatusUnknown
	}
}
