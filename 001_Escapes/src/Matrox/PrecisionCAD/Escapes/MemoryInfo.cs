using System;

namespace Matrox.PrecisionCAD.Escapes {
  /// <summary>
  /// Memory information query, returns amount and type of video memory.
  /// </summary>
  public unsafe class MemoryInfo {
    /// <summary>
    /// Adds local and AGP memory as unsigned so a sum past 2 GB stays positive, then shifts right
    /// by 20 to give megabytes; 96 MB plus 32 MB gives 128.
    /// </summary>
    public int Size { get { return (int)((mpoOut->VideoMem + mpoOut->AGPMem) >> 20); } }

    #region Constructors

    /// <summary>
    /// Asks the display's driver for its memory; when it does not answer, Size is 0.
    /// </summary>
    public MemoryInfo(Escape poEscape) {
      mpoEscape = poEscape;
      mpoIn = (GetMemoryInfoIn*)Module.@new((uint)sizeof(GetMemoryInfoIn));
      mpoOut = (GetMemoryInfoOut*)Module.@new((uint)sizeof(GetMemoryInfoOut));
      mpoIn->EscapeVersion = QueryVersion.ESCAPEVERSION_CURRENT;
      *mpoOut = new GetMemoryInfoOut();
      mpoEscape.Send(ESCAPE_GETMEMORYINFO, sizeof(GetMemoryInfoIn), mpoIn, sizeof(GetMemoryInfoOut), mpoOut);
    }

    /// <summary>
    /// Frees the native escape buffers.
    /// </summary>
    ~MemoryInfo() {
      Module.delete(mpoIn);
      Module.delete(mpoOut);
    }

    #endregion

    #region Fields

    Escape                mpoEscape;
    /// <summary>
    /// Points to native escape buffers; they must be valid before Size is read.
    /// </summary>
    GetMemoryInfoIn*      mpoIn;
    GetMemoryInfoOut*     mpoOut;

    /// <summary>
    /// Escape that asks the driver for the amount of local and AGP memory.
    /// </summary>
    public const int ESCAPE_GETMEMORYINFO         = 0x1002;

    /// <summary>
    /// Memory type values are single-bit flags, each a distinct power of two.
    /// </summary>
    public const int MEMORYTYPE_WRAM              = 0x00000001;
    public const int MEMORYTYPE_SDRAM             = 0x00000002;
    public const int MEMORYTYPE_SGRAM_SSTL_8MB    = 0x00000004;
    public const int MEMORYTYPE_SGRAM_SSTL_16MB   = 0x00000008;
    public const int MEMORYTYPE_SGRAM_LVTTL_8MB   = 0x00000010;
    public const int MEMORYTYPE_SGRAM_LVTTL_16MB  = 0x00000020;
    public const int MEMORYTYPE_SGRAM_32MB        = 0x00000040;
    public const int MEMORYTYPE_SGRAM             = 0x00000080;
    public const int MEMORYTYPE_SDRAM_DDR         = 0x00000100;
    public const int MEMORYTYPE_SGRAM_DDR         = 0x00000200;
    public const int MEMORYTYPE_FCRAM             = 0x00000400;   // SDRAM fast-cycle RAM
    public const int MEMORYTYPE_FCRAM_DDR         = 0x00000800;   // SDRAM fast-cycle RAM double-speed

    #endregion
  }
}
