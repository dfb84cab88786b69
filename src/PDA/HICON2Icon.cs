using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Zentevo.Tools.PDA
{
  public class HICON2Icon
  {
    /// <summary>
    /// Renders iconHandle, with any extra handles drawn on top, into an in-memory .ico file of one
    /// 8-bit image; returns null if any step throws.
    /// </summary>
    public static byte[] GetIcon(IntPtr iconHandle, bool large, IntPtr[] iconHandlesCombine)
    {
      bool error = false;
      IntPtr bmpHandle = IntPtr.Zero;
      IntPtr maskHandle = IntPtr.Zero;
      IntPtr memHandle = IntPtr.Zero;
      IntPtr screenHandle = IntPtr.Zero;
      MemoryStream ms = new MemoryStream();
      BinaryWriter bw = new BinaryWriter(ms);

      int width;
      int height;
      NativeMethods.BITMAPINFOHEADER bitMapInfoHeader;
      IntPtr bitsHandle;
      try
      {
        screenHandle = NativeMethods.GetDC(IntPtr.Zero);

        width = large ? 32 : 16;
        height = large ? 32 : 16;

        bitMapInfoHeader = new NativeMethods.BITMAPINFOHEADER();
        bitMapInfoHeader.biCompression = (uint)NativeMethods.BIConstants.BI_RGB;
        bitMapInfoHeader.biHeight = height;
        bitMapInfoHeader.biWidth = width;
        bitMapInfoHeader.biSize = (uint)Marshal.SizeOf(typeof(NativeMethods.BITMAPINFOHEADER));
        bitMapInfoHeader.biPlanesAndBitcount = 0x00080001; // 1 plane, 8 bits per pixel
        // Rows are padded to 4 bytes: for 32 pixels at 8 bits that is 32 bytes per row, 1024 bytes
        // in all; 16 pixels give 256.
        bitMapInfoHeader.biSizeImage = (uint)((((width * 8) + 31) & ~31) >> 3) * (uint)height;
        bitMapInfoHeader.biXPelsPerMeter = 2834;
        bitMapInfoHeader.biYPelsPerMeter = 2834;


        bmpHandle = NativeMethods.CreateDIBSection(screenHandle, bitMapInfoHeader, NativeMethods.DIB_PAL_COLORS, out bitsHandle, IntPtr.Zero, 0);
        memHandle = NativeMethods.CreateCompatibleDC(screenHandle);
        IntPtr oldBmp = NativeMethods.SelectObject(memHandle, bmpHandle);
        // The base icon is drawn with DI_IMAGE only; overlays use DI_NORMAL so their own masks
        // keep the base visible.
        NativeMethods.DrawIconEx(memHandle, 0, 0, iconHandle, 0, 0, 0, 0, NativeMethods.DI_Flags.DI_IMAGE);
        if (iconHandlesCombine != null)
        {
          foreach (IntPtr handle in iconHandlesCombine)
          {
            NativeMethods.DrawIconEx(memHandle, 0, 0, handle, 0, 0, 0, 0, NativeMethods.DI_Flags.DI_NORMAL);
          }
        }
        // The old bitmap is selected back before the mask bitmap is selected into the same DC.
        NativeMethods.SelectObject(memHandle, oldBmp);

        // Icon Header
        bw.Write((short)0);			// Reserved 
        bw.Write((short)1);			// Image Type 1=Icon, 2=Cursor 
        bw.Write((short)1);			// Number of Icons -> for ico files only one Icon

        // IconDirEntries
        bw.Write((byte)width);		// Width 
        bw.Write((byte)height);		// Height 
        bw.Write((byte)0);			// Colour Count, 0 = not available
        bw.Write((byte)0);			// Reserved, must be 0
        bw.Write((ushort)1);		// Color planes
        bw.Write((ushort)8);	// Bits per Pixel

        // The size field is written as 0 here and patched at the end, once the palette and both
        // masks are counted.
        int sizePos = (int)ms.Position; // here comes the size of the image later
        int dataSize = Marshal.SizeOf(typeof(NativeMethods.BITMAPINFOHEADER));

        bw.Write((uint)0); // specify image size later 
        // The image starts right after this 16-byte entry: sizePos 10 plus the 4-byte size and
        // 4-byte offset, i.e. offset 22.
        bw.Write((uint)sizePos + 8);	// image offset

        // now write the image, the image part is a device independent bitmap

        // DIB = device independent bitmap (see samples on msdn at createdibsection!)
        int[] palette = new int[256];

        IntPtr stockPalette = NativeMethods.GetStockObject(NativeMethods.DEFAULT_PALETTE);
        // Only as many palette entries as the stock palette returns are written, and biClrUsed is
        // set to that count to match.
        uint palCount = NativeMethods.GetPaletteEntries(stockPalette, 0, 256, palette);
        dataSize += (int)palCount * 4; // 4 bytes RGBQUAD for each palette item

        // 1) write the header, ... its a BITMAPINFOHEADER shrinked by some values
        bw.Write(bitMapInfoHeader.biSize);	// bcSize
        bw.Write(bitMapInfoHeader.biWidth);		// bcWidth 
        // An icon's height covers both the XOR image and the AND mask, so it is stored doubled,
        // e.g. 64 for a 32-pixel icon.
        bw.Write(bitMapInfoHeader.biHeight * 2); // bcHeight, for some unknown reason the height is twice as much as the bmp height
        bw.Write(bitMapInfoHeader.biPlanesAndBitcount);	// bcPlanes, Number of color planes, is 1 allways, and bcBitCount, Bits/pixel
        bw.Write(bitMapInfoHeader.biCompression);			// bcCompression, we don't compress

        bw.Write(bitMapInfoHeader.biSizeImage);	// bcSize The size, in bytes, of the image. It can be set to 0 for uncompressed RGB bitmaps.
        bw.Write(bitMapInfoHeader.biXPelsPerMeter);
        bw.Write(bitMapInfoHeader.biYPelsPerMeter);
        // 2) write the palette
        bw.Write(palCount);			// biClrUsed, Number of color indices used in the bitmap
        bw.Write(0); // important color count used, important?

        for (int i = 0; i < palCount; i++)
        {
          // Palette entries are written blue, green, red, reserved, in RGBQUAD order.
          bw.Write((byte)((palette[i] >> 16) & 0xFF));
          bw.Write((byte)((palette[i] >> 8) & 0xFF));
          bw.Write((byte)((palette[i] >> 0) & 0xFF));
          bw.Write((byte)0);
        }

        // image xor mask
        byte[] pixelData = new byte[bitMapInfoHeader.biSizeImage];
        Marshal.Copy(bitsHandle, pixelData, 0, (int)bitMapInfoHeader.biSizeImage);
        bw.Write(pixelData, 0, (int)bitMapInfoHeader.biSizeImage);

        dataSize += (int)bitMapInfoHeader.biSizeImage;

        // and now the AND Mask 
        // .NET CF does not know how to manually alpha blend images so we use different formatted mask graphics w/o alpha info
        bitMapInfoHeader.biPlanesAndBitcount = 0x00010001; // 1 plane, 1 bit per pixel
        // The 1-bit mask pads each row to 4 bytes: a 32-pixel row is 4 bytes, 128 in all; a
        // 16-pixel row is also 4, giving 64.
        bitMapInfoHeader.biSizeImage = (uint)(((width + 31) & ~31) >> 3) * (uint)height;
        maskHandle = NativeMethods.CreateDIBSection(screenHandle, bitMapInfoHeader, NativeMethods.DIB_PAL_COLORS, out bitsHandle, IntPtr.Zero, 0);
        oldBmp = NativeMethods.SelectObject(memHandle, maskHandle);
        NativeMethods.DrawIconEx(memHandle, 0, 0, iconHandle, 0, 0, 0, 0, NativeMethods.DI_Flags.DI_MASK);
        if (iconHandlesCombine != null)
        {
          foreach (IntPtr handle in iconHandlesCombine)
          {
            // Overlays are also drawn into the mask so their opaque parts are not cut out by the
            // base icon's mask.
            NativeMethods.DrawIconEx(memHandle, 0, 0, handle, 0, 0, 0, 0, NativeMethods.DI_Flags.DI_NORMAL);
          }
        }
        NativeMethods.SelectObject(memHandle, oldBmp);



        pixelData = new byte[bitMapInfoHeader.biSizeImage];
        Marshal.Copy(bitsHandle, pixelData, 0, (int)bitMapInfoHeader.biSizeImage);
        bw.Write(pixelData, 0, (int)bitMapInfoHeader.biSizeImage);

        dataSize += (int)bitMapInfoHeader.biSizeImage; // update total image size

        // Seeks back to patch the size field with header, palette and both pixel blocks.
        bw.BaseStream.Position = sizePos;
        bw.Write((uint)dataSize);

        NativeMethods.DeleteObject(bmpHandle);
        bmpHandle = IntPtr.Zero;
        NativeMethods.DeleteObject(maskHandle);
        maskHandle = IntPtr.Zero;
        NativeMethods.DeleteDC(memHandle);
        memHandle = IntPtr.Zero;
        NativeMethods.ReleaseDC(IntPtr.Zero, screenHandle);
        screenHandle = IntPtr.Zero;
      }
      catch
      {
        error = true;
      }
      // Cleanup frees what a failure left; the handles freed inside try are zeroed there, so
      // none is freed twice.
      if (bmpHandle != IntPtr.Zero) NativeMethods.DeleteObject(bmpHandle);
      if (maskHandle != IntPtr.Zero) NativeMethods.DeleteObject(maskHandle);
      if (memHandle != IntPtr.Zero) NativeMethods.DeleteDC(memHandle);
      if (screenHandle != IntPtr.Zero) NativeMethods.ReleaseDC(IntPtr.Zero, screenHandle);
      if (error) return null;

      return ms.ToArray();
    }
  }
}
