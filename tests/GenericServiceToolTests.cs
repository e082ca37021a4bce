/*
 * Tests GenericServiceTool against the file-backed ServiceController. Each test gets a new
 * temporary folder, and SERVICES_DIR is pointed at it. The test writes one file per service, named
 * for the service, whose text is its status name. It then calls the tool and reads the file back
 * to see what the tool wrote.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace WelsaBex
{
	// One class, since SERVICES_DIR belongs to the process and xunit runs classes side by side.
	public class GenericServiceToolTests : IDisposable
	{
		/// <summary>
		/// xunit builds a new instance for each test, so each test gets its own random folder and
		/// tool.
		/// </summary>
		private String folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private GenericServiceTool tool = new GenericServiceTool();

		public GenericServiceToolTests()
		{
			Directory.CreateDirectory(this.folder);
			// GetServices reads this variable on every call, so a service appears as soon as its
			// file is written.
			Environment.SetEnvironmentVariable("SERVICES_DIR", this.folder);
		}

		public void Dispose()
		{
			// A recursive delete also removes the service files the test wrote.
			Directory.Delete(this.folder, true);
		}

		private void SetStatus(String name, String status)
		{
			File.WriteAllText(Path.Combine(this.folder, name), status);
		}

		private String ReadStatus(String name)
		{
			// Trim matches how Status parses the file's text.
			return File.ReadAllText(Path.Combine(this.folder, name)).Trim();
		}

		[Fact]
		public void StatusMapsEachStateAndAnUnknownName()
		{
			// Each file's text must be a ServiceControllerStatus name, or reading Status throws.
			this.SetStatus("Running", "Running");
			this.SetStatus("StartPending", "StartPending");
			this.SetStatus("StopPending", "StopPending");
			this.SetStatus("Stopped", "Stopped");

			Assert.Equal(ServiceStatusResult.ServiceIsStarted, this.tool.GetWindowsServiceStatus("Running"));
			Assert.Equal(ServiceStatusResult.ServiceIsStarting, this.tool.GetWindowsServiceStatus("StartPending"));
			Assert.Equal(ServiceStatusResult.ServiceIsStopping, this.tool.GetWindowsServiceStatus("StopPending"));
			Assert.Equal(ServiceStatusResult.ServiceIsStopped, this.tool.GetWindowsServiceStatus("Stopped"));
			// No file is named Missing, so it counts as not installed.
			Assert.Equal(ServiceStatusResult.ServiceIsNotInstalled, this.tool.GetWindowsServiceStatus("Missing"));
		}

		[Fact]
		public void StartRunsAStoppedService()
		{
			this.SetStatus("MyService", "Stopped");

			Assert.Equal(ServiceStatusResult.ServiceIsStarted, this.tool.StartWindowsService("MyService"));
			Assert.Equal("Running", this.ReadStatus("MyService"));
		}

		[Fact]
		public void StartWaitsForAPendingStopToFinish()
		{
			this.SetStatus("MyService", "StopPending");
			// After 500 ms the status turns Stopped. Until then Start would throw, so the tool
			// must wait instead of calling it at once.
			Thread stopper = new Thread(() => { Thread.Sleep(500); this.SetStatus("MyService", "Stopped"); });
			stopper.Start();

			Assert.Equal(ServiceStatusResult.ServiceIsStarted, this.tool.StartWindowsService("MyService"));
			// Joining makes sure the background write has ended before the file is read and the
			// folder deleted.
			stopper.Join();
			Assert.Equal("Running", this.ReadStatus("MyService"));
		}

		[Fact]
		public void StopStopsARunningService()
		{
			this.SetStatus("MyService", "Running");

			Assert.Equal(ServiceStatusResult.ServiceIsStopped, this.tool.StopWindowsService("MyService"));
			Assert.Equal("Stopped", this.ReadStatus("MyService"));
		}

		[Fact]
		public void NamesMatchWithoutRegardToLetterCase()
		{
			this.SetStatus("MyService", "Running");

			Assert.Equal(ServiceStatusResult.ServiceIsStarted, this.tool.GetWindowsServiceStatus("myservice"));
		}

		[Fact]
		public void EmptyNameThrows()
		{
			// An empty name is expected to throw ArgumentNullException too, not only null.
			Assert.Throws<ArgumentNullException>(() => this.tool.GetWindowsServiceStatus(""));
			Assert.Throws<ArgumentNullException>(() => this.tool.StartWindowsService(""));
			Assert.Throws<ArgumentNullException>(() => this.tool.StopWindowsService(null));
		}
	}
}
