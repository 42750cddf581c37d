using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Neurotec.Gui
{
	/// <summary>
	/// A modal wait dialog shown while a BackgroundWorker runs a long task; it closes when the
	/// task ends.
	/// </summary>
	public class BusyForm : Form
	{
		private readonly Label _lblText;
		private readonly BackgroundWorker _worker;
		private RunWorkerCompletedEventArgs _result;

		private BusyForm(string text, string title, DoWorkEventHandler work, bool reportsProgress)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 80);
			_lblText = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = text };
			Controls.Add(_lblText);

			_worker = new BackgroundWorker { WorkerReportsProgress = reportsProgress };
			_worker.DoWork += work;
			_worker.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e)
			{
				if (e.UserState != null)
				{
					_lblText.Text = string.Format("{0}{1}{2}", text, Environment.NewLine, e.UserState);
				}
			};
			_worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
			{
				_result = e;
				Close();
			};
		}

		public static RunWorkerCompletedEventArgs RunLongTask(string text, DoWorkEventHandler work)
		{
			return RunLongTask(text, Application.ProductName, work, false, null);
		}

		/// <summary>
		/// Runs work with argument and waits for it in the dialog. The result carries what work
		/// set in e.Result; reading Result rethrows an exception that work threw.
		/// </summary>
		public static RunWorkerCompletedEventArgs RunLongTask(string text, string title, DoWorkEventHandler work, bool reportsProgress, object argument)
		{
			using (BusyForm form = new BusyForm(text, title, work, reportsProgress))
			{
				form.Shown += delegate { form._worker.RunWorkerAsync(argument); };
				form.ShowDialog();
				return form._result;
			}
		}
	}
}
