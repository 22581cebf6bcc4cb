/*
 * Main chooses a mode from the command line: "/u" or "/uninst" runs the uninstaller form.
 * Otherwise it refuses to continue while the PrecisionCAD key opens under HKEY_LOCAL_MACHINE, and
 * it starts the wizard form only when the driver file sits beside the executable. An exception
 * that propagates out of these steps is shown in an error box with the shared error caption.
 * Message text comes from one static resource manager. GetSetupInstallPath resolves the PowerDesk
 * folder from the registry, with a fixed fallback.
 */
namespace Matrox.PrecisionCAD
{
    using System;
	using System.Windows.Forms;
	using System.Reflection;
	using Microsoft.Win32;
    using System.Resources;
	using System.Runtime;

	using Matrox.PrecisionCAD.Constants;
	using Matrox.PrecisionCAD.Uninstaller;
	using Matrox.PrecisionCAD.Wizard;

    public class EntryPoint
	{
        /// <summary>
        /// Reads localized text from the Matrox.PrecisionCAD.Strings resources embedded in this
        /// assembly. Every message box in Main takes its caption from here.
        /// </summary>
        internal static ResourceManager StringManager = new ResourceManager("Matrox.PrecisionCAD.Strings", 
			  Assembly.GetExecutingAssembly());
		/// <summary>
		/// A process-wide flag that starts false. Its accessors only store and return it.
		/// </summary>
		private static bool mReboot = false;
		public static bool Reboot
		{
			get
			{
				return mReboot;
			}
			set
			{
				mReboot = value;
			}
		}

        /// <summary>
        /// Windows Forms needs the UI thread in a single-threaded apartment for COM-based features
        /// such as the clipboard and common dialogs.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
			try
			{
				if (IsUninstaller(args))
				{
					Application.Run(new FormUninstaller());
				}
				else
				{
					//check if the install was already run without a reboot afterwards;
					//in this situation the registry key still exists
					IntPtr hKey = IntPtr.Zero;
					bool foundKey = false;
					// Only ERROR_SUCCESS counts as found, so any failure to open lets setup go on.
					if (Win32.RegOpenKey(Win32.HKEY_LOCAL_MACHINE, RegistryEntries.PrecisionCADVolatile,ref hKey) == Win32.ERROR_SUCCESS)
					{
						// The handle is only needed to prove that the key exists, so it is closed
						// at once.
						Win32.RegCloseKey(hKey);
						foundKey = true; //we need to reboot before trying again

					}
					if (!foundKey) //try to install after not installed before
					{

						// When the driver file is absent, an error box is shown instead of the
						// wizard, and Main returns.
						if (HeidiDriverIsPresentInPackage())
						{
							Application.Run(new FormWizard());
						}
						else
						{
							string caption = StringManager.GetString("Message.Error.Title");
							string message = StringManager.GetString("Message.Error.MissingFile.Text");
							MessageBox.Show(null, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					else
					{
						string caption = StringManager.GetString("Message.Error.Title");
						string message = StringManager.GetString("Message.Error.RebootBeforeReinstalling.Text");
						MessageBox.Show(null, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			catch(Exception ex)
			{
				// The exception's own message is shown as the text, so it is not localized.
				string caption = StringManager.GetString("Message.Error.Title");
				MessageBox.Show(null, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
        }

		/// <summary>
		/// Each argument is compared exactly and case-sensitively, so "/U" or "-u" do not select
		/// uninstall. An empty array returns false.
		/// </summary>
		private static bool IsUninstaller(string[] args)
		{
			foreach (string arg in args)
			{
				if (arg == "/u" || arg == "/uninst")
				{
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// Returns the stored PowerDesk path when the key and value exist. Otherwise it returns the
        /// system folder with \PowerDesk8 appended, for example C:\Windows\System32\PowerDesk8.
        /// </summary>
        public static string GetSetupInstallPath()
        {
            string szSetupInstallationPath = null;

            RegistryKey rkSetup = Registry.LocalMachine.OpenSubKey(RegistryEntries.PowerDeskPath);

            if(rkSetup != null)
            {
                // The cast throws InvalidCastException if the value exists but is not a string. A
                // missing value yields null, which triggers the fallback.
                szSetupInstallationPath = (string) rkSetup.GetValue(RegistryValues.PowerDeskPath);
                rkSetup.Flush();
                rkSetup.Close();
            }
            
            // setup is being installed, not reinstalled
            if(szSetupInstallationPath == null)
            {
				szSetupInstallationPath = Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                szSetupInstallationPath += @"\PowerDesk8";
            }

            return szSetupInstallationPath;
        }

		private static bool HeidiDriverIsPresentInPackage()
		{
			string szDir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

			// It looks beside the executable, not in the Drv subdirectory.
			return System.IO.File.Exists(szDir + "\\" + FileDirectoryNames.PrecisionCADDriverFilename);
		}
    }
}
