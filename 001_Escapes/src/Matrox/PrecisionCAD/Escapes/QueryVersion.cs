using System;
using System.Collections;

namespace Matrox.PrecisionCAD.Escapes {
	public class QueryVersion 
	{
    /// <summary>
    /// Reads the driver's output buffer; valid only after a successful query fills it.
    /// </summary>
    public unsafe int Version { get { return mpoOut->DriverVersion; } }
    public unsafe int Signature { get { return mpoOut->Signature; } }

    #region Fields

    Escape                        mpoEscape;
    unsafe QueryVersionIn*        mpoIn;
    unsafe QueryVersionOut*       mpoOut;

    /// <summary>
    /// Expected value of the Signature returned by the driver.
    /// </summary>
    public const int MATROXSIG              = 0x1A1A49F8;
    public const int ESCAPEVERSION_CURRENT  = 1;
    /// <summary>
    /// Shared by all instances and not synchronized.
    /// </summary>
    public static Hashtable       poQueriedVersions;

    #endregion

    #region Constructors
        
    /// <summary>
    /// Static Constructor.
    /// </summary>
    static QueryVersion() {
      // Created once, before first use of the class.
      poQueriedVersions  = new Hashtable();
    }

    #endregion
	}
}
