using System.Runtime.InteropServices;

namespace Matrox.PrecisionCAD.Escapes {
  /// <summary>
  /// Input of the version query: the escape version the caller speaks, ESCAPEVERSION_CURRENT.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct QueryVersionIn {
    public int EscapeVersion;
  }

  /// <summary>
  /// Output of the version query; Signature is MATROXSIG for this maker's driver.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct QueryVersionOut {
    public int Signature;
    public int DriverVersion;
  }

  /// <summary>
  /// Input of the memory query: the escape version the caller speaks, ESCAPEVERSION_CURRENT.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct GetMemoryInfoIn {
    public int EscapeVersion;
  }

  /// <summary>
  /// Output of the memory query, in bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct GetMemoryInfoOut {
    public uint VideoMem;
    public uint AGPMem;
  }
}
