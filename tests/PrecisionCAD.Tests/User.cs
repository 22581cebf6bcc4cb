using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Matrox.Controls;
using Matrox.PrecisionCAD;
using Xunit;

// The setup program keeps its state in statics, as one run of it in one process would.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrecisionCAD.Tests
{
	/// <summary>
	/// Plays a user of the setup program on the stand-in machine of stubs/machine.sh: runs
	/// EntryPoint.Main and, from a timer in its message loop, takes one step at a time. A step
	/// returns false until it can act, and true once it has.
	/// </summary>
	internal static class User
	{
		public static readonly string Machine = Path.Combine(Path.GetTempPath(), "precisioncad-tests");
		public static readonly string AutoCAD = Machine + "/Program Files/AutoCAD 2002";
		public static readonly string PowerDesk = Machine + "/Program Files/Matrox/PowerDesk8";
		public const string ProductKey = @"Software\AutoDesk\AutoCAD\R15.0\ACAD-1:409";

		/// <summary>
		/// The built setup program, with the driver file beside it.
		/// </summary>
		public static readonly string Setup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrecisionCADSetup.exe");

		[DllImport("__Internal")]
		private static extern int mono_runtime_set_main_args(int argc, string[] argv);

		static User()
		{
			// Mono reads the registry's folder at its first use.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Machine + "/registry");
			// The setup looks for its driver file beside argv[0], which here is the test host:
			// start it as the setup program itself.
			mono_runtime_set_main_args(1, new string[] { Setup });
		}

		/// <summary>
		/// Lays out the stand-in machine anew, for a new run of the setup program.
		/// </summary>
		public static void NewMachine()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "stubs/machine.sh")))
			{
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			}
			ProcessStartInfo script = new ProcessStartInfo("sh", "\"" + root + "/stubs/machine.sh\" \"" + Machine + "\"");
			script.UseShellExecute = false;
			script.RedirectStandardOutput = true;
			Process process = Process.Start(script);
			process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
			EntryPoint.Reboot = false;
		}

		/// <summary>
		/// Runs the setup program with these arguments through the steps. Fails when a step
		/// fails, or when the steps are not all taken or the program still runs after 30 s.
		/// </summary>
		public static void Run(string[] args, params Func<bool>[] steps)
		{
			int taken = 0;
			ExceptionDispatchInfo failure = null;
			DateTime deadline = DateTime.Now.AddSeconds(30);
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				if (failure != null)
				{
					// Unwinds the program, closing the newest form, box or dialog at each tick.
					if (Application.OpenForms.Count > 0)
					{
						Application.OpenForms[Application.OpenForms.Count - 1].Close();
					}
					return;
				}
				try
				{
					if (taken < steps.Length && steps[taken]())
					{
						taken++;
					}
					else if (DateTime.Now > deadline)
					{
						throw new TimeoutException("Still running at step " + taken);
					}
				}
				catch (Exception ex)
				{
					failure = ExceptionDispatchInfo.Capture(ex);
				}
			};
			timer.Start();
			EntryPoint.Main(args);
			timer.Dispose();
			if (failure != null)
			{
				failure.Throw();
			}
			Assert.Equal(steps.Length, taken);
		}

		/// <summary>
		/// Runs the install wizard through, with a look at the Location and Installation pages.
		/// </summary>
		public static void Install(Action<Form> onLocation, Action<Form> onInstallation)
		{
			Run(new string[0],
				Click("FormWizard", "ImageLinkNext"),
				Page("Location", onLocation),
				Click("FormWizard", "ImageLinkNext"),
				Page("Installation", onInstallation),
				Click("FormWizard", "ImageLinkNext"),
				Page("Finish", null),
				Click("FormWizard", "ImageLinkCancel"));
		}

		/// <summary>
		/// The newest open form of this type, or null.
		/// </summary>
		public static Form Open(string type)
		{
			for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
			{
				if (Application.OpenForms[i].GetType().Name == type && Application.OpenForms[i].Visible)
				{
					return Application.OpenForms[i];
				}
			}
			return null;
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Looks at the form once it is open and no box stands over it.
		/// </summary>
		public static Func<bool> Check(string form, Action<Form> check)
		{
			return delegate
			{
				Form open = Open(form);
				if (open == null || Open("MessageBoxForm") != null || Open("DialogForm") != null)
				{
					return false;
				}
				if (check != null)
				{
					check(open);
				}
				return true;
			};
		}

		/// <summary>
		/// Looks at the wizard once it shows the page of this title.
		/// </summary>
		public static Func<bool> Page(string title, Action<Form> check)
		{
			return Check("FormWizard", delegate(Form wizard)
			{
				Assert.Equal(title, Find<Label>(wizard, "LabelTitle").Text);
				if (check != null)
				{
					check(wizard);
				}
			});
		}

		/// <summary>
		/// Clicks the named link, from the message loop, so that a box it opens can be answered.
		/// </summary>
		public static Func<bool> Click(string form, string link)
		{
			return Check(form, delegate(Form open)
			{
				open.BeginInvoke(new MethodInvoker(Find<ImageLink>(open, link).PerformClick));
			});
		}

		/// <summary>
		/// Answers the message box, which must say the string of this name, with this button.
		/// </summary>
		public static Func<bool> Answer(string message, string button)
		{
			return delegate
			{
				Form box = Open("MessageBoxForm");
				if (box == null)
				{
					return false;
				}
				// Mono's message box draws its text itself and keeps it in this field.
				FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.Equal(EntryPoint.StringManager.GetString(message), text.GetValue(box));
				foreach (Control control in box.Controls)
				{
					if (control.Text == button)
					{
						box.BeginInvoke(new MethodInvoker(((Button)control).PerformClick));
						return true;
					}
				}
				throw new InvalidOperationException("No button " + button);
			};
		}

		/// <summary>
		/// Types this file's path into the open file dialog and opens it.
		/// </summary>
		public static Func<bool> Choose(string file)
		{
			return delegate
			{
				Form dialog = Open("DialogForm");
				if (dialog == null)
				{
					return false;
				}
				foreach (Control control in dialog.Controls)
				{
					if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
					{
						control.Text = file;
					}
				}
				foreach (Control control in dialog.Controls)
				{
					if (control.Text == "Open")
					{
						dialog.BeginInvoke(new MethodInvoker(((Button)control).PerformClick));
					}
				}
				return true;
			};
		}
	}
}
