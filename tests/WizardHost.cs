using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Neurotec.Tests
{
	/// <summary>
	/// Runs wizard code as the wizard's own exe would: in an application domain of its own, whose
	/// entry assembly (this test program) lies beside the wizard's files. Each run starts with no
	/// settings, logs, pgd.conf or installed services.
	/// </summary>
	public sealed class WizardHost : MarshalByRefObject
	{
		public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// The wizard's own Program class, which is internal.
		/// </summary>
		public static readonly Type ProgramType = typeof(Neurotec.LicenseCommon.Utilities).Assembly.GetType("Neurotec.ActivationWizardDotNetTrial.Program");

		public static T Run<T>(Func<T> action)
		{
			return Run(Folder, action);
		}

		/// <summary>
		/// Runs from a copy of the install in a new folder, without the named file.
		/// </summary>
		public static T RunWithout<T>(string missingFile, Func<T> action)
		{
			string folder = Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(Folder))
			{
				if (Path.GetFileName(file) != missingFile)
					File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
			}
			try
			{
				return Run(folder, action);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		private static T Run<T>(string folder, Func<T> action)
		{
			foreach (string file in new[] { "ActivationWizardDotNetTrial.Settings.xml", "pgd.conf", "services.table" })
				File.Delete(Path.Combine(folder, file));
			if (Directory.Exists(Path.Combine(folder, "Logs")))
				Directory.Delete(Path.Combine(folder, "Logs"), true);
			string previousDirectory = Environment.CurrentDirectory;
			Environment.CurrentDirectory = folder;
			AppDomain domain = AppDomain.CreateDomain("wizard", null, new AppDomainSetup { ApplicationBase = folder });
			try
			{
				domain.ExecuteAssembly(Path.Combine(folder, Path.GetFileName(typeof(WizardHost).Assembly.Location)));
				WizardHost host = (WizardHost)domain.CreateInstanceAndUnwrap(typeof(WizardHost).Assembly.FullName, typeof(WizardHost).FullName);
				return (T)host.Invoke(action);
			}
			finally
			{
				Environment.CurrentDirectory = previousDirectory;
				AppDomain.Unload(domain);
			}
		}

		public object Invoke(Delegate action)
		{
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
		/// done, every window is closed and the run reports it.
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
						foreach (Form form in OpenForms())
							form.BeginInvoke((Action)form.Close);
						return;
					}
					foreach (Form form in OpenForms())
					{
						if (form.IsHandleCreated && (bool)form.Invoke(steps[step], form))
						{
							step++;
							break;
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

		private static Form[] OpenForms()
		{
			List<Form> forms = new List<Form>();
			try
			{
				foreach (Form form in Application.OpenForms)
					forms.Insert(0, form);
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
			if (Application.OpenForms.Count > 1)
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
