using System;
using Matrox.PrecisionCAD.Escapes;

/// <summary>
/// Asks a display's driver for its version and video memory: EscapesExample.exe [display].
/// </summary>
class Program {
  static void Main(string[] args) {
    Escape oEscape = new Escape(args.Length > 0 ? args[0] : "\\\\.\\DISPLAY1");
    QueryVersion oVersion = new QueryVersion(oEscape);

    if (oVersion.Signature != QueryVersion.MATROXSIG) {
      Console.WriteLine("{0}: not answered by a Matrox driver (signature is not MATROXSIG)", oEscape.DisplayName);
      return;
    }
    Console.WriteLine("{0}: signature is MATROXSIG", oEscape.DisplayName);
    Console.WriteLine("Driver version: 0x{0:X8}", oVersion.Version);
    Console.WriteLine("Video memory: {0} MB", new MemoryInfo(oEscape).Size);
  }
}
