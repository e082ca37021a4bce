/*
 * Looks up an installed Windows service by name and stops it, starts it or reports its state,
 * translating the controller's status into ServiceStatusResult values. Each public method rejects
 * a null or empty name, finds a matching ServiceController through the private lookup, acts on it
 * and disposes it in a finally block; an unknown name yields ServiceIsNotInstalled. When stopping
 * or starting outlasts a three-minute wait, the state seen at that moment is returned instead of
 * an exception, and other failures are traced and reported as StatusUnknown.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Net.Sockets;
using System.ServiceProcess;

namespace WelsaBex
{
    public class GenericServiceTool
	{
		/// <summary>
		/// Scans every service on the local machine and returns the first match, or null when none
		/// matches, which each caller turns into ServiceIsNotInstalled.
		/// </summary>
		private ServiceController GetWindowsServiceController(String serviceName)
		{
			// An empty name is rejected with the same exception as null.
			if (String.IsNullOrEmpty(serviceName))
				throw new ArgumentNullException("serviceName");

			ServiceController retVal = null;
			ServiceController[] serviceArr = ServiceController.GetServices();

			foreach (ServiceController service in serviceArr)
			{
				// Service names are compared ordinally and without regard to letter case, as
				// Windows' service control manager compares them.
				if (String.Equals(service.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase))
				{
					retVal = service;
					break;
				}
			}

			return retVal;
		}

		public ServiceStatusResult StopWindowsService(String serviceName)
		{
			if (String.IsNullOrEmpty(serviceName))
				throw new ArgumentNullException("serviceName");

			ServiceController service = this.GetWindowsServiceController(serviceName);

			if (service != null)
			{
				try
				{
					// A service already stopped or stopping gets no second Stop request, so a
					// StopPending service is reported as ServiceIsStopped at once without waiting.
					if ((service.Status != ServiceControllerStatus.Stopped) &&
						(service.Status != ServiceControllerStatus.StopPending))
					{
						service.Stop();

						// Blocks for up to three minutes; if the service has not reached Stopped
						// by then, the TimeoutException is caught below.
						service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(3));
					}

					return ServiceStatusResult.ServiceIsStopped;
				}
				catch (System.ServiceProcess.TimeoutException)
				{
					// Reports whatever state the service was in when the wait gave up, so one
					// still in StopPending yields ServiceIsStopping.
					switch (service.Status)
					{
						case ServiceControllerStatus.Running:
							return ServiceStatusResult.ServiceIsStarted;
						case ServiceControllerStatus.StartPending:
							return ServiceStatusResult.ServiceIsStarting;
						case ServiceControllerStatus.StopPending:
							return ServiceStatusResult.ServiceIsStopping;
						case ServiceControllerStatus.Stopped:
							return ServiceStatusResult.ServiceIsStopped;
						// Paused, PausePending and ContinuePending all land here as StatusUnknown.
						default:
							return ServiceStatusResult.StatusUnknown;
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine(DateTime.Now.ToString() + " - Fehler beim Stoppen des Dienstes: " + e.Message);
					return ServiceStatusResult.StatusUnknown;
				}
				finally
				{
					// Runs on every return path, including returns from the catch blocks, which
					// read Status before the controller is disposed.
					service.Dispose();
				}
			}
			else
			{
				return ServiceStatusResult.ServiceIsNotInstalled;
			}
		}

		public ServiceStatusResult GetWindowsServiceStatus(String serviceName)
		{
			if (String.IsNullOrEmpty(serviceName))
				throw new ArgumentNullException("serviceName");

			ServiceController service = GetWindowsServiceController(serviceName);

			if (service != null)
			{
				try
				{
					// No waiting here: pending states are reported exactly as they stand.
					switch (service.Status)
					{
						case ServiceControllerStatus.Running:
							return ServiceStatusResult.ServiceIsStarted;
						case ServiceControllerStatus.StartPending:
							return ServiceStatusResult.ServiceIsStarting;
						case ServiceControllerStatus.StopPending:
							return ServiceStatusResult.ServiceIsStopping;
						case ServiceControllerStatus.Stopped:
							return ServiceStatusResult.ServiceIsStopped;
						default:
							return ServiceStatusResult.StatusUnknown;
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine(DateTime.Now.ToString() + " - Fehler beim Ermitteln des Dienststatus': " + e.Message);
					return ServiceStatusResult.StatusUnknown;
				}
				finally
				{
					service.Dispose();
				}
			}
			else
			{
				Trace.WriteLine(DateTime.Now.ToString() + " - Warnung: Dienst ist nicht installiert");
				return ServiceStatusResult.ServiceIsNotInstalled;
			}
		}

		public ServiceStatusResult StartWindowsService(String serviceName)
		{
			if (String.IsNullOrEmpty(serviceName))
				throw new ArgumentNullException("serviceName");

			ServiceController service = this.GetWindowsServiceController(serviceName);

			if (service != null)
			{
				try
				{
					// A service that is running or already starting is left alone and reported as
					// ServiceIsStarted.
					if ((service.Status != ServiceControllerStatus.Running) &&
						(service.Status != ServiceControllerStatus.StartPending))
					{
						// A stopping service is first allowed to reach Stopped before Start is
						// sent; if that wait times out, Start is never called and the timeout
						// handler reports the current state.
						if (service.Status == ServiceControllerStatus.StopPending)
						{
							service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(3));
						}

						service.Start();

						// With the same three-minute limit, a service stuck in StartPending ends
						// in the timeout handler and yields ServiceIsStarting.
						service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(3));
					}

					return ServiceStatusResult.ServiceIsStarted;
				}
				catch (System.ServiceProcess.TimeoutException e)
				{
					Trace.WriteLine(DateTime.Now.ToString() + " - Fehler beim Starten des Dienstes (timeout): " + e.Message);

					switch (service.Status)
					{
						case ServiceControllerStatus.Running:
							return ServiceStatusResult.ServiceIsStarted;
						case ServiceControllerStatus.StartPending:
							return ServiceStatusResult.ServiceIsStarting;
						case ServiceControllerStatus.StopPending:
							return ServiceStatusResult.ServiceIsStopping;
						case ServiceControllerStatus.Stopped:
							return ServiceStatusResult.ServiceIsStopped;
						default:
							return ServiceStatusResult.StatusUnknown;
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine(DateTime.Now.ToString() + " - Fehler beim Starten des Dienstes: " + e.Message);
					return ServiceStatusResult.StatusUnknown;
				}
				finally
				{
					service.Dispose();
				}
			}
			else
			{
				Trace.WriteLine(DateTime.Now.ToString() + " - Warnung: Dienst ist nicht installiert");
				return ServiceStatusResult.ServiceIsNotInstalled;
			}
		}
	}
}
