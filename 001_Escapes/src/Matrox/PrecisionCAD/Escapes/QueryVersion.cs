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
    /// Escape that asks the driver for its signature and version.
    /// </summary>
    public const int ESCAPE_QUERYVERSION    = 0x1001;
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

    /// <summary>
    /// Asks the display's driver for its version; when it does not answer, Signature stays 0.
    /// </summary>
    public unsafe QueryVersion(Escape poEscape) {
      mpoEscape = poEscape;
      mpoIn = (QueryVersionIn*)Module.@new((uint)sizeof(QueryVersionIn));
      mpoOut = (QueryVersionOut*)Module.@new((uint)sizeof(QueryVersionOut));
      mpoIn->EscapeVersion = ESCAPEVERSION_CURRENT;
      *mpoOut = new QueryVersionOut();
      mpoEscape.Send(ESCAPE_QUERYVERSION, sizeof(QueryVersionIn), mpoIn, sizeof(QueryVersionOut), mpoOut);
    }

    /// <summary>
    /// Frees the native escape buffers.
    /// </summary>
    unsafe ~QueryVersion() {
      Module.delete(mpoIn);
      Module.delete(mpoOut);
    }

    #endregion
	}
}
