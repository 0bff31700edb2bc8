/*
 * Wraps a single static SavingForm progress window so other code can show, step, rename and close
 * it. Each public member passes the actual form work to ToolboxApplication.DoInvoke as a delegate,
 * and the Invoked methods perform the form calls. Show creates a form only when the root form is
 * visible and no form exists yet.
 */
using System;

namespace RtuAdmin.App.Views
{
	public class SavingFormInstance
	{
		private delegate void StringIntDelegate(string str, int i);

		private delegate void StringDelegate(string str);

		private delegate void VoidDelegate();

		private static SavingForm _saver;

		public static string RtuName
		{
			set
			{
				if (_saver != null)
				{
					var method = new StringDelegate(_saver.SetRtuName);
					object[] args = new object[] {value};

					ToolboxApplication.DoInvoke(method, args);
				}
			}
		}

		public static void Close()
		{
			var method = new VoidDelegate(InvokedClose);
			if (_saver != null)
			{
// ReSharper disable once RedundantCast
				ToolboxApplication.DoInvoke((Delegate) method);
			}
		}

		public static void InvokedClose()
		{
			if (_saver != null)
			{
				_saver.Close();
				// Disposing the form and clearing the field lets a later Show create a new form.
				_saver.Dispose();
				_saver = null;
			}
		}

		public static void InvokedStep()
		{
			if (_saver != null)
			{
				_saver.Step();
			}
		}

		public static void Show(string projectName, int numRtus)
		{
			var method = new StringIntDelegate(InvokedShow);
			object[] args = new object[] {projectName, numRtus};
			if (ToolboxApplication.RootForm.Visible && _saver == null)
			{
				_saver = new SavingForm(projectName, numRtus);
// ReSharper disable once RedundantCast
				ToolboxApplication.DoInvoke((Delegate) method, args);
			}
			// If there is still no form, this waits at most 20 × 200 ms = 4 s before returning; if
			// a form exists, it returns at once.
			for (var i = 0; _saver == null && i < 20; i++)
			{
				System.Threading.Thread.Sleep(200);
			}
		}

		public static void Step()
		{
			if (_saver != null)
			{
				var method = new VoidDelegate(InvokedStep);

// ReSharper disable once RedundantCast
				ToolboxApplication.DoInvoke((Delegate) method);
			}
		}

		private static void InvokedShow(string projectName, int numRtus)
		{
			if (_saver != null)
			{
				_saver.Show(ToolboxApplication.RootForm);
			}
		}
	}
}
