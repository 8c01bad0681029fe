internal unsafe class CWADLoader
{
  /// <summary>
  /// Reads a WAD3 file: every mip texture (lump type 0x43) in its directory is offered to the
  /// texture manager by name. False when the file cannot be mapped or is not a WAD3.
  /// </summary>
  public static bool LoadWAD(string sFile, CTextureManager TextureManager)
  {
    System.IntPtr hFileName = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sFile);
    void* pView;
    uint dwFileSize;

    bool bMapped = MapFile((sbyte*)hFileName.ToPointer(), &pView, &dwFileSize);
    System.Runtime.InteropServices.Marshal.FreeHGlobal(hFileName);

    if (!bMapped)
      return false;

    byte* pData = (byte*)pView;
    bool bWAD3 = dwFileSize >= 12 && pData[0] == 'W' && pData[1] == 'A' && pData[2] == 'D' && pData[3] == '3';

    if (bWAD3)
    {
      int iLumps = *(int*)(pData + 4);
      byte* pEntry = pData + *(int*)(pData + 8);

      // Each 32-byte entry: offset, disk size, size, type, compression, two pad bytes, name.
      for (int I = 0; I < iLumps; I++, pEntry += 32)
      {
        if (pEntry[12] == 0x43)
          TextureManager.LoadTexture(new string((sbyte*)pEntry + 16, 0, 16).Split('\0')[0], pData + *(int*)pEntry);
      }
    }

    Win32.UnmapViewOfFile(pView);
    return bWAD3;
  }

  /// <summary>
  /// Maps the whole file read-only and writes the view address and size through the optional out
  /// pointers.
  /// </summary>
  public static bool MapFile(sbyte* szFileName, void** pView, uint* pdwFileSize)
  {
    void* hFile = Win32.CreateFileA(szFileName, (uint)(Win32.GENERIC_READ), Win32.FILE_SHARE_READ, null, Win32.OPEN_EXISTING, Win32.FILE_FLAG_SEQUENTIAL_SCAN, null);

    if (hFile == Win32.INVALID_HANDLE_VALUE)
      return false;

    uint dwFileSize = Win32.GetFileSize(hFile, null);

    if (dwFileSize == Win32.INVALID_FILE_SIZE)
    {
      Win32.CloseHandle(hFile);
      return false;
    }

    void* hFileMapping = Win32.CreateFileMappingA(hFile, null, Win32.PAGE_READONLY, 0, 0, null);

    if (hFileMapping == null)
    {
      Win32.CloseHandle(hFile);
      return false;
    }

    // Closing the file handle here is fine: the mapping object keeps the file open.
    Win32.CloseHandle(hFile);

    void* hFileView = Win32.MapViewOfFile(hFileMapping, Win32.FILE_MAP_READ, 0, 0, 0);

    if (hFileView == null)
    {
      Win32.CloseHandle(hFileMapping);
      return false;
    }

    // The view stays valid after the mapping handle closes; it must later be released with
    // UnmapViewOfFile.
    Win32.CloseHandle(hFileMapping);

    if (pView != null)
      *pView = hFileView;

    if (pdwFileSize != null)
      *pdwFileSize = dwFileSize;

    return true;
  }
}
