/*
 * A command-line entry point that passes status, start or stop for one named service to
 * GenericServiceTool and prints the result.
 */
using System;

namespace WelsaBex
{
	public static class Program
	{
		public static int Main(String[] args)
		{
			GenericServiceTool tool = new GenericServiceTool();
			// Exactly two arguments are required; otherwise command stays null and the usage
			// branch returns 1.
			String command = args.Length == 2 ? args[0] : null;

			if (command == "status")
				Console.WriteLine(tool.GetWindowsServiceStatus(args[1]));
			else if (command == "start")
				Console.WriteLine(tool.StartWindowsService(args[1]));
			else if (command == "stop")
				Console.WriteLine(tool.StopWindowsService(args[1]));
			else
			{
				Console.WriteLine("usage: Example.exe status|start|stop NAME");
				return 1;
			}

			return 0;
		}
	}
}
