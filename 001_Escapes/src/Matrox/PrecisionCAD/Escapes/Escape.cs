using System;

namespace Matrox.PrecisionCAD.Escapes {
  public class Escape {
    #region Properties

    /// <summary>
    /// Name of the display.
    /// </summary>
    public string DisplayName { get { return mpsDisplay; } }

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
