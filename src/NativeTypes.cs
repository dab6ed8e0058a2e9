// The native types that Module1 names: x86 layouts, sized to cover the byte offsets the code
// reads, or empty where a type is only used behind a pointer.
using System.Runtime.InteropServices;

/// <summary>
/// Module1 and the tests reach fields by byte offset, so each size must cover the highest offset
/// read plus that field's width. For example, the test server reads a 4-byte pointer at +92, which
/// needs at least 96 bytes.
/// </summary>
internal unsafe struct TelemetryModule { fixed byte data[96]; }        // ATL module (64), window at +64, cookie at +88, class factory at +92
internal unsafe struct TelemetryModuleWindow { fixed byte data[24]; }  // +4 window handle, +8 thunk
/// <summary>
/// 520 bytes of path plus three 4-byte fields at +520, +524 and +528 give 532.
/// </summary>
internal unsafe struct CVersionInfo { fixed byte data[532]; }          // path, +520 block, +524 fixed info, +528 owned flag
internal unsafe struct tagSAFEARRAY { fixed byte data[24]; }
/// <summary>
/// The server tests read the message id as the int at +4.
/// </summary>
internal unsafe struct tagMSG { fixed byte data[28]; }
internal unsafe struct tagWNDCLASSEXW { fixed byte data[48]; }
internal unsafe struct tagVS_FIXEDFILEINFO { fixed byte data[52]; }
internal unsafe struct _RTL_CRITICAL_SECTION { fixed byte data[24]; }
/// <summary>
/// A uint, two ushorts and one ulong lay out as 4 + 2 + 2 + 8 = 16 bytes, the size of System.Guid,
/// which is why the tests cast Guid pointers to _GUID pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct _GUID { internal uint Data1; internal ushort Data2, Data3; internal ulong Data4; }
/// <summary>
/// A single int, so the static constructor can hold it on the stack and pass its address.
/// </summary>
internal struct LanguageSupport { internal int messageHandle; }
internal struct HWND__ { }
internal struct HINSTANCE__ { }
internal struct HMENU__ { }
internal struct HICON__ { }
internal struct IUnknown { }
internal struct ProxyStubHelper { }
internal struct AtlThunkData_t { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _EXCEPTION_POINTERS { }
internal struct _s__ThrowInfo { }
internal struct _MOF_FIELD { }
internal struct __std_exception_data { }
internal struct __crt_locale_pointers { }

namespace ATL
{
    internal unsafe struct CAtlModule { fixed byte data[64]; }
    internal unsafe struct CAtlExeModule { fixed byte data[64]; }
    internal unsafe struct CWndProcThunk { fixed byte data[16]; }
    internal unsafe struct CWindowImplRoot { fixed byte data[24]; }
    internal unsafe struct CWindowImplBaseT { fixed byte data[24]; }
    /// <summary>
    /// A 4-byte pointer plus 128 two-byte characters makes 260; the string tests expect text under
    /// 128 characters to sit at +4.
    /// </summary>
    internal unsafe struct CW2WEX { fixed byte data[260]; }            // pointer, then 128 inline characters
    internal unsafe struct CComCriticalSection { fixed byte data[24]; }
    internal unsafe struct CComSafeDeleteCriticalSection { fixed byte data[28]; }
    /// <summary>
    /// The lock tests read a flag byte at +44, inside these 48 bytes.
    /// </summary>
    internal unsafe struct CComGlobalsThreadModel { fixed byte data[48]; }
    internal unsafe struct CStringData { fixed byte data[16]; }
    internal unsafe struct CNilStringData { fixed byte data[20]; }
    internal unsafe struct CAtlStringMgr { fixed byte data[28]; }      // +4 heap, +8 nil string data
    internal unsafe struct CWin32Heap { fixed byte data[8]; }
    /// <summary>
    /// Three ints, which the array test reads as element pointer, count and capacity.
    /// </summary>
    internal unsafe struct CSimpleArray<T> { fixed byte data[12]; }
    internal unsafe struct CComCritSecLock<T> { fixed byte data[8]; }
    /// <summary>
    /// These one-int holders keep a 32-bit pointer or handle as an int, and the tests assign them
    /// from cast pointers.
    /// </summary>
    internal struct CSimpleStringT { internal int pszData; }
    internal struct CComAutoThreadModule { internal int pszData; }
    internal struct CComBSTR { internal int str; }
    internal struct CComSafeArrayBase { internal int psa; }
    internal struct CHandle { internal int h; }
    internal struct CAtlException { internal int hr; }
    internal struct AtlAutoThreadPoolCriticalSection { internal int p; }
    internal struct CAtlComModule { }
    internal struct _ATL_MODULE70 { }
    internal struct _ATL_CATMAP_ENTRY { }
    internal struct CComObjectRootBase { }
    internal struct CComMultiThreadModelNoCS { }
    internal struct CComAutoCriticalSection { }
    internal struct IAtlStringMgr { }
    internal struct CCategory { }
    internal struct CSimpleMapEqualHelper<T> { }
    internal struct CSimpleMap<TKey, TVal, THelper> { }
}

namespace std
{
    internal struct exception { internal int data; }
    internal struct nothrow_t { }
}

namespace PelmeVel.Logging
{
    internal struct CLogComponent { }
    internal struct CEventClassPDB { }
}
