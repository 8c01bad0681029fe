internal unsafe class CWADLoader
{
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

    // The address is stored as 32 bits, so this assumes a 32-bit process.
    if (pView != null)
      *((int*)pView) = (int)hFileView;

    if (pdwFileSize != null)
      *((int*)pdwFileSize) = (int)dwFileSize;

    return true;
  }
}
