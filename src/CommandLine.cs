using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs a shell command and returns its output.
/// </summary>
public static class CommandLine
{
	#region Public Methods

	/// <summary>
	/// Runs on a background thread, so the callback also runs off Unity's main thread, where Unity
	/// API calls are not allowed.
	/// </summary>
	public static void ExecuteCommandAsync(string command, Action<string> callback = null, ThreadPriority threadPriority = ThreadPriority.AboveNormal)
	{
		var thread      = new Thread
		(
			() =>
			{
				var commandResult = ExecuteCommandSync(command);
				if (callback != null)
				{
					callback(commandResult);
				}
			}
		);

		// A background thread does not keep the process alive when the game quits.
		thread.IsBackground = true;
		thread.Priority     = threadPriority;
		thread.Start();
	}

	public static string ExecuteCommandSync(string command)
	{
		ProcessStartInfo startInfo;
		if (Application.platform == RuntimePlatform.WindowsEditor  ||  Application.platform == RuntimePlatform.WindowsPlayer  ||  Application.platform == RuntimePlatform.WindowsWebPlayer  ||  Application.platform == RuntimePlatform.WP8Player)
		{
			startInfo = new ProcessStartInfo("cmd", "/c " + command);
		}
		else
		{
			// The command goes to bash as one argument, whatever quotes or spaces it holds.
			startInfo = new ProcessStartInfo("bash");
			startInfo.ArgumentList.Add("-c");
			startInfo.ArgumentList.Add(command);
		}

		startInfo.RedirectStandardOutput    = true;
		startInfo.RedirectStandardError     = true;
		startInfo.UseShellExecute           = false;
		startInfo.CreateNoWindow            = true;

		var proc            = new Process();
		proc.StartInfo      = startInfo;
		proc.Start();
		// Both streams are read while the process runs, so large output never fills a pipe and
		// blocks the process before it ends.
		var errorRead       = proc.StandardError.ReadToEndAsync();
		var standardOutput  = proc.StandardOutput.ReadToEnd();
		proc.WaitForExit();

		// Returns stderr if it has any text, else stdout, else the exit code as text.
		var output          = errorRead.Result;

		if (String.IsNullOrEmpty(output))
		{
			output = standardOutput;
		}

		if (String.IsNullOrEmpty(output))
		{
			output = proc.ExitCode.ToString();
		}

		proc.Dispose();
		return output;
	}

	#endregion
}
