/*
 * Hands a file to the capture tool as if it had been dragged onto it. It builds a DROPFILES block
 * in unmanaged memory and posts WM_DROPFILES to the window whose class name is TfrmCaptMovie,
 * looked up at the moment of the drop.
 */
using System;
using System.Runtime.InteropServices;

namespace FennoTo.Classes
{
  public static class DropToCaptMovie
  {
    private const uint WM_DROPFILES = 0x0233;

    /// <summary>
    /// Mirrors the Win32 DROPFILES header: pFiles is the offset from the start of the block to the
    /// file list, and fWide set to true marks that list as UTF-16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DropFiles
    {
      public uint pFiles;
      public int x;
      public int y;
      [MarshalAs(UnmanagedType.Bool)]
      public bool fNC;
      [MarshalAs(UnmanagedType.Bool)]
      public bool fWide;
    }

    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32")]
    [return:MarshalAs(UnmanagedType.Bool)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    static extern bool PostMessage(
      IntPtr hWnd, // handle to destination window
      uint msg, // message
      IntPtr wParam, // first message parameter
      IntPtr lParam // second message parameter
    );

    public static void DropFile(IntPtr hWnd, string file)
    {
      // The list is the path followed by two terminators: the first ends the name, and the second
      // ends the list.
      byte[] buf = System.Text.Encoding.Unicode.GetBytes(file + "\0" + "\0");
      int size = Marshal.SizeOf(typeof(DropFiles));

      // The block is the header plus the list. For a 20-byte header and a 10-character path, the
      // list is 24 bytes, so 44 bytes are allocated and the list starts at offset 20.
      IntPtr pDrop = Marshal.AllocHGlobal(size + buf.Length);

      DropFiles df = new DropFiles()
      {
        pFiles = (uint)size,
        x = 100,
        y = 100,
        fNC = false,
        fWide = true
      };

      Marshal.StructureToPtr(df, pDrop, true);
      Marshal.Copy(buf, 0, IntPtr.Add(pDrop, (int)df.pFiles), buf.Length);

      IntPtr captMovieWindow = FindWindow("TfrmCaptMovie", null);

      // PostMessage returns at once, without waiting for the tool to handle the drop. A posted
      // block is freed by the receiver; one that could not be posted is freed here.
      if (!PostMessage(captMovieWindow, WM_DROPFILES, pDrop, IntPtr.Zero))
      {
        Marshal.FreeHGlobal(pDrop);
      }
    }

  }
}
