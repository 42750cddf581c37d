using System;
using System.Collections.Generic;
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
			foreach (string file in new[] { "ActivationWizardDotNetTrial.Settings.xml", "pgd.conf", "services.table" })
				File.Delete(Path.Combine(Folder, file));
			if (Directory.Exists(Path.Combine(Folder, "Logs")))
				Directory.Delete(Path.Combine(Folder, "Logs"), true);
			if (_host == null)
			{
				AppDomain domain = AppDomain.CreateDomain("wizard", null, new AppDomainSetup { ApplicationBase = Folder });
				domain.ExecuteAssembly(typeof(WizardHost).Assembly.Location);
				_host = (WizardHost)domain.CreateInstanceAndUnwrap(typeof(WizardHost).Assembly.FullName, typeof(WizardHost).FullName);
			}
			return (T)_host.Invoke(action);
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

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Runs the action in this domain with the settings made anew.
		/// </summary>
		public object Invoke(Delegate action)
		{
			typeof(Singleton<ProjectSettings>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Failures.Clear();
			// A window that an earlier run left behind (Mono keeps one closed during its Load)
			// is not this run's.
			_earlierForms.Clear();
			foreach (Form form in Application.OpenForms)
				_earlierForms.Add(form);
			try
			{
				object result = action.DynamicInvoke();
				if (Failures.Count > 0)
					throw new InvalidOperationException(string.Join(Environment.NewLine, Failures));
				return result;
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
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
								form.BeginInvoke((Action)form.Close);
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
					}
				}
			}) { IsBackground = true };
			thread.Start();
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
			button.BeginInvoke((Action)button.PerformClick);
			return true;
		}

		/// <summary>
		/// Closes the form once it is the only window left open.
		/// </summary>
		public static bool Closed(Form form)
		{
			if (OpenForms().Length > 1)
				return false;
			form.BeginInvoke((Action)form.Close);
			return true;
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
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
		/// program.
		/// </summary>
		public static void Main()
		{
		}
	}
}
