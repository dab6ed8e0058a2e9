// CVersionInfo: reading a file's version resource.
internal unsafe partial class Module1
{
    /// <summary>
    /// Reads the version resource of the file named at the start of the object into a block of
    /// its own (+520) and points +524 at its fixed file info. A file with no version resource
    /// leaves both null.
    /// </summary>
    internal static void ReadVersionInfo(CVersionInfo* p)
    {
        uint dwHandle;
        uint dwSize = GetFileVersionInfoSizeW(((char*)p), &dwHandle);
        if (0U == dwSize)
            return;
        void* pBlock = NewArray(dwSize);
        *((int*)(((int)p) + 520)) = ((int)pBlock);
        if ((null == pBlock) || (0 == GetFileVersionInfoW(((char*)p), 0U, dwSize, pBlock)))
            return;
        void* pFFInfo;
        uint uLen;
        fixed (char* root = "\\")
            if (0 != VerQueryValueW(pBlock, root, &pFFInfo, &uLen))
                *((int*)(((int)p) + 524)) = ((int)pFFInfo);
    }
}
