// Stands in for Windows' service control manager where that is not to be had. Its services are the
// files in the folder that the environment variable SERVICES_DIR names: a file's name is the
// service's name, its text the name of its status. With no such folder, no service is installed.
using System;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4
	}

	public class TimeoutException : Exception
	{
		public TimeoutException(String message) : base(message)
		{
		}
	}

	public class ServiceController : IDisposable
	{
		private String path;

		private ServiceController(String path)
		{
			this.path = path;
		}

		public String ServiceName
		{
			get { return Path.GetFileName(this.path); }
		}

		public ServiceControllerStatus Status
		{
			get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(this.path).Trim()); }
		}

		public static ServiceController[] GetServices()
		{
			String folder = Environment.GetEnvironmentVariable("SERVICES_DIR");

			if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				return new ServiceController[0];

			return Array.ConvertAll(Directory.GetFiles(folder), file => new ServiceController(file));
		}

		public void Start()
		{
			if (this.Status != ServiceControllerStatus.Stopped)
				throw new InvalidOperationException("Service " + this.ServiceName + " is not stopped.");

			File.WriteAllText(this.path, "Running");
		}

		public void Stop()
		{
			File.WriteAllText(this.path, "Stopped");
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;

			while (this.Status != desiredStatus)
			{
				if (DateTime.UtcNow >= end)
					throw new TimeoutException("Service " + this.ServiceName + " did not reach " + desiredStatus + " in time.");

				Thread.Sleep(250);
			}
		}

		public void Dispose()
		{
		}
	}
}
