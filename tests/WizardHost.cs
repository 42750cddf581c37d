using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Neurotec.LicenseCommon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Neurotec.Tests
{
	/// <summary>
	/// Runs wizard code as the wizard's own exe would: in an application domain whose entry
	/// assembly (this test program) lies beside the wizard's files. Each run starts with no
	/// settings, logs, pgd.conf or installed services.
	/// </summary>
	public sealed class WizardHost : MarshalByRefObject
	{
		public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// The wizard's own Program class, which is internal.
		/// </summary>
		public static readonly Type ProgramType = typeof(Neurotec.LicenseCommon.Utilities).Assembly.GetType("Neurotec.ActivationWizardDotNetTrial.Program");

		/// <summary>
		/// The host in the wizard's domain. One domain serves every run: Mono's Windows Forms
		/// does not survive a second domain well.
		/// </summary>
		private static WizardHost _host;

		public static T Run<T>(Func<T> action)
		{
			return (T)Run(action, null);
		}

		/// <summary>
		/// Runs the action with an argument, since the action itself crosses to the wizard's
		/// domain and so may capture nothing.
		/// </summary>
		public static T Run<TArgument, T>(TArgument argument, Func<TArgument, T> action)
		{
			return (T)Run(action, argument);
		}

		private static void Clean()
		{
			foreach (string file in new[] { "ActivationWizardDotNetTrial.Settings.xml", "pgd.conf", "services.table" })
				File.Delete(Path.Combine(Folder, file));
			if (Directory.Exists(Path.Combine(Folder, "Logs")))
				Directory.Delete(Path.Combine(Folder, "Logs"), true);
		}

		/// <summary>
		/// Runs this test program as a process of its own with the arguments, which Program.Main
		/// hands on, and gives what it wrote. For what makes application domains itself, which
		/// needs the install's folder as its default domain's.
		/// </summary>
		public static string RunProcess(params string[] arguments)
		{
			Clean();
			ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", typeof(WizardHost).Assembly.Location, string.Join(" ", arguments)))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = Folder,
			};
			using (Process process = Process.Start(start))
			{
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, error.Result);
				return output;
			}
		}

		private static object Run(Delegate action, object argument)
		{
			Clean();
			if (_host == null)
			{
				AppDomain domain = AppDomain.CreateDomain("wizard", null, new AppDomainSetup { ApplicationBase = Folder });
				domain.ExecuteAssembly(typeof(WizardHost).Assembly.Location);
				_host = (WizardHost)domain.CreateInstanceAndUnwrap(typeof(WizardHost).Assembly.FullName, typeof(WizardHost).FullName);
			}
			return _host.Invoke(action, argument);
		}

		/// <summary>
		/// Runs with the named file of the install moved away.
		/// </summary>
		public static T RunWithout<T>(string missingFile, Func<T> action)
		{
			string path = Path.Combine(Folder, missingFile);
			File.Move(path, path + ".away");
			try
			{
				return Run(action);
			}
			finally
			{
				File.Move(path + ".away", path);
			}
		}

		private static readonly System.Collections.Concurrent.BlockingCollection<Action> _runs = StartRunThread();

		private static System.Collections.Concurrent.BlockingCollection<Action> StartRunThread()
		{
			System.Collections.Concurrent.BlockingCollection<Action> runs = new System.Collections.Concurrent.BlockingCollection<Action>();
			Thread thread = new Thread(() =>
			{
				foreach (Action run in runs.GetConsumingEnumerable())
					run();
			}) { IsBackground = true };
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return runs;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Runs the action in this domain with the settings made anew.
		/// </summary>
		public object Invoke(Delegate action, object argument)
		{
			typeof(Singleton<ProjectSettings>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Failures.Clear();
			// A window that an earlier run left behind (Mono keeps one closed during its Load)
			// is not this run's.
			_earlierForms.Clear();
			foreach (Form form in Application.OpenForms)
				_earlierForms.Add(form);
			// Every run has the same thread: Mono's Windows Forms posts its background workers'
			// results to the first thread that showed a window.
			object result = null;
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				_runs.Add(() =>
				{
					try
					{
						result = action.Method.GetParameters().Length == 0 ? action.DynamicInvoke() : action.DynamicInvoke(argument);
					}
					catch (TargetInvocationException e)
					{
						error = e.InnerException;
					}
					done.Set();
				});
				done.WaitOne();
			}
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			if (Failures.Count > 0)
				throw new InvalidOperationException(string.Join(Environment.NewLine, Failures));
			return result;
		}

		public static string ReadFile(string name)
		{
			return File.ReadAllText(Path.Combine(Folder, name));
		}

		#region Answering the wizard's windows

		/// <summary>
		/// Answers the wizard's windows from a thread of its own while the calling thread runs
		/// them. Each step is offered every visible window, on that window's thread, until it
		/// takes one (returns true); then the next step is. After a minute without all steps
		/// done, the windows are closed and the run reports it.
		/// </summary>
		public static void Answer(params Func<Form, bool>[] steps)
		{
			Thread thread = new Thread(() =>
			{
				DateTime deadline = DateTime.Now.AddMinutes(1);
				int step = 0;
				while (step < steps.Length)
				{
					Thread.Sleep(200);
					if (DateTime.Now > deadline)
					{
						List<string> open = new List<string>();
						foreach (Form form in OpenForms())
							open.Add(string.Format("{0} '{1}' {2}", form.GetType().Name, form.Text, MessageText(form)));
						Failures.Add(string.Format("step {0} of {1} took none of these windows: {2}", step + 1, steps.Length, string.Join("; ", open)));
						// Closing one window may open another (a message), so until none is left.
						while (OpenForms().Length > 0)
						{
							foreach (Form form in OpenForms())
								Later(form, form.Close);
							Thread.Sleep(200);
						}
						return;
					}
					foreach (Form form in OpenForms())
					{
						try
						{
							if (!form.IsDisposed && form.IsHandleCreated && (bool)form.Invoke(steps[step], form))
							{
								step++;
								break;
							}
						}
						catch (ObjectDisposedException)
						{
							// Closed while offered; the next round offers what is left.
						}
						catch (Exception e)
						{
							Failures.Add(string.Format("step {0} of {1} failed: {2}", step + 1, steps.Length, e));
							deadline = DateTime.MinValue;
						}
					}
				}
			}) { IsBackground = true };
			thread.Start();
		}

		private static bool _catchesUnhandled;

		/// <summary>
		/// Shows and logs uncaught exceptions as the wizard's Main has them, once for the domain.
		/// </summary>
		public static void CatchUnhandled()
		{
			if (!_catchesUnhandled)
				new Neurotec.ExceptionHandling.UnhandledException();
			_catchesUnhandled = true;
		}

		/// <summary>
		/// What Answer could not do, for the test to report.
		/// </summary>
		public static readonly List<string> Failures = new List<string>();

		private static readonly List<Form> _earlierForms = new List<Form>();

		/// <summary>
		/// This run's windows, newest first.
		/// </summary>
		private static Form[] OpenForms()
		{
			List<Form> forms = new List<Form>();
			try
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!_earlierForms.Contains(form))
						forms.Insert(0, form);
				}
			}
			catch (InvalidOperationException)
			{
				// The collection changed while it was read; the next round reads it again.
			}
			return forms.ToArray();
		}

		/// <summary>
		/// The text of a message box, or null for any other window.
		/// </summary>
		public static string MessageText(Form form)
		{
			FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return field == null ? null : (string)field.GetValue(form);
		}

		public static bool Click(Control parent, string text)
		{
			foreach (Control control in parent.Controls)
			{
				if (control is Button && control.Text.Replace("&", "") == text)
				{
					return Clicked((Button)control);
				}
				if (Click(control, text))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Clicks once the current step is answered, so that a window the click opens is left to
		/// the next step.
		/// </summary>
		public static bool Clicked(Button button)
		{
			return Later(button, button.PerformClick);
		}

		/// <summary>
		/// Closes the form once it is the only window left open.
		/// </summary>
		public static bool Closed(Form form)
		{
			if (OpenForms().Length > 1)
				return false;
			return Later(form, form.Close);
		}

		/// <summary>
		/// Does the action on the control's thread once the current step is answered, unless the
		/// control is gone by then.
		/// </summary>
		public static bool Later(Control control, Action action)
		{
			control.BeginInvoke((Action)(() =>
			{
				if (!control.IsDisposed)
					action();
			}));
			return true;
		}

		/// <summary>
		/// A private field of the owner's class or of a class it derives from.
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		public static object CallPrivate(Type type, string name, params object[] args)
		{
			return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(null, args);
		}

		#endregion
	}

	public static class Program
	{
		/// <summary>
		/// The entry point that WizardHost runs, so that the wizard finds its install beside this
		/// program: with no arguments in its domain, with a report test's arguments or a library
		/// to inspect as a process.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			if (args.Length == 2)
				Console.Write(DiagnosticsTests.Generate(args[0], int.Parse(args[1])));
			if (args.Length == 1)
				Console.Write(NDllOperations.GetInfoFunctionExists(Path.Combine(WizardHost.Folder, args[0]), NDllType.Managed));
		}
	}
}
