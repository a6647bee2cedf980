using System;
using System.Threading;
using System.IO;
using System.Diagnostics;
using qualelia.Logging;

internal class FileRegistry
{
	string m_procName;
	string m_args;

	public FileRegistry(string scriptWithArgs)
	{
		int pos = 0;
		string exec = "", args = "";
		m_procName = "";
		m_args = "";

		if (scriptWithArgs.Length != 0)
		{
			scriptWithArgs = scriptWithArgs.Trim();

			// check if the path contains spaces (has been quoted)
			if (scriptWithArgs.StartsWith("\""))
			{
				// path with spaces => everything up to the next quote is the path
				pos = scriptWithArgs.IndexOf('"', 1); 
				if (pos > 0)
				{
					exec = scriptWithArgs.Substring(1, pos-1);
					args = scriptWithArgs.Remove(0, pos+1);
				}
			}
			else
			{
				// no spaces => everything up to the next space is the path
				pos = scriptWithArgs.IndexOf(' ', 0);
				if (pos > 0)
				{
					exec = scriptWithArgs.Substring(0, pos);
					args = scriptWithArgs.Remove(0, pos);
				}
				else
				{
					exec = scriptWithArgs;
				}
			}
			m_procName = exec;

			// create the arguments by replacing all %f, %g and %h with {0}, {1} and {2} so we can create the parameters when needed
			string argmask = args.Trim();
			argmask = argmask.Replace("%F", "%f");
			argmask = argmask.Replace("\"%f\"", "%f");
			argmask = argmask.Replace("%f", "\"{0}\"");
			argmask = argmask.Replace("%G", "%g");
			argmask = argmask.Replace("\"%g\"", "%g");
			argmask = argmask.Replace("%g", "\"{1}\"");
			argmask = argmask.Replace("%H", "%h");
			argmask = argmask.Replace("\"%h\"", "%h");
			argmask = argmask.Replace("%h", "\"{2}\"");
			m_args = argmask;
		}
	}

	public void Run(String file)
	{
		if (m_procName == string.Empty)
			return;

		ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(DoExecute), file);
	}

	void DoExecute(object state)
	{
		string filepath, args;
		Exception err = null;

		try
		{
			filepath = state as string;
			string filename = Path.GetFileName(filepath);
			string basename = Path.GetFileNameWithoutExtension(filepath);

			args = String.Format(m_args, filepath, filename, basename);
			Process proc = null;
			try
			{
				proc = Process.Start(m_procName, args);
				proc.Close();
			}
			catch (Exception ex)
			{
				qualeliaLogger.Log(Level.Exception,  String.Format("Post-processing \"{0} {1}\" failed with : {2}", m_procName, args, ex.Message));
			}
		}
		catch(Exception ex)
		{
			err = ex;
			qualeliaLogger.DebugFormat("Error executing post-processing command : {0}", err.Message);
		}
	}
}
