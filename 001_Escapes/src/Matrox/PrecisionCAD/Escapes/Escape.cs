using System;
using System.Runtime.InteropServices;

namespace Matrox.PrecisionCAD.Escapes {
  public class Escape {
    #region Properties

    /// <summary>
    /// Name of the display.
    /// </summary>
    public string DisplayName { get { return mpsDisplay; } }

    #endregion

    #region Constructors

    /// <summary>
    /// Escapes go to the display of this name, for example "\\.\DISPLAY1".
    /// </summary>
    public Escape(string display) {
      mpsDisplay = display;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Opens a DC for the display, sends one escape to its driver and deletes the DC.
    /// </summary>
    /// <param name="piEscape">IN : Escape request.</param>
    /// <param name="piInSize">IN : Size of the input buffer.</param>
    /// <param name="ppvoIn">IN : Input buffer.</param>
    /// <param name="piOutSize">IN : Size of the output buffer.</param>
    /// <param name="ppvoOut">OUT : Output buffer, filled by the driver.</param>
    /// <returns>ExtEscape's result, greater than zero if successful; zero when the display has no DC.</returns>
    internal unsafe int Send(int piEscape, int piInSize, void* ppvoIn, int piOutSize, void* ppvoOut) {
      IntPtr psDisplay = Marshal.StringToHGlobalAnsi(mpsDisplay);
      IntPtr hdc = Module.CreateDCA((sbyte*)psDisplay, null, null, IntPtr.Zero);
      Marshal.FreeHGlobal(psDisplay);
      if (hdc == IntPtr.Zero) {
        return 0;
      }
      int iResult = Module.ExtEscape(hdc, piEscape, piInSize, (IntPtr)ppvoIn, piOutSize, (IntPtr)ppvoOut);
      Module.DeleteDC(hdc);
      return iResult;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Shared by all instances, holds the loaded extension module handle.
    /// </summary>
    private static IntPtr m_hmodExtHandler;

    /// <summary>
    /// Display name passed through as DisplayName.
    /// </summary>
    string mpsDisplay;

    #endregion
  }//end class
} //end namespace
