/*
 * Declares the native C runtime and kernel32 entry points, the start-up and shutdown state, and
 * small helpers for a module that mixes native and managed code around an image compression codec.
 * The codec helpers forward to DSC_Algorithm, write_dpx_ver and codec_main, or compute values such
 * as a packed timecode or a signed bit width. Start-up code keeps load-failure messages in
 * GCHandles stored inside native structures, and counts references to a shared lock object. It
 * also allocates the on-exit pointer tables. On domain unload it runs exit callbacks once, then
 * calls aee when the decrement of zn reaches zero. ConstructLanguageSupport must allocate the
 * handle before GcRootAssign or GcRootGet touch it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using b;

internal partial class Module1
{
	/// <summary>
	/// Every static field here carries FixedAddressValueType, so its address does not move while it
	/// exists and native code can keep a pointer to it; ResetVtablesInitState sets this one back to
	/// 0.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State vtablesInitState;

	[FixedAddressValueType]
	internal static bool isDefaultDomain;

	[FixedAddressValueType]
	internal static Progress.State nativeInitState;

	[FixedAddressValueType]
	internal static Progress.State perProcessInitState;

	/// <summary>
	/// DomainUnload swaps this to 1 with Interlocked.Exchange, so its work runs at most once until
	/// ResetDomainUnloadHandled writes 0 again.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainUnloadHandled;

	/// <summary>
	/// While this is 0, DomainUnload returns without doing anything; ResetModuleInitialized writes
	/// 0 here.
	/// </summary>
	[FixedAddressValueType]
	internal static int moduleInitialized;

	[FixedAddressValueType]
	internal static Progress.State perAppDomainInitState;

	/// <summary>
	/// Set to 32 by _initatexit_app_domain; with 8-byte pointers, 32 entries fill the 256 bytes it
	/// allocates.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// This field and __onexitend_app_domain receive the same encoded pointer, so a freshly
	/// allocated table starts with begin equal to end.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Incremented by AddLockRef and decremented by ReleaseLockRef and ReleaseLock, which call aes
	/// when it reaches 0; nothing stops it going below 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// Holds a raw GCHandle value; null means no handle, and GetLockHandle turns a non-null value
	/// back into a GCHandle.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* lockHandle;

	/// <summary>
	/// Every import in this group uses the cdecl convention and SetLastError.
	/// SuppressUnmanagedCodeSecurity skips the security stack walk on each call. Pointer arguments
	/// are raw native memory that the caller owns and must keep valid for the call.
	/// </summary>
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern ulong strcspn(sbyte* p0, sbyte* p1);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ulong strspn(sbyte* p0, sbyte* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern sbyte* strrchr(sbyte* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int isdigit(int p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int _chdir(sbyte* p0);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int _mkdir(sbyte* p0);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strtok(sbyte* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern sbyte* strncpy(sbyte* p0, sbyte* p1, ulong p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int tolower(int p0);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int* _errno();

	/// <summary>
	/// Bound from ucrtbase.dll like the other imports; strstr forwards its two arguments here and
	/// returns the result unchanged.
	/// </summary>
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern sbyte* agu(sbyte* p0, sbyte* p1);

	/// <summary>
	/// Parses p0 in base p2 and writes the position where parsing stopped through p1 when p1 is
	/// non-null, as with the C runtime strto functions.
	/// </summary>
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern long _strtoi64(sbyte* p0, sbyte** p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void* malloc(ulong p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void* calloc(ulong p0, ulong p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern ulong _strtoui64(sbyte* p0, sbyte** p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void free(void* p0);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern double strtod(sbyte* p0, sbyte** p1);

	/// <summary>
	/// The @ lets the C# keyword new serve as the method name.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void* @new(ulong p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int fclose(_iobuf* p0);

	/// <summary>
	/// Converts the wide string p1 into at most p2 bytes at p0 and returns the count converted,
	/// following the C runtime rule.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern ulong wcstombs(sbyte* p0, char* p1, ulong p2);

	/// <summary>
	/// Writes the temporary directory path into a buffer of p0 characters at p1 and returns the
	/// path length.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern uint GetTempPathW(uint p0, char* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern _iobuf* fopen(sbyte* p0, sbyte* p1);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* fgets(sbyte* p0, int p1, _iobuf* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int fgetc(_iobuf* p0);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int fflush(_iobuf* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int _access(sbyte* p0, int p1);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern float ceilf(float p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern _iobuf* __iob_func();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int feof(_iobuf* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int fputc(int p0, _iobuf* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int fseek(_iobuf* p0, int p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern ulong fwrite(void* p0, ulong p1, ulong p2, _iobuf* p3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern ulong fread(void* p0, ulong p1, ulong p2, _iobuf* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void perror(sbyte* p0);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern _iobuf* freopen(sbyte* p0, sbyte* p1, _iobuf* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	/// <summary>
	/// Unlike the imports around it, this has no DllImport, so the runtime binds it as an unmanaged
	/// method of this module instead of a named DLL export.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void* _getFiberPtrId();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _amsg_exit(int p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern void __security_init_cookie();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// InitializeLanguageSupport calls this overload with the message kept in the LanguageSupport
	/// handle and the exception it caught, or null for a non-CLS exception.
	/// </summary>
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void afe(string p0, Exception p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void afe(string p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void aff();

	/// <summary>
	/// Cleanup passes the exception that began the failure together with the one its own cleanup
	/// threw, or null for the second when that was a non-CLS exception.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void afg(Exception p0, Exception p1);

	/// <summary>
	/// RegisterDomainUnload passes DomainUnload as the handler.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void afh(EventHandler p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void _cexit();

	/// <summary>
	/// _encode_pointer and _decode_pointer form a pair; the _initatexit methods store only encoded
	/// table pointers, so a reader must decode them before use.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* _encode_pointer(void* p0);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _decode_pointer(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void* _encoded_null();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// Returns agu's result unchanged.
	/// </summary>
	internal unsafe static sbyte* strstr(sbyte* _Str, sbyte* _SubStr)
	{
		return Module1.agu(_Str, _SubStr);
	}

	/// <summary>
	/// Calls ceilf so the value stays a float and is not widened to double.
	/// </summary>
	internal static float ceil(float _X)
	{
		return Module1.ceilf(_X);
	}

	/// <summary>
	/// Prints nothing itself and only exits through MyExit with status 1.
	/// </summary>
	internal static void usage()
	{
		Module1.MyExit(1);
	}

	/// <summary>
	/// Forwards every argument to write_dpx_ver in order, inserting a fixed 0 between bpp and
	/// pad_line_ends.
	/// </summary>
	internal unsafe static int write_dpx(sbyte* fname, pic_s* p, int ar1, int ar2, int frameno, int seqlen, float framerate, int interlaced, int bpp, int pad_line_ends, int bswap)
	{
		return Module1.write_dpx_ver(fname, p, ar1, ar2, frameno, seqlen, framerate, interlaced, bpp, 0, pad_line_ends, bswap);
	}

	/// <summary>
	/// Packs a frame number into a BCD timecode: hour digits in bits 31-24, minutes in 23-16,
	/// seconds in 15-8, frames in 7-0. Each decimal pair stores tens in the high nibble and units
	/// in the low nibble. Frames are the truncated fractional second times the rate. For example,
	/// frame 3725 at 25 fps is 149.0 s: 0 h, 2 min, 29 s, 0 frames, giving 0x00022900.
	/// </summary>
	internal static uint TimeCodeFromFrame(int frameno, float framerate)
	{
		int num = 0;
		int num3 = 0;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		int num10 = 0;
		// num11 is the elapsed time in seconds; its whole part becomes num and its fraction
		// becomes the frame count num10.
		double num11 = (double)(float)frameno / (double)framerate;
		num = (int)num11;
		num10 = (int)((num11 - (double)(float)num) * (double)framerate);
		num9 = num / 3600;
		num = num + num9 * -3600;
		num8 = num / 60;
		num = num + num8 * -60;
		num7 = num9 / 10;
		num6 = num8 / 10;
		num3 = num / 10;
		num5 = num10 / 10;
		// Shifting a field and subtracting tens times a power-of-two multiple of 10 leaves only
		// its units digit in place. For example (29 << 8) - 2*2560 is 9 << 8. The last term places
		// all four tens digits four bits above their units.
		return (uint)((num << 8) - num3 * 2560 | (num9 << 24) - num7 * 167772160 | (num8 << 16) - num6 * 655360 | num10 - num5 * 10 | (((num7 << 8 | num6) << 8 | num3) << 8 | num5) << 4);
	}

	/// <summary>
	/// Casts the integer to color_e without range checking and stores it in sf.
	/// </summary>
	internal static void set_dpx_colorspace(int color)
	{
		Module1.sf = (color_e)color;
	}

	/// <summary>
	/// Always returns 5.
	/// </summary>
	internal static int CodecTest()
	{
		return 5;
	}

	/// <summary>
	/// Passes argc and argv unchanged to codec_main and returns its result.
	/// </summary>
	internal unsafe static int CodecMain(int argc, sbyte** argv)
	{
		return Module1.codec_main(argc, argv);
	}

	/// <summary>
	/// Returns how many bits a two's-complement field needs to hold eq, capped at 14. Zero needs 0,
	/// -1 needs 1, -2..1 needs 2, -4..3 needs 3, and so on. Each test adds 2^(n-1) and compares
	/// unsigned against 2^n-1, so values below the range wrap to large numbers and fail. For
	/// example, eq = 5 fails 5+4 &lt;= 7 but passes 5+8 &lt;= 15, giving 4.
	/// </summary>
	internal static int FindResidualSize(int eq)
	{
		int result;
		if (eq == 0)
		{
			result = 0;
		}
		else if ((uint)(eq + 1) <= 1u)
		{
			result = 1;
		}
		else if ((uint)(eq + 2) <= 3u)
		{
			result = 2;
		}
		else if ((uint)(eq + 4) <= 7u)
		{
			result = 3;
		}
		else if ((uint)(eq + 8) <= 15u)
		{
			result = 4;
		}
		else if ((uint)(eq + 16) <= 31u)
		{
			result = 5;
		}
		else if ((uint)(eq + 32) <= 63u)
		{
			result = 6;
		}
		else if ((uint)(eq + 64) <= 127u)
		{
			result = 7;
		}
		else if ((uint)(eq + 128) <= 255u)
		{
			result = 8;
		}
		else if ((uint)(eq + 256) <= 511u)
		{
			result = 9;
		}
		else if ((uint)(eq + 512) <= 1023u)
		{
			result = 10;
		}
		else if ((uint)(eq + 1024) <= 2047u)
		{
			result = 11;
		}
		else if ((uint)(eq + 2048) <= 4095u)
		{
			result = 12;
		}
		else if ((uint)(eq + 4096) <= 8191u)
		{
			result = 13;
		}
		else
		{
			result = 14;
		}
		return result;
	}

	/// <summary>
	/// Passes 1 as the first DSC_Algorithm argument for encoding, and returns what DSC_Algorithm
	/// returns.
	/// </summary>
	internal unsafe static int DSC_Encode(dsc_cfg_s* dsc_cfg, pic_s* p_in, pic_s* p_out, byte* cmpr_buf, pic_s** temp_pic, int* chunk_sizes)
	{
		return Module1.DSC_Algorithm(1, dsc_cfg, p_in, p_out, cmpr_buf, temp_pic, chunk_sizes);
	}

	/// <summary>
	/// Passes 0 as the first argument, uses p_out as both the input and output picture, passes null
	/// for chunk sizes and discards the result.
	/// </summary>
	internal unsafe static void DSC_Decode(dsc_cfg_s* dsc_cfg, pic_s* p_out, byte* cmpr_buf, pic_s** temp_pic)
	{
		Module1.DSC_Algorithm(0, dsc_cfg, p_out, p_out, cmpr_buf, temp_pic, null);
	}

	/// <summary>
	/// Counts how many right shifts bring a non-negative val to zero, which is its number of
	/// significant bits. So 0 gives 0, 5 gives 3, and 8 gives 4.
	/// </summary>
	internal static int ceil_log2(int val)
	{
		int num = 0;
		int num2 = val;
		if (val != 0)
		{
			num2 = val;
			do
			{
				num++;
				num2 >>= 1;
			}
			while ((uint)num2 != 0u);
		}
		return num;
	}

	/// <summary>
	/// Frees only the block whose pointer is stored in the first pointer-sized field of fifo; the
	/// fifo structure itself stays with the caller.
	/// </summary>
	internal unsafe static void fifo_free(fifo_s* fifo)
	{
		Module1.free(*(void**)fifo);
	}

	/// <summary>
	/// uint.MaxValue in __native_dllmain_reason means no DllMain reason is recorded; any other
	/// value counts as being inside DllMain.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInDllMain()
	{
		int result;
		if (Module1.__native_dllmain_reason == uint.MaxValue)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	/// <summary>
	/// Reason 1 is the Windows process-attach notification.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessAttach()
	{
		return (byte)((Module1.__native_dllmain_reason == 1u) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Reason 0 is the Windows process-detach notification.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessDetach()
	{
		return (byte)((Module1.__native_dllmain_reason == 0u) ? 1 : 0) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInVcclrit()
	{
		int result;
		if (Module1.__native_vcclrit_reason == uint.MaxValue)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	/// <summary>
	/// Returns true outside DllMain, or when a vcclrit reason is recorded. Otherwise it returns
	/// true only when the DllMain reason is neither attach (1) nor detach (0). So reason 2 gives
	/// true, while reason 1 with no vcclrit reason gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		int result;
		int result2;
		if (Module1.__native_dllmain_reason == uint.MaxValue)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		if ((byte)result == 0)
		{
			return true;
		}
		if (Module1.__native_vcclrit_reason == uint.MaxValue)
		{
			result2 = 0;
		}
		else
		{
			result2 = 1;
		}
		if ((byte)result2 != 0)
		{
			return true;
		}
		int result3;
		if ((byte)((Module1.__native_dllmain_reason == 1u) ? 1 : 0) == 0 && (byte)((Module1.__native_dllmain_reason == 0u) ? 1 : 0) == 0)
		{
			result3 = 1;
		}
		else
		{
			result3 = 0;
		}
		return (byte)result3 != 0;
	}

	/// <summary>
	/// Ignores cookie and always returns 0.
	/// </summary>
	internal unsafe static int KeepAliveCookie(void* cookie)
	{
		GC.KeepAlive(2147483647);
		return 0;
	}

	/// <summary>
	/// True when adj() holds and zj is false, or when adk() holds, zm is false and the native
	/// start-up state is 0.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		int result;
		if ((Module1.adj() && !Module1.zj) || (Module1.adk() && !Module1.zm && (int)Module1.__native_startup_state == 0))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsUninitialization()
	{
		return Module1.zl;
	}

	/// <summary>
	/// These Reset methods each write zero back to one start-up field and touch nothing else.
	/// </summary>
	internal static void ResetModuleInitialized()
	{
		Module1.moduleInitialized = 0;
	}

	internal static void ResetDomainUnloadHandled()
	{
		Module1.domainUnloadHandled = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		Module1.isDefaultDomain = false;
	}

	internal static void ResetVtablesInitState()
	{
		Module1.vtablesInitState = (Progress.State)0;
	}

	internal static void ResetPerProcessInitState()
	{
		Module1.perProcessInitState = (Progress.State)0;
	}

	internal static void ResetPerAppDomainInitState()
	{
		Module1.perAppDomainInitState = (Progress.State)0;
	}

	internal static void ResetNativeInitState()
	{
		Module1.nativeInitState = (Progress.State)0;
	}

	/// <summary>
	/// The message is stored before adn runs, so GcRootGet(d) returns this text if a later step
	/// fails.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* d)
	{
		Module1.GcRootAssign((du*)d, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		Module1.adn();
	}

	/// <summary>
	/// Stores its own failure message first, then passes DomainUnload to afh.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void RegisterDomainUnload(LanguageSupport* d)
	{
		Module1.GcRootAssign((du*)d, "The C++ module failed to load during registration for the unload events.\n");
		Module1.afh(Module1.DomainUnload);
	}

	internal static void RunAppExitCallbacks()
	{
		Module1._app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears zj. If zv is set, it calls _cexit, sets the native start-up
	/// state back to 0 and clears zv. Then it clears zm and returns 0; cookie is not used.
	/// </summary>
	internal unsafe static int DefaultDomainExit(void* cookie)
	{
		Module1._exit_callback();
		Module1.zj = false;
		if (Module1.zv)
		{
			Module1._cexit();
			Module1.__native_startup_state = (__enative_startup_state)0;
			Module1.zv = false;
		}
		Module1.zm = false;
		return 0;
	}

	/// <summary>
	/// The reliability contract and PrePrepareMethod let this be prepared ahead so it can run
	/// during unload. Only the first caller after a non-zero moduleInitialized passes the Exchange.
	/// The decrement is taken before the callbacks run, but aee runs after them.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		if (Module1.moduleInitialized != 0 && Interlocked.Exchange(ref Module1.domainUnloadHandled, 1) == 0)
		{
			bool num = Interlocked.Decrement(ref Module1.zn) == 0;
			Module1._app_exit_callback();
			if (num)
			{
				Module1.aee();
			}
		}
	}

	/// <summary>
	/// Undoes the increment of zn from InitializeLanguageSupport. Any exception thrown while
	/// cleaning up goes to afg along with innerException rather than escaping.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Cleanup(LanguageSupport* d, Exception innerException)
	{
		try
		{
			bool num = Interlocked.Decrement(ref Module1.zn) == 0;
			Module1.RunAppExitCallbacks();
			if (num)
			{
				Module1.aee();
			}
		}
		catch (Exception ex)
		{
			Module1.afg(innerException, ex);
		}
		catch
		{
			Module1.afg(innerException, null);
		}
	}

	/// <summary>
	/// The increment of zn sits in an empty try's finally block so it cannot be interrupted before
	/// flag is set. The flag lets the handlers call Cleanup only when that increment really
	/// happened. After that, aeb(d) runs. On failure, the stored message and the exception go to
	/// afe.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void InitializeLanguageSupport(LanguageSupport* d)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			Module1.GcRootAssign((du*)d, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref Module1.zn);
				flag = true;
			}
			Module1.aeb(d);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				Module1.Cleanup(d, ex);
			}
			Module1.afe(Module1.GcRootGet((du*)d), ex);
		}
		catch
		{
			if (flag)
			{
				Module1.Cleanup(d, null);
			}
			Module1.afe(Module1.GcRootGet((du*)d), null);
		}
	}

	/// <summary>
	/// Must run before any GcRoot call on d, since those read the handle this stores; returns the
	/// same pointer.
	/// </summary>
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* d)
	{
		Module1.GcRootConstruct((du*)d);
		return d;
	}

	/// <summary>
	/// Frees the handle allocated by ConstructLanguageSupport; d must not be used with GcRootAssign
	/// or GcRootGet afterwards.
	/// </summary>
	internal unsafe static void DestructLanguageSupport(LanguageSupport* d)
	{
		Module1.GcRootDestruct((du*)d);
	}

	/// <summary>
	/// Allocates a handle with a null target and stores its raw value in the first pointer-sized
	/// field of d, so a native structure can refer to a managed object.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static du* GcRootConstruct(du* d)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)d = intPtr.ToPointer();
		return d;
	}

	/// <summary>
	/// Frees the handle and writes null back, so the stored value no longer names a freed handle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void GcRootDestruct(du* d)
	{
		IntPtr intPtr = new IntPtr(*(void**)d);
		((GCHandle)intPtr).Free();
		*(void**)d = null;
	}

	/// <summary>
	/// Replaces the handle's target with t and returns d unchanged.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static du* GcRootAssign(du* d, string t)
	{
		IntPtr intPtr = new IntPtr(*(void**)d);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		return d;
	}

	/// <summary>
	/// Casts the handle's target to string, so it returns null until GcRootAssign has stored a
	/// message.
	/// </summary>
	internal unsafe static string GcRootGet(du* d)
	{
		IntPtr intPtr = new IntPtr(*(void**)d);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns the boxed GCHandle rebuilt from lockHandle, or null when no handle is stored.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetLockHandle()
	{
		if (Module1.lockHandle != null)
		{
			IntPtr intPtr = new IntPtr(Module1.lockHandle);
			return (ValueType)GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}

	/// <summary>
	/// Clears lockHandle before passing value to aeq.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void SetLockObject(object value)
	{
		Module1.lockHandle = null;
		Module1.aeq(value);
	}

	/// <summary>
	/// The lock counts as initialized exactly when aer() returns non-null.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		int result;
		if (Module1.aer() == null)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	/// <summary>
	/// A new lock object is created and the count reset to 0 only when no lock exists; then the
	/// count rises by one. So the first call leaves 1 and a second leaves 2.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void AddLockRef()
	{
		if (!Module1.IsLockInitialized())
		{
			object value = new object();
			Module1.lockHandle = null;
			Module1.aeq(value);
			Module1.lockRefCount = 0;
		}
		int num = Module1.lockRefCount;
		Module1.lockRefCount = num + 1;
	}

	/// <summary>
	/// Decrements lockRefCount and calls aes once it reaches 0.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLockRef()
	{
		Module1.lockRefCount--;
		if (Module1.lockRefCount == 0)
		{
			Module1.aes();
		}
	}

	/// <summary>
	/// Monitor.Enter throws on a null object, so this needs the lock to be initialized first.
	/// </summary>
	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		Monitor.Enter(Module1.aer());
	}

	[DebuggerStepThrough]
	internal static void ExitLock()
	{
		Monitor.Exit(Module1.aer());
	}

	/// <summary>
	/// Returns false at once only when no lock exists. Otherwise Monitor.Enter blocks until the
	/// lock is taken, so this is not a timed attempt.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (Module1.IsLockInitialized())
		{
			Monitor.Enter(Module1.aer());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Releases the monitor only when a lock exists and reports whether it did; the caller must
	/// already own the monitor.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (Module1.IsLockInitialized())
		{
			Monitor.Exit(Module1.aer());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference before reporting whether the lock exists; each call should be matched by
	/// one ReleaseLock.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock()
	{
		Module1.AddLockRef();
		return Module1.IsLockInitialized();
	}

	/// <summary>
	/// Does the same as ReleaseLockRef: decrements the count and calls aes at 0.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLock()
	{
		Module1.lockRefCount--;
		if (Module1.lockRefCount == 0)
		{
			Module1.aes();
		}
	}

	/// <summary>
	/// When the lock initializes, this allocates 256 bytes and stores the encoded pointer as both
	/// abg and abh so the table starts empty. It sets abf to 32 and returns 1; otherwise it returns
	/// 0 and allocates nothing.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (Module1.InitializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			delegate*<void>* _onexitend = (delegate*<void>*)Module1._encode_pointer(intPtr.ToPointer());
			Module1.abg = _onexitend;
			Module1.abh = _onexitend;
			Module1.abf = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Works like _initatexit_m but fills the app-domain fields, and returns 1 even when the lock
	/// did not initialize and nothing was allocated.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (Module1.InitializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			delegate*<void>* _onexitend = (delegate*<void>*)Module1._encode_pointer(intPtr.ToPointer());
			Module1.__onexitbegin_app_domain = _onexitend;
			Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
			Module1.__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// Returns the handle of the module that defines ThisModule, which is the module this code is
	/// in.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the numeric value of methodToken as a metadata method token, resolves it in this
	/// module, and returns that method's native entry point.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		IntPtr value = Module1.GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
		return (delegate*<void*>)value.ToPointer();
	}
}
