/*
 * Declares native OpenGL, GLU, GDI, user32 and C runtime entry points, plus static helpers that
 * work on raw native memory at fixed byte offsets. The helpers cover string, tree-node, iterator
 * and vector bookkeeping; small vector, colour, plane and matrix math; and a batched vertex array.
 * Several helpers feed the OpenGL imports: vectors and colours go to glVertex3f, glNormal3f and
 * glColor3f, and the vertex array goes to glVertexPointer and glDrawArrays. Pointers are stored in
 * 32-bit int fields throughout, so these layouts hold only in a 32-bit process. Callers of the
 * vertex array reserve space, write through the returned pointers, and then flush or draw.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

/// <summary>
/// Every member is static and the class declares no fields, so all state lives in the native
/// structs passed in as self pointers.
/// </summary>
internal class Module1
{
	/// <summary>
	/// SuppressUnmanagedCodeSecurity on each import skips the runtime's per-call security stack
	/// walk, which matters for calls made once per vertex. glVertex3f and glNormal3f take effect
	/// only between glBegin and glEnd.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glVertex3f(float fX, float fY, float fZ);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glNormal3f(float fX, float fY, float fZ);

	/// <summary>
	/// strlen counts bytes up to the first zero byte, so its argument must be zero-terminated.
	/// StringConstruct, StringAssign and CharLength all get their lengths from it.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern unsafe uint strlen(sbyte* text);

	/// <summary>
	/// memmove copies correctly even when the ranges overlap. CharMove forwards to it unchanged and
	/// returns its result.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void* memmove(void* destination, void* source, uint count);

	/// <summary>
	/// OpenGL boolean arguments are passed as bytes here, with 0 meaning false and any other value
	/// meaning true. The same holds for glDepthMask, glEdgeFlag and the result of glIsEnabled.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glColorMask(byte red, byte green, byte blue, byte alpha);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glDepthMask(byte flag);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glTexParameteri(uint target, uint name, int value);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glFlush();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern void delete(void* block);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern void* @new(uint size);

	/// <summary>
	/// These are C runtime exception-handling hooks. They take raw exception records and storage
	/// pointers, and they are called with the Cdecl convention of that runtime.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void __CxxUnregisterExceptionObject(void* storage, int rethrow);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int __CxxQueryExceptionSize();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int __CxxDetectRethrow(void* exceptionPointers);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* buildCatchObject);

	/// <summary>
	/// Both string-error entry points take the string base pointer and have native bodies. Nothing
	/// in this class calls them.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern void StringBaseErrorA(std._String_base* stringBase);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern void ExceptionCleanup(exception* ex);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern void ReleaseNative(void* block);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern void StringBaseErrorB(std._String_base* stringBase);

	/// <summary>
	/// There are two overloads of the native exception constructor: one default-initialises ex, and
	/// one initialises ex from source. Each returns the object it was given.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SpecialName]
	public static unsafe extern exception* ExceptionConstruct(exception* ex);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SpecialName]
	public static unsafe extern exception* ExceptionConstruct(exception* ex, exception* source);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int DeleteObject(void* handle);

	/// <summary>
	/// The W variant takes UTF-16 text as ushort* with an explicit character count, so the text
	/// needs no terminator. The result is written through size.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int GetTextExtentPoint32W(HDC__* hdc, ushort* text, int length, tagSIZE* size);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int GetTextMetricsA(HDC__* hdc, tagTEXTMETRICA* metrics);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void* SelectObject(HDC__* hdc, void* handle);

	/// <summary>
	/// A DC obtained with GetDC for a window has to be handed back with ReleaseDC using the same
	/// window handle.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int ReleaseDC(HWND__* hwnd, HDC__* hdc);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HDC__* GetDC(HWND__* hwnd);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glEnd();

	/// <summary>
	/// Vertex, normal and colour calls are grouped into primitives only between glBegin(mode) and
	/// the matching glEnd.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glBegin(uint mode);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glClearColor(float red, float green, float blue, float alpha);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glClear(uint mask);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glColor3f(float red, float green, float blue);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glEnable(uint capability);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glVertex3d(double x, double y, double z);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glDisable(uint capability);

	/// <summary>
	/// AllocateNative has a native body. MatrixResize uses it to obtain matrix storage, four bytes
	/// per element.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern void* AllocateNative(uint size);

	/// <summary>
	/// wglMakeCurrent binds the rendering context to the DC for the calling thread. Later gl* calls
	/// on that thread act on whichever context is current.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int wglMakeCurrent(HDC__* hdc, HGLRC__* context);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glFinish();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int GetDeviceCaps(HDC__* hdc, int index);

	/// <summary>
	/// CreateDIBSection returns the bitmap handle and writes a pointer to its pixel memory through
	/// bits. That memory stays valid while the bitmap exists.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HBITMAP__* CreateDIBSection(HDC__* hdc, tagBITMAPINFO* info, uint usage, void** bits, void* section, uint offset);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HDC__* CreateCompatibleDC(HDC__* hdc);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int BitBlt(HDC__* destination, int x, int y, int width, int height, HDC__* source, int sourceX, int sourceY, uint rop);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int RestoreDC(HDC__* hdc, int savedState);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int DeleteDC(HDC__* hdc);

	/// <summary>
	/// SaveDC returns an identifier for the saved state, which RestoreDC later accepts to bring
	/// that state back.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int SaveDC(HDC__* hdc);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HGLRC__* wglCreateContext(HDC__* hdc);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("glu32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glScalef(float x, float y, float z);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glRotatef(float angle, float x, float y, float z);

	/// <summary>
	/// glMultMatrixf and glLoadMatrixf each read 16 floats in column-major order from the pointer.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glMultMatrixf(float* matrix);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glTranslatef(float x, float y, float z);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glLoadIdentity();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glMatrixMode(uint mode);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glLoadMatrixf(float* matrix);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern uint glGetError();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glPopMatrix();

	/// <summary>
	/// glGetIntegerv and glGetDoublev write as many values as the queried name defines, so the
	/// buffer has to be large enough. For example, a viewport query needs 4 ints and a matrix query
	/// needs 16 doubles.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glGetIntegerv(uint name, int* values);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glGetDoublev(uint name, double* values);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glPushMatrix();

	/// <summary>
	/// gluProject takes 16-double model and projection matrices and a 4-int viewport, the shapes
	/// returned by glGetDoublev and glGetIntegerv. It writes window coordinates and returns nonzero
	/// on success.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("glu32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int gluProject(double objX, double objY, double objZ, double* model, double* projection, int* viewport, double* winX, double* winY, double* winZ);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glDrawArrays(uint mode, int first, int count);

	/// <summary>
	/// glVertexPointer only records the pointer; the memory is read later, when glDrawArrays runs.
	/// VertexArrayFlush and VertexArrayDraw therefore set the pointers immediately before drawing.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glVertexPointer(int size, uint type, int stride, void* pointer);

	/// <summary>
	/// RegisterClassA returns a class atom, and zero means the class was not registered.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern ushort RegisterClassA(tagWNDCLASSA* windowClass);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HICON__* LoadCursorA(HINSTANCE__* instance, sbyte* cursorName);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glEnableClientState(uint array);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glBlendFunc(uint sourceFactor, uint destinationFactor);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glHint(uint target, uint mode);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glCullFace(uint mode);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glFrontFace(uint mode);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glDepthFunc(uint function);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glClearDepth(double depth);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glDisableClientState(uint array);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glAccum(uint operation, float value);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glLineStipple(int factor, ushort pattern);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glLineWidth(float width);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glMaterialfv(uint face, uint name, float* values);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glColor4f(float red, float green, float blue, float alpha);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glColor4fv(float* values);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glClipPlane(uint plane, double* equation);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glPolygonOffset(float factor, float units);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glLightModeli(uint name, int value);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern byte glIsEnabled(uint capability);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern uint GetKerningPairsA(HDC__* hdc, uint count, tagKERNINGPAIR* pairs);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glLightModelfv(uint name, float* values);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glLightf(uint light, uint name, float value);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glLightfv(uint light, uint name, float* values);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glEdgeFlag(byte flag);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glPolygonMode(uint face, uint mode);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern uint GetPaletteEntries(HPALETTE__* palette, uint start, uint count, tagPALETTEENTRY* entries);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HPALETTE__* CreatePalette(tagLOGPALETTE* palette);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int GetObjectA(void* handle, int size, void* buffer);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern uint RealizePalette(HDC__* hdc);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HPALETTE__* SelectPalette(HDC__* hdc, HPALETTE__* palette, int forceBackground);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern uint SetDIBColorTable(HDC__* hdc, uint start, uint count, tagRGBQUAD* colors);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glPointSize(float size);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int wglDeleteContext(HGLRC__* context);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glViewport(int x, int y, int width, int height);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern uint GetPixel(HDC__* hdc, int x, int y);

	/// <summary>
	/// SetPixelFormat is given an index obtained from ChoosePixelFormat. It must succeed on a DC
	/// before wglCreateContext can create a context for that DC.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int SetPixelFormat(HDC__* hdc, int format, tagPIXELFORMATDESCRIPTOR* descriptor);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int DescribePixelFormat(HDC__* hdc, int format, uint size, tagPIXELFORMATDESCRIPTOR* descriptor);

	/// <summary>
	/// ChoosePixelFormat returns the closest matching 1-based format index, or 0 when there is no
	/// match.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int ChoosePixelFormat(HDC__* hdc, tagPIXELFORMATDESCRIPTOR* descriptor);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glNormalPointer(uint type, int stride, void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glDeleteTextures(int count, uint* textures);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glTexImage2D(uint target, int level, int internalFormat, int width, int height, int border, uint format, uint type, void* pixels);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glPixelStorei(uint name, int value);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glBindTexture(uint target, uint texture);

	/// <summary>
	/// glGenTextures writes count texture names into the array. glDeleteTextures takes back the
	/// same kind of array.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glGenTextures(int count, uint* textures);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glTexGenfv(uint coord, uint name, float* values);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void glTexGeni(uint coord, uint name, int value);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glTexCoordPointer(int size, uint type, int stride, void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int InvalidateRect(HWND__* hwnd, tagRECT* rect, int erase);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HWND__* SetCapture(HWND__* hwnd);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ReleaseCapture();

	/// <summary>
	/// SwapBuffers presents the back buffer of a double-buffered DC.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int SwapBuffers(HDC__* hdc);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int MoveWindow(HWND__* hwnd, int x, int y, int width, int height, int repaint);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, void* pixels);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HWND__* GetParent(HWND__* hwnd);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int SendMessageA(HWND__* hwnd, uint message, uint wParam, int lParam);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int DestroyWindow(HWND__* hwnd);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int IsWindow(HWND__* hwnd);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern int SetWindowLongA(HWND__* hwnd, int index, int value);

	/// <summary>
	/// The A variants take zero-terminated ANSI byte strings, passed as sbyte*.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
	public static unsafe extern HWND__* CreateWindowExA(uint exStyle, sbyte* className, sbyte* windowName, uint style, int x, int y, int width, int height, HWND__* parent, HMENU__* menu, HINSTANCE__* instance, void* param);

	/// <summary>
	/// NativeInvoke has a native body and passes the target, value and data pointers through
	/// unchanged.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static unsafe extern int NativeInvoke(void* target, uint value, void* data);

	/// <summary>
	/// Copies the single 4-byte pointer that makes up the iterator and returns self, so the call
	/// can be chained.
	/// </summary>
	[SpecialName]
	public static unsafe std.c* PointerIteratorConstruct(std.c* self, std.c* _Iter)
	{
		*(int*)self = *(int*)_Iter;
		return self;
	}

	/// <summary>
	/// The iterator's only field is a pointer, which is returned reinterpreted as uint*.
	/// </summary>
	public static unsafe uint* PointerIteratorDereference(std.c* self)
	{
		return (uint*)(*(int*)self);
	}

	/// <summary>
	/// Offset 4 of the container holds the head node pointer. The end iterator is that head node
	/// itself, and iteration stops when it is reached.
	/// </summary>
	public static unsafe std.j.iterator* MapEnd(std.j* self, std.j.iterator* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// Two iterators are equal exactly when they point at the same node. Node contents are never
	/// compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool MapIteratorEquals(std.j.const_iterator* self, std.j.const_iterator* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Applies the same pointer test as MapIteratorEquals, inverted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool MapIteratorNotEquals(std.j.const_iterator* self, std.j.const_iterator* _Right)
	{
		int notEqual;
		if (*(int*)self == *(int*)_Right)
		{
			notEqual = 0;
		}
		else
		{
			notEqual = 1;
		}
		return notEqual != 0;
	}

	/// <summary>
	/// A default iterator holds a null node pointer.
	/// </summary>
	[SpecialName]
	public static unsafe std.j.iterator* MapIteratorConstruct(std.j.iterator* self)
	{
		*(int*)self = 0;
		return self;
	}

	/// <summary>
	/// The value part of a node starts 12 bytes in, after the left, parent and right links at
	/// offsets 0, 4 and 8.
	/// </summary>
	public static unsafe std.m* MapIteratorArrow(std.j.iterator* self)
	{
		return (std.m*)(*(int*)self + 12);
	}

	/// <summary>
	/// The uint key is the first field of the value at offset 12, so it shares its address with
	/// NodeValue.
	/// </summary>
	public static unsafe uint* NodeKey(std.o._Node* _Pnode)
	{
		return (uint*)((nint)_Pnode + 12);
	}

	/// <summary>
	/// The node that hw returns for the key is stored as the iterator's pointer.
	/// </summary>
	public static unsafe std.j.iterator* MapLowerBound(std.j* self, std.j.iterator* result, uint* _Keyval)
	{
		*(int*)result = (int)hw(self, _Keyval);
		return result;
	}

	/// <summary>
	/// Compares as unsigned, so a key of 4294967295 orders after 1 rather than before it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool KeyLess(std.l* self, uint* _Left, uint* _Right)
	{
		return (uint)(*(int*)_Left) < (uint)(*(int*)_Right);
	}

	/// <summary>
	/// The pair holds the uint key at offset 0 and the ushort value at offset 4. Bytes 6 and 7 are
	/// not written.
	/// </summary>
	[SpecialName]
	public static unsafe std.m* PairConstruct(std.m* self, uint* _Val1, ushort* _Val2)
	{
		*(int*)self = *(int*)_Val1;
		*(ushort*)((nint)self + 4) = *_Val2;
		return self;
	}

	/// <summary>
	/// Wraps the node pointer in a const iterator. No null or nil check is made.
	/// </summary>
	[SpecialName]
	public static unsafe std.j.const_iterator* MapConstIteratorConstruct(std.j.const_iterator* self, std.o._Node* _Pnode)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	public static unsafe std.o._Node* MapConstIteratorNode(std.j.const_iterator* self)
	{
		return (std.o._Node*)(*(int*)self);
	}

	[SpecialName]
	public static unsafe std.j.iterator* MapIteratorConstruct(std.j.iterator* self, std.o._Node* _Pnode)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	public static unsafe std.m* MapIteratorValue(std.j.iterator* self)
	{
		return (std.m*)(*(int*)self + 12);
	}

	/// <summary>
	/// The byte at offset 21 is nonzero on sentinel nodes. MapEraseSubtree stops its walk when it
	/// reaches such a node.
	/// </summary>
	public static unsafe sbyte* NodeIsNil(std.o._Node* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 21);
	}

	/// <summary>
	/// A node is laid out as left at 0, parent at 4, right at 8, value at 12, colour at 20 and nil
	/// flag at 21. This is 24 bytes in all, matching NodeAllocate.
	/// </summary>
	public static unsafe std.o._Node** NodeLeft(std.o._Node* _Pnode)
	{
		return (std.o._Node**)_Pnode;
	}

	public static unsafe std.o._Node** NodeParent(std.o._Node* _Pnode)
	{
		return (std.o._Node**)((nint)_Pnode + 4);
	}

	public static unsafe std.o._Node** NodeRight(std.o._Node* _Pnode)
	{
		return (std.o._Node**)((nint)_Pnode + 8);
	}

	public static unsafe std.m* NodeValue(std.o._Node* _Pnode)
	{
		return (std.m*)((nint)_Pnode + 12);
	}

	/// <summary>
	/// The root is kept in the head node's parent link, at offset 4 of the head. MapRootPointer
	/// returns the same address.
	/// </summary>
	public static unsafe std.o._Node** MapRoot(std.j* self)
	{
		return (std.o._Node**)(*(int*)((nint)self + 4) + 4);
	}

	public static unsafe uint* PairKey(std.m* _Val)
	{
		return (uint*)_Val;
	}

	[SpecialName]
	public static unsafe std.k* AllocatorConstruct(std.k* self, std.k* source)
	{
		return self;
	}

	public static unsafe void NodeDeallocate(std.aa* self, std.o._Node* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Advancing is delegated to il through a const view of the same iterator, which is then
	/// returned.
	/// </summary>
	public static unsafe std.j.iterator* MapIteratorIncrement(std.j.iterator* self)
	{
		il((std.j.const_iterator*)self);
		return self;
	}

	public static unsafe sbyte* NodeColor(std.o._Node* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 20);
	}

	public static unsafe uint MapMaxSize(std.j* self)
	{
		return 536870911u;
	}

	/// <summary>
	/// Returns the head node pointer stored at offset 4 of the container. Its left link, at offset
	/// 0, is what this pointer addresses.
	/// </summary>
	public static unsafe std.o._Node** MapHead(std.j* self)
	{
		return (std.o._Node**)(*(int*)((nint)self + 4));
	}

	/// <summary>
	/// The rightmost node is kept in the head node's right link, at offset 8.
	/// </summary>
	public static unsafe std.o._Node** MapRightmost(std.j* self)
	{
		return (std.o._Node**)(*(int*)((nint)self + 4) + 8);
	}

	public static unsafe std.o._Node** MapRootPointer(std.j* self)
	{
		return (std.o._Node**)(*(int*)((nint)self + 4) + 4);
	}

	public static unsafe uint AllocatorMaxSize(std.k* self)
	{
		return 536870911u;
	}

	/// <summary>
	/// Reserves 24 bytes per node, so 3 nodes take 72 bytes. The hint is ignored.
	/// </summary>
	public static unsafe std.o._Node* NodeAllocate(std.aa* self, uint _Count, void* hint)
	{
		return (std.o._Node*)@new(_Count * 24u);
	}

	public static unsafe std.o._Node* Allocate(uint _Count, std.o._Node* typeHint)
	{
		return (std.o._Node*)@new(_Count * 24u);
	}

	/// <summary>
	/// Placement delete does nothing, and placement new returns _Where without allocating. The size
	/// argument is ignored.
	/// </summary>
	public static unsafe void delete(void* block, void* place)
	{
	}

	public static unsafe void* @new(uint size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// The message string object sits 12 bytes into the error object.
	/// </summary>
	public static unsafe sbyte* LogicErrorMessage(std.logic_error* self)
	{
		return StringCStr((std.q*)((nint)self + 12));
	}

	/// <summary>
	/// The capacity field is at offset 24. At 16 or more, offset 4 holds a pointer to heap text.
	/// Below that, the characters are stored inline starting at offset 4. For example, a fresh
	/// string with capacity 15 returns self + 4.
	/// </summary>
	public static unsafe sbyte* StringCStr(std.q* self)
	{
		nint text;
		if (16u <= (uint)(*(int*)((nint)self + 24)))
		{
			text = *(int*)((nint)self + 4);
		}
		else
		{
			text = (nint)self + 4;
		}
		return (sbyte*)text;
	}

	/// <summary>
	/// The target is first put into the empty inline state: capacity 15, size 0 and a zero byte at
	/// offset 4. The whole of _Right, from position 0 with count uint.MaxValue, is then handed to
	/// ji.
	/// </summary>
	[SpecialName]
	public static unsafe std.q* StringConstruct(std.q* self, std.q* _Right)
	{
		*(int*)((nint)self + 24) = 15;
		*(int*)((nint)self + 20) = 0;
		*(sbyte*)((nint)self + 4) = 0;
		ji(self, _Right, 0u, uint.MaxValue);
		return self;
	}

	[SpecialName]
	public static unsafe std.ae* StringValConstruct(std.ae* self, std.ad* _Al)
	{
		return self;
	}

	[SpecialName]
	public static unsafe std.ad* CharAllocatorConstruct(std.ad* self, std.ad* source)
	{
		return self;
	}

	/// <summary>
	/// The heap buffer is freed only when _Built is true and the capacity shows heap storage. The
	/// string is then always reset to the empty inline state.
	/// </summary>
	public static unsafe void StringTidy(std.q* self, [MarshalAs(UnmanagedType.U1)] bool _Built)
	{
		if (_Built && 16u <= (uint)(*(int*)((nint)self + 24)))
		{
			delete((void*)(*(int*)((nint)self + 4)));
		}
		*(int*)((nint)self + 24) = 15;
		*(int*)((nint)self + 20) = 0;
		*(sbyte*)((nint)self + 4) = 0;
	}

	/// <summary>
	/// The count is ignored because delete frees the whole block.
	/// </summary>
	public static unsafe void CharDeallocate(std.ad* self, sbyte* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Uses the same inline-versus-heap test as StringCStr, with the threshold of 16 at offset 24.
	/// </summary>
	public static unsafe sbyte* StringPointer(std.q* self)
	{
		nint text;
		if (16u <= (uint)(*(int*)((nint)self + 24)))
		{
			text = *(int*)((nint)self + 4);
		}
		else
		{
			text = (nint)self + 4;
		}
		return (sbyte*)text;
	}

	public static unsafe void CharAssign(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	/// <summary>
	/// Returns the size field at offset 20. It is not recomputed from the text.
	/// </summary>
	public static unsafe uint StringSize(std.q* self)
	{
		return (uint)(*(int*)((nint)self + 20));
	}

	public static unsafe sbyte* CharMove(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		return (sbyte*)memmove((void*)_First1, (void*)_First2, _Count);
	}

	/// <summary>
	/// The limit is one less than uint.MaxValue.
	/// </summary>
	public static unsafe uint StringMaxSize(std.q* self)
	{
		return 4294967294u;
	}

	public static unsafe uint CharAllocatorMaxSize(std.ad* self)
	{
		return uint.MaxValue;
	}

	/// <summary>
	/// Characters are one byte each, so _Count is passed directly as the byte count.
	/// </summary>
	public static unsafe sbyte* CharAllocate(std.ad* self, uint _Count, void* hint)
	{
		return (sbyte*)@new(_Count);
	}

	public static unsafe sbyte* Allocate(uint _Count, sbyte* typeHint)
	{
		return (sbyte*)@new(_Count);
	}

	/// <summary>
	/// Behaves like StringTidy with _Built set to true: any heap text is freed, and the string
	/// returns to capacity 15, size 0 and an empty inline buffer.
	/// </summary>
	public static unsafe void StringRelease(std.q* self)
	{
		if (16u <= (uint)(*(int*)((nint)self + 24)))
		{
			delete((void*)(*(int*)((nint)self + 4)));
		}
		*(int*)((nint)self + 24) = 15;
		*(int*)((nint)self + 20) = 0;
		*(sbyte*)((nint)self + 4) = 0;
	}

	/// <summary>
	/// The length comes from strlen, so a zero byte inside _Ptr ends the copy at that point.
	/// </summary>
	[SpecialName]
	public static unsafe std.q* StringConstruct(std.q* self, sbyte* _Ptr)
	{
		*(int*)((nint)self + 24) = 15;
		*(int*)((nint)self + 20) = 0;
		*(sbyte*)((nint)self + 4) = 0;
		uint length = strlen(_Ptr);
		ji(self, _Ptr, length);
		return self;
	}

	[SpecialName]
	public static unsafe std.ad* CharAllocatorConstruct(std.ad* self)
	{
		return self;
	}

	/// <summary>
	/// Measures _Ptr with strlen and returns whatever ji returns for that length.
	/// </summary>
	public static unsafe std.q* StringAssign(std.q* self, sbyte* _Ptr)
	{
		uint length = strlen(_Ptr);
		return ji(self, _Ptr, length);
	}

	public static unsafe uint CharLength(sbyte* _First)
	{
		return strlen(_First);
	}

	/// <summary>
	/// The colour is four consecutive floats in red, green, blue, alpha order, all set to zero
	/// here.
	/// </summary>
	public static unsafe void ColorClear(Nevron.GLCore.l11lIll* self)
	{
		*(float*)self = 0f;
		*(float*)((nint)self + 4) = 0f;
		*(float*)((nint)self + 8) = 0f;
		*(float*)((nint)self + 12) = 0f;
	}

	[SpecialName]
	public static unsafe Nevron.GLCore.l11lIl1* Construct(Nevron.GLCore.l11lIl1* self)
	{
		return self;
	}

	public static unsafe System.Drawing.Bitmap CreateGradientBitmap(Nevron.GLCore.l11lIl1* self, Nevron.GLCore.GLAdvancedGradientDescription AdvancedGradientDescription, System.Drawing.Size szBitmap, [MarshalAs(UnmanagedType.U1)] bool bDither)
	{
		System.Drawing.Bitmap square;
		int size;
		bool resize;
		// Only a square request without dithering is rendered directly at its requested size, with
		// no scaling step.
		if (szBitmap.Width == szBitmap.Height && !bDither)
		{
			size = szBitmap.Width;
			resize = false;
		}
		else
		{
			// Otherwise the gradient is drawn on a square whose side is the larger dimension. A
			// 200x100 request becomes a 200x200 square that is later scaled to 200x100. A dithered
			// 64x64 request still passes through the scaling step, at the same size.
			if (szBitmap.Width >= szBitmap.Height)
			{
				size = szBitmap.Width;
			}
			else
			{
				size = szBitmap.Height;
			}
			resize = true;
		}
		square = new System.Drawing.Bitmap(size, size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		// ka is given the square bitmap, its side length and the gradient description.
		ka(self, square, size, AdvancedGradientDescription);
		if (!resize)
		{
			return square;
		}
		// The square is stretched onto a bitmap of the requested size, then the Graphics object
		// and the square are disposed. Only the scaled bitmap is returned.
		System.Drawing.Bitmap scaled;
		scaled = new System.Drawing.Bitmap(szBitmap.Width, szBitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(scaled);
		graphics.DrawImage(square, 0, 0, szBitmap.Width, szBitmap.Height);
		graphics.Dispose();
		square.Dispose();
		return scaled;
	}

	/// <summary>
	/// Only the first three floats are sent, so the alpha at offset 12 has no effect on this colour
	/// call.
	/// </summary>
	public static unsafe void ColorApply(Nevron.GLCore.l11lIll* self)
	{
		glColor3f(*(float*)self, *(float*)((nint)self + 4), *(float*)((nint)self + 8));
	}

	/// <summary>
	/// Leaves the z component at offset 8 unchanged.
	/// </summary>
	public static unsafe void VectorSetXY(Nevron.GLCore.l1lIl1I* self, float x, float y)
	{
		*(float*)self = x;
		*(float*)((nint)self + 4) = y;
	}

	/// <summary>
	/// Copies all three floats and returns self so assignments can be chained.
	/// </summary>
	public static unsafe Nevron.GLCore.l1lIl1I* VectorAssign(Nevron.GLCore.l1lIl1I* self, Nevron.GLCore.l1lIl1I* rSource)
	{
		*(float*)self = *(float*)rSource;
		*(float*)((nint)self + 4) = *(float*)((nint)rSource + 4);
		*(float*)((nint)self + 8) = *(float*)((nint)rSource + 8);
		return self;
	}

	public static unsafe void VectorVertex(Nevron.GLCore.l1lIl1I* self)
	{
		glVertex3f(*(float*)self, *(float*)((nint)self + 4), *(float*)((nint)self + 8));
	}

	public static unsafe void VectorNormal(Nevron.GLCore.l1lIl1I* self)
	{
		glNormal3f(*(float*)self, *(float*)((nint)self + 4), *(float*)((nint)self + 8));
	}

	/// <summary>
	/// The matrix data pointer is stored as an int at offset 12.
	/// </summary>
	public static unsafe float* MatrixData(Nevron.GLCore.l11111l* self)
	{
		return (float*)(*(int*)((nint)self + 12));
	}

	[SpecialName]
	public static unsafe Nevron.GLCore.l111111* Construct(Nevron.GLCore.l111111* self)
	{
		return self;
	}

	public static unsafe void VectorSet(Nevron.GLCore.l1lIl1I* self, float x, float y, float z)
	{
		*(float*)self = x;
		*(float*)((nint)self + 4) = y;
		*(float*)((nint)self + 8) = z;
	}

	/// <summary>
	/// Returns the Euclidean length, computed in double and narrowed to float. For example, (3, 4,
	/// 0) gives 5.
	/// </summary>
	public static unsafe float VectorLength(Nevron.GLCore.l1lIl1I* self)
	{
		float x;
		float y;
		float z = *(float*)((nint)self + 8);
		y = *(float*)((nint)self + 4);
		x = *(float*)self;
		return (float)Math.Sqrt((double)(x * x + y * y + z * z));
	}

	/// <summary>
	/// Writes the cross product vA x vB. For example, (1,0,0) x (0,1,0) gives (0,0,1). Components
	/// are written one at a time, so the inputs are read again after earlier components have
	/// already been stored into self.
	/// </summary>
	public static unsafe void VectorCross(Nevron.GLCore.l1lIl1I* self, Nevron.GLCore.l1lIl1I* vA, Nevron.GLCore.l1lIl1I* vB)
	{
		*(float*)self = *(float*)((nint)vB + 8) * *(float*)((nint)vA + 4) - *(float*)((nint)vA + 8) * *(float*)((nint)vB + 4);
		*(float*)((nint)self + 4) = *(float*)((nint)vA + 8) * *(float*)vB - *(float*)vA * *(float*)((nint)vB + 8);
		*(float*)((nint)self + 8) = *(float*)vA * *(float*)((nint)vB + 4) - *(float*)vB * *(float*)((nint)vA + 4);
	}

	/// <summary>
	/// A zero-length vector is left unchanged rather than divided by zero. Otherwise each component
	/// is multiplied by the inverse length, so (0, 3, 4) becomes (0, 0.6, 0.8).
	/// </summary>
	public static unsafe void VectorNormalize(Nevron.GLCore.l1lIl1I* self)
	{
		float inverse;
		float length;
		float x;
		float y;
		float z = *(float*)((nint)self + 8);
		y = *(float*)((nint)self + 4);
		x = *(float*)self;
		length = (float)Math.Sqrt((double)(x * x + y * y + z * z));
		if (length != 0.0)
		{
			inverse = 1f / length;
			*(float*)self = inverse * *(float*)self;
			*(float*)((nint)self + 4) = inverse * *(float*)((nint)self + 4);
			*(float*)((nint)self + 8) = inverse * *(float*)((nint)self + 8);
		}
	}

	/// <summary>
	/// The three data arrays are always released. The struct itself is deleted only when bit 0 of
	/// flags is set, and self is returned in both cases.
	/// </summary>
	public static unsafe void* VertexArrayDelete(Nevron.GLCore.GLVertexArray* self, uint flags)
	{
		VertexArrayRelease(self);
		if ((flags & 1u) != 0u)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	/// <summary>
	/// The construction work is done by kw, on the same memory viewed as a different type.
	/// </summary>
	[SpecialName]
	public static unsafe Nevron.GLCore.l1lIllI* WrapperConstruct(Nevron.GLCore.l1lIllI* self)
	{
		kw((std.f*)self);
		return self;
	}

	/// <summary>
	/// Follows the same flag rule as VertexArrayDelete: kt tears down the contents, and bit 0
	/// decides whether the block itself is deleted.
	/// </summary>
	public static unsafe void* WrapperDelete(Nevron.GLCore.l1lIllI* self, uint flags)
	{
		WrapperDestroy(self);
		if ((flags & 1u) != 0u)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	public static unsafe void WrapperDestroy(Nevron.GLCore.l1lIllI* self)
	{
		kt((std.f*)self);
	}

	/// <summary>
	/// Walks down the left spine in a loop and recurses only into each right child. At every step
	/// it erases the right subtree, steps to the left child, and deletes the node it just left.
	/// Recursion depth therefore follows right-branch depth, and the walk ends at the first node
	/// whose nil byte at offset 21 is set.
	/// </summary>
	public static unsafe void MapEraseSubtree(std.j* self, std.o._Node* _Rootnode)
	{
		std.o._Node* node = _Rootnode;
		if (*(sbyte*)((nint)_Rootnode + 21) == 0)
		{
			do
			{
				MapEraseSubtree(self, (std.o._Node*)(*(int*)((nint)node + 8)));
				node = (std.o._Node*)(*(int*)node);
				delete((void*)_Rootnode);
				_Rootnode = node;
			}
			while (*(sbyte*)((nint)node + 21) == 0);
		}
	}

	[SpecialName]
	public static unsafe std.k* AllocatorConstruct(std.k* self)
	{
		return self;
	}

	/// <summary>
	/// Passes the comparator value to lm on the same memory. The allocator argument is not used.
	/// </summary>
	[SpecialName]
	public static unsafe std.ax* TreeValConstruct(std.ax* self, std.l* _Parg, std.k* _Al)
	{
		lm((std.bb*)self, *_Parg);
		return self;
	}

	/// <summary>
	/// There is nothing to destroy here; node memory is freed only by delete, in NodeDeallocate and
	/// MapEraseSubtree.
	/// </summary>
	public static unsafe void NodeDestroy(std.aa* self, std.o._Node* _Ptr)
	{
	}

	public static unsafe void NodePointerDestroy(std.ay* self, std.o._Node** _Ptr)
	{
	}

	[SpecialName]
	public static unsafe std.ba* TreeNodConstruct(std.ba* self, std.l* _Parg, std.k* _Al)
	{
		lm((std.bb*)self, *_Parg);
		return self;
	}

	[SpecialName]
	public static unsafe std.o* TreeConstruct(std.o* self, std.l* _Parg, std.k* _Al)
	{
		lm((std.bb*)self, *_Parg);
		return self;
	}

	/// <summary>
	/// A null destination is skipped; otherwise the pointer value is copied into it.
	/// </summary>
	public static unsafe void NodePointerConstruct(std.ay* self, std.o._Node** _Ptr, std.o._Node** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	/// <summary>
	/// Stepping back is delegated to ln through a const view of the same iterator.
	/// </summary>
	public static unsafe std.j.iterator* MapIteratorDecrement(std.j.iterator* self)
	{
		ln((std.j.const_iterator*)self);
		return self;
	}

	public static unsafe void DestroyValue(std.o._Node* _Ptr)
	{
	}

	public static unsafe void DestroyValue(std.o._Node** _Ptr)
	{
	}

	/// <summary>
	/// The left byte is saved first because it is overwritten before being copied to the right.
	/// </summary>
	public static unsafe void SwapChars(sbyte* _Left, sbyte* _Right)
	{
		sbyte saved = *_Left;
		*_Left = *_Right;
		*_Right = saved;
	}

	[SpecialName]
	public static unsafe std.ay* NodePointerAllocatorConstruct(std.ay* self, std.k* source)
	{
		return self;
	}

	[SpecialName]
	public static unsafe std.aa* NodeAllocatorConstruct(std.aa* self, std.k* source)
	{
		return self;
	}

	public static unsafe void ConstructValue(std.o._Node** _Ptr, std.o._Node** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	/// <summary>
	/// Limits the value to the range 0 to 255, so 300 becomes 255 and -5 becomes 0. A NaN fails
	/// both comparisons and is returned unchanged.
	/// </summary>
	public static float ClampColorComponent(float fValue)
	{
		if (fValue < 0f)
		{
			fValue = 0f;
		}
		else if (fValue > 255f)
		{
			fValue = 255f;
		}
		return fValue;
	}

	[SpecialName]
	public static unsafe Nevron.GLCore.l11lIll* ColorConstruct(Nevron.GLCore.l11lIll* self)
	{
		*(float*)self = 0f;
		*(float*)((nint)self + 4) = 0f;
		*(float*)((nint)self + 8) = 0f;
		*(float*)((nint)self + 12) = 0f;
		return self;
	}

	/// <summary>
	/// Stores the four components in red, green, blue, alpha order, the layout that ColorApply
	/// reads from.
	/// </summary>
	[SpecialName]
	public static unsafe Nevron.GLCore.l11lIll* ColorConstruct(Nevron.GLCore.l11lIll* self, float Red, float Green, float Blue, float Alpha)
	{
		*(float*)self = Red;
		*(float*)((nint)self + 4) = Green;
		*(float*)((nint)self + 8) = Blue;
		*(float*)((nint)self + 12) = Alpha;
		return self;
	}

	/// <summary>
	/// Copies the managed GLVector's x, y and z into the native three-float layout.
	/// </summary>
	public static unsafe void VectorFromGLVector(Nevron.GLCore.l1lIl1I* self, ref Nevron.GLCore.GLVector rFrom)
	{
		*(float*)self = rFrom.x;
		*(float*)((nint)self + 4) = rFrom.y;
		*(float*)((nint)self + 8) = rFrom.z;
	}

	/// <summary>
	/// The first range counts as set only when both floats, at offsets 8 and 12, are nonzero. A
	/// range from 0 to 1.5 therefore reports false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool HasFirstRange(Nevron.GLCore.GLIntersectedPrimitiveInfo* self)
	{
		int isSet;
		if (*(float*)((nint)self + 8) != 0f && *(float*)((nint)self + 12) != 0f)
		{
			isSet = 1;
		}
		else
		{
			isSet = 0;
		}
		return (byte)isSet != 0;
	}

	/// <summary>
	/// Applies the same both-nonzero rule to the floats at offsets 16 and 20.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool HasSecondRange(Nevron.GLCore.GLIntersectedPrimitiveInfo* self)
	{
		int isSet;
		if (*(float*)((nint)self + 16) != 0f && *(float*)((nint)self + 20) != 0f)
		{
			isSet = 1;
		}
		else
		{
			isSet = 0;
		}
		return (byte)isSet != 0;
	}

	/// <summary>
	/// Adds rWith into self component by component and returns self.
	/// </summary>
	public static unsafe Nevron.GLCore.l1lIl1I* VectorAdd(Nevron.GLCore.l1lIl1I* self, Nevron.GLCore.l1lIl1I* rWith)
	{
		*(float*)self = *(float*)rWith + *(float*)self;
		*(float*)((nint)self + 4) = *(float*)((nint)rWith + 4) + *(float*)((nint)self + 4);
		*(float*)((nint)self + 8) = *(float*)((nint)rWith + 8) + *(float*)((nint)self + 8);
		return self;
	}

	[SpecialName]
	public static unsafe Nevron.GLCore.l11IlI1* Construct(Nevron.GLCore.l11IlI1* self)
	{
		return self;
	}

	/// <summary>
	/// Width is stored at offset 4 and height at offset 8, so a 3-wide, 2-high matrix has 6
	/// elements.
	/// </summary>
	public static unsafe int MatrixElementCount(Nevron.GLCore.l11111l* self)
	{
		return *(int*)((nint)self + 8) * *(int*)((nint)self + 4);
	}

	/// <summary>
	/// Sets the data pointer, width and height to zero without freeing anything. It is meant for
	/// fresh memory only. Offset 16 is set to 1 and is not read by the other helpers here.
	/// </summary>
	public static unsafe void MatrixInit(Nevron.GLCore.l11111l* self)
	{
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 16) = 1;
	}

	/// <summary>
	/// The old block is freed and the new pointer takes its place. Width and height are not changed
	/// to match the new data.
	/// </summary>
	public static unsafe void MatrixSetData(Nevron.GLCore.l11111l* self, float* pNewData)
	{
		delete((void*)(*(int*)((nint)self + 12)));
		*(int*)((nint)self + 12) = (int)pNewData;
	}

	/// <summary>
	/// Frees the data if there is any and sets width and height to zero. Offset 16 is left
	/// untouched.
	/// </summary>
	public static unsafe void MatrixFree(Nevron.GLCore.l11111l* self)
	{
		uint data = (uint)(*(int*)((nint)self + 12));
		if (data != 0u)
		{
			delete((void*)data);
			*(int*)((nint)self + 12) = 0;
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	/// <summary>
	/// Keeps the current height and goes through MatrixResize, so existing contents are cleared to
	/// zero.
	/// </summary>
	public static unsafe void MatrixSetWidth(Nevron.GLCore.l11111l* self, int nNewWidth)
	{
		MatrixResize(self, nNewWidth, *(int*)((nint)self + 8));
	}

	/// <summary>
	/// Keeps the current width and goes through MatrixResize, which also zero-fills.
	/// </summary>
	public static unsafe void MatrixSetHeight(Nevron.GLCore.l11111l* self, int nNewHeight)
	{
		MatrixResize(self, *(int*)((nint)self + 4), nNewHeight);
	}

	/// <summary>
	/// Storage is reallocated only when a dimension changes. It uses width times height times 4
	/// bytes, so a 4x4 matrix takes 64 bytes. MatrixFill then zeroes the matrix even when the size
	/// is unchanged, so contents never survive a resize.
	/// </summary>
	public static unsafe void MatrixResize(Nevron.GLCore.l11111l* self, int nNewWidth, int nNewHeight)
	{
		if (nNewWidth != *(int*)((nint)self + 4) || nNewHeight != *(int*)((nint)self + 8))
		{
			MatrixFree(self);
			*(int*)((nint)self + 8) = nNewHeight;
			*(int*)((nint)self + 4) = nNewWidth;
			*(int*)((nint)self + 12) = (int)AllocateNative((uint)(nNewWidth * nNewHeight << 2));
		}
		MatrixFill(self, 0f);
	}

	/// <summary>
	/// Calls mw with Value for every column and row pair. The height is read again after each
	/// write.
	/// </summary>
	public static unsafe void MatrixFill(Nevron.GLCore.l11111l* self, float Value)
	{
		int row;
		int column;
		column = 0;
		if (0 < *(int*)((nint)self + 4))
		{
			int height = *(int*)((nint)self + 8);
			do
			{
				row = 0;
				if (0 < height)
				{
					do
					{
						mw(self, row, column, Value);
						row++;
						height = *(int*)((nint)self + 8);
					}
					while (row < height);
				}
				column++;
			}
			while (column < *(int*)((nint)self + 4));
		}
	}

	/// <summary>
	/// Runs only when self's width equals rWith's height; otherwise rResult is returned untouched.
	/// Each cell at a given row and column receives the sum, over the shared dimension, of mv(self,
	/// row, inner) times mv(rWith, inner, column). rResult is not resized here.
	/// </summary>
	public static unsafe Nevron.GLCore.l11111l* MatrixMultiply(Nevron.GLCore.l11111l* self, Nevron.GLCore.l11111l* rWith, Nevron.GLCore.l11111l* rResult)
	{
		if (*(int*)((nint)self + 4) != *(int*)((nint)rWith + 8))
		{
			return rResult;
		}
		int inner;
		int row;
		int column = 0;
		if (0 < *(int*)((nint)rWith + 4))
		{
			float sum;
			int height = *(int*)((nint)self + 8);
			do
			{
				row = 0;
				if (0 < height)
				{
					do
					{
						sum = 0f;
						inner = 0;
						int innerCount = *(int*)((nint)rWith + 8);
						if (0 < innerCount)
						{
							do
							{
								sum = mv(self, row, inner) * mv(rWith, inner, column) + sum;
								inner++;
							}
							while (inner < innerCount);
						}
						mw(rResult, row, column, sum);
						row++;
						height = *(int*)((nint)self + 8);
					}
					while (row < height);
				}
				column++;
			}
			while (column < *(int*)((nint)rWith + 4));
		}
		return rResult;
	}

	/// <summary>
	/// Zeroes the matrix first, then puts 1 on the diagonal only if the matrix is square. A
	/// non-square matrix is left all zeros.
	/// </summary>
	public static unsafe void MatrixSetIdentity(Nevron.GLCore.l11111l* self)
	{
		MatrixClear(self);
		int index;
		int width = *(int*)((nint)self + 4);
		if (*(int*)((nint)self + 8) == width)
		{
			index = 0;
			if (0 < width)
			{
				do
				{
					mw(self, index, index, 1f);
					index++;
				}
				while (index < *(int*)((nint)self + 4));
			}
		}
	}

	public static unsafe void MatrixClear(Nevron.GLCore.l11111l* self)
	{
		MatrixFill(self, 0f);
	}

	public static unsafe void ToGrayscale(byte nRed, byte nGreen, byte nBlue, byte* nGSRed, byte* nGSGreen, byte* nGSBlue)
	{
		byte gray;
		int green;
		int red;
		red = (int)nRed;
		green = (int)nGreen;
		// The colour's length is scaled so that white maps to white: sqrt(3 x 255 squared) is
		// about 441.67, which times 0.0022641197 times 255 gives about 255. Black gives 0. The
		// result is then masked to a byte.
		gray = (byte)((uint)(double)((float)Math.Sqrt((double)((int)nBlue * (int)nBlue + green * green + red * red)) * 0.0022641197f * 255f) & 255u);
		*nGSRed = gray;
		*nGSGreen = gray;
		*nGSBlue = *nGSRed;
	}

	/// <summary>
	/// Rotates the vector in the xy plane by fAngle radians and leaves z alone. The new x is held
	/// in a local because the new y needs the old x. For example, (1, 0) rotated by pi/2 becomes
	/// about (0, 1).
	/// </summary>
	public static unsafe void VectorRotate(Nevron.GLCore.l1lIl1I* self, float fAngle)
	{
		float sin;
		float cos;
		cos = (float)Math.Cos((double)fAngle);
		sin = (float)Math.Sin((double)fAngle);
		float x = *(float*)self * cos - *(float*)((nint)self + 4) * sin;
		*(float*)((nint)self + 4) = *(float*)((nint)self + 4) * cos + *(float*)self * sin;
		*(float*)self = x;
	}

	/// <summary>
	/// Writes v rotated about the z axis into self and copies v's z unchanged.
	/// </summary>
	public static unsafe void VectorRotate(Nevron.GLCore.l1lIl1I* self, Nevron.GLCore.l1lIl1I* v, float fAngle)
	{
		float sin;
		float cos;
		cos = (float)Math.Cos((double)fAngle);
		sin = (float)Math.Sin((double)fAngle);
		*(float*)self = *(float*)v * cos - *(float*)((nint)v + 4) * sin;
		*(float*)((nint)self + 4) = *(float*)((nint)v + 4) * cos + *(float*)v * sin;
		*(float*)((nint)self + 8) = *(float*)((nint)v + 8);
	}

	[SpecialName]
	public static unsafe Nevron.GLCore.l111Ill* Construct(Nevron.GLCore.l111Ill* self)
	{
		return self;
	}

	/// <summary>
	/// The plane is stored as the normal's three components followed by d = -(n . p). For example,
	/// n = (0,0,1) with p = (0,0,5) gives d = -5, which is the plane z = 5.
	/// </summary>
	public static unsafe void PlaneFromNormalAndPoint(Nevron.GLCore.l111Ill* self, Nevron.GLCore.l1lIl1I* vecNormal, Nevron.GLCore.l1lIl1I* vecPoint)
	{
		*(float*)self = *(float*)vecNormal;
		*(float*)((nint)self + 4) = *(float*)((nint)vecNormal + 4);
		float normalZ = *(float*)((nint)vecNormal + 8);
		*(float*)((nint)self + 8) = normalZ;
		*(float*)((nint)self + 12) = -(*(float*)((nint)vecPoint + 8) * normalZ + *(float*)((nint)vecPoint + 4) * *(float*)((nint)self + 4) + *(float*)vecPoint * *(float*)self);
	}

	/// <summary>
	/// Scales all three components in place and returns self.
	/// </summary>
	public static unsafe Nevron.GLCore.l1lIl1I* VectorScale(Nevron.GLCore.l1lIl1I* self, float fMul)
	{
		*(float*)self = *(float*)self * fMul;
		*(float*)((nint)self + 4) = *(float*)((nint)self + 4) * fMul;
		*(float*)((nint)self + 8) = *(float*)((nint)self + 8) * fMul;
		return self;
	}

	/// <summary>
	/// The first angle range occupies offsets 24 and 28 of this struct, and the second range
	/// occupies 32 and 36.
	/// </summary>
	public static unsafe void SetFirstAngleRange(Nevron.GLCore.l1IlllI* self, float fStart, float fEnd)
	{
		*(float*)((nint)self + 24) = fStart;
		*(float*)((nint)self + 28) = fEnd;
	}

	public static unsafe void SetSecondAngleRange(Nevron.GLCore.l1IlllI* self, float fStart, float fEnd)
	{
		*(float*)((nint)self + 32) = fStart;
		*(float*)((nint)self + 36) = fEnd;
	}

	/// <summary>
	/// Splits the range from offset 24 to offset 28 into steps and calls nh once per slice, with
	/// the last slice ending exactly at the range end. For 0 to 1 with a step of 0.4, the slices
	/// are (0, 0.4), (0.4, 0.8) and (0.8, 1). If one step already reaches the end, there is a
	/// single call. The step must be positive for the loop to end.
	/// </summary>
	public static unsafe void TessellateAngles(Nevron.GLCore.l1IlllI* self, float fIncrementAngle)
	{
		float next;
		float current = *(float*)((nint)self + 24);
		next = current + fIncrementAngle;
		if (next < *(float*)((nint)self + 28))
		{
			do
			{
				nh(self, fIncrementAngle, current, next);
				current = next;
				next = next + fIncrementAngle;
			}
			while (next < *(float*)((nint)self + 28));
		}
		nh(self, fIncrementAngle, current, *(float*)((nint)self + 28));
	}

	public static unsafe void VectorZero(Nevron.GLCore.l1lIl1I* self)
	{
		*(float*)self = 0f;
		*(float*)((nint)self + 4) = 0f;
		*(float*)((nint)self + 8) = 0f;
	}

	/// <summary>
	/// Scales the vector to length fUnitLength and leaves a zero vector unchanged. For example, (3,
	/// 4, 0) with a unit length of 10 has length 5 and becomes (6, 8, 0).
	/// </summary>
	public static unsafe void VectorNormalize(Nevron.GLCore.l1lIl1I* self, float fUnitLength)
	{
		float inverse;
		float length;
		float x;
		float y;
		float z = *(float*)((nint)self + 8);
		y = *(float*)((nint)self + 4);
		x = *(float*)self;
		length = (float)Math.Sqrt((double)(x * x + y * y + z * z));
		if (length != 0.0)
		{
			inverse = 1f / length;
			*(float*)self = *(float*)self * fUnitLength * inverse;
			*(float*)((nint)self + 4) = fUnitLength * *(float*)((nint)self + 4) * inverse;
			*(float*)((nint)self + 8) = fUnitLength * *(float*)((nint)self + 8) * inverse;
		}
	}

	/// <summary>
	/// Copies the plane's four floats (normal x, y, z and d) into the array, which must hold at
	/// least four floats.
	/// </summary>
	public static unsafe void PlaneToArray(Nevron.GLCore.l111Ill* self, float* arrValues)
	{
		*arrValues = *(float*)self;
		*(float*)((nint)arrValues + 4) = *(float*)((nint)self + 4);
		*(float*)((nint)arrValues + 8) = *(float*)((nint)self + 8);
		*(float*)((nint)arrValues + 12) = *(float*)((nint)self + 12);
	}

	/// <summary>
	/// The layout is: mode at 0 (starting at 4), then vertex, normal and texture-coordinate array
	/// pointers at 4, 8 and 12, the pending count at 16 and the capacity at 20. Pointers and
	/// capacity start at zero.
	/// </summary>
	[SpecialName]
	public static unsafe Nevron.GLCore.GLVertexArray* VertexArrayConstruct(Nevron.GLCore.GLVertexArray* self)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		*(int*)self = 4;
		*(int*)((nint)self + 16) = 0;
		*(int*)((nint)self + 20) = 0;
		return self;
	}

	/// <summary>
	/// Each non-null array is released through ReleaseNative and its pointer cleared, so calling
	/// this twice does no harm. The mode, count and capacity are not changed.
	/// </summary>
	public static unsafe void VertexArrayRelease(Nevron.GLCore.GLVertexArray* self)
	{
		uint texCoords;
		uint normals;
		uint vertices = (uint)(*(int*)((nint)self + 4));
		if (vertices != 0u)
		{
			ReleaseNative((void*)vertices);
			*(int*)((nint)self + 4) = 0;
		}
		normals = (uint)(*(int*)((nint)self + 8));
		if (normals != 0u)
		{
			ReleaseNative((void*)normals);
			*(int*)((nint)self + 8) = 0;
		}
		texCoords = (uint)(*(int*)((nint)self + 12));
		if (texCoords != 0u)
		{
			ReleaseNative((void*)texCoords);
			*(int*)((nint)self + 12) = 0;
		}
	}

	/// <summary>
	/// Sets the mode and count directly and hands out the base vertex and normal pointers, with no
	/// offset and no flush of earlier content.
	/// </summary>
	public static unsafe void VertexArraySet(Nevron.GLCore.GLVertexArray* self, uint mode, int nVertices, Nevron.GLCore.l1lIl1I** pV, Nevron.GLCore.l1lIl1I** pN)
	{
		*(int*)self = (int)mode;
		*(int*)((nint)self + 16) = nVertices;
		*(int*)pV = *(int*)((nint)self + 4);
		*(int*)pN = *(int*)((nint)self + 8);
	}

	/// <summary>
	/// Does the same as the two-pointer overload but hands out only the vertex pointer.
	/// </summary>
	public static unsafe void VertexArraySet(Nevron.GLCore.GLVertexArray* self, uint mode, int nVertices, Nevron.GLCore.l1lIl1I** pV)
	{
		*(int*)self = (int)mode;
		*(int*)((nint)self + 16) = nVertices;
		*(int*)pV = *(int*)((nint)self + 4);
	}

	/// <summary>
	/// Switching mode draws any pending vertices first and then records the new mode. In the same
	/// mode, the batch is drawn only if it would go past capacity. The returned pointers sit at the
	/// current count, 12 bytes per vertex: with 10 pending and a request for 4, pV is the vertex
	/// base plus 120 and the count becomes 14.
	/// </summary>
	public static unsafe void VertexArrayReserve(Nevron.GLCore.GLVertexArray* self, uint mode, int nVertices, Nevron.GLCore.l1lIl1I** pV, Nevron.GLCore.l1lIl1I** pN)
	{
		Nevron.GLCore.GLVertexArray* countField;
		if ((int)mode != *(int*)self)
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField > 0)
			{
				VertexArrayDraw(self);
			}
			*(int*)self = (int)mode;
		}
		else
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField + nVertices > *(int*)((nint)self + 20))
			{
				VertexArrayDraw(self);
			}
		}
		*(int*)pV = *(int*)countField * 12 + *(int*)((nint)self + 4);
		*(int*)pN = *(int*)countField * 12 + *(int*)((nint)self + 8);
		*(int*)countField = *(int*)countField + nVertices;
	}

	/// <summary>
	/// Follows the same flush rules as the other Reserve overloads. Texture coordinates are two
	/// floats, so their pointer advances 8 bytes per vertex while positions advance 12.
	/// </summary>
	public static unsafe void VertexArrayReserve(Nevron.GLCore.GLVertexArray* self, uint mode, int nVertices, Nevron.GLCore.l1lIl1I** pV, Nevron.GLCore.GLInternal2DVector** pT)
	{
		Nevron.GLCore.GLVertexArray* countField;
		if ((int)mode != *(int*)self)
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField > 0)
			{
				VertexArrayDraw(self);
			}
			*(int*)self = (int)mode;
		}
		else
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField + nVertices > *(int*)((nint)self + 20))
			{
				VertexArrayDraw(self);
			}
		}
		*(int*)pV = *(int*)countField * 12 + *(int*)((nint)self + 4);
		*(int*)pT = *(int*)countField * 8 + *(int*)((nint)self + 12);
		*(int*)countField = *(int*)countField + nVertices;
	}

	/// <summary>
	/// Hands out vertex, normal and texture pointers at the same vertex index, so the three arrays
	/// stay aligned after the count grows.
	/// </summary>
	public static unsafe void VertexArrayReserve(Nevron.GLCore.GLVertexArray* self, uint mode, int nVertices, Nevron.GLCore.l1lIl1I** pV, Nevron.GLCore.l1lIl1I** pN, Nevron.GLCore.GLInternal2DVector** pT)
	{
		Nevron.GLCore.GLVertexArray* countField;
		if ((int)mode != *(int*)self)
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField > 0)
			{
				VertexArrayDraw(self);
			}
			*(int*)self = (int)mode;
		}
		else
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField + nVertices > *(int*)((nint)self + 20))
			{
				VertexArrayDraw(self);
			}
		}
		*(int*)pV = *(int*)countField * 12 + *(int*)((nint)self + 4);
		*(int*)pN = *(int*)countField * 12 + *(int*)((nint)self + 8);
		*(int*)pT = *(int*)countField * 8 + *(int*)((nint)self + 12);
		*(int*)countField = *(int*)countField + nVertices;
	}

	/// <summary>
	/// This position-only overload follows the same mode and capacity flush rules. It advances only
	/// the vertex pointer.
	/// </summary>
	public static unsafe void VertexArrayReserve(Nevron.GLCore.GLVertexArray* self, uint mode, int nVertices, Nevron.GLCore.l1lIl1I** pV)
	{
		Nevron.GLCore.GLVertexArray* countField;
		if ((int)mode != *(int*)self)
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField > 0)
			{
				VertexArrayDraw(self);
			}
			*(int*)self = (int)mode;
		}
		else
		{
			countField = (Nevron.GLCore.GLVertexArray*)((nint)self + 16);
			if (*(int*)countField + nVertices > *(int*)((nint)self + 20))
			{
				VertexArrayDraw(self);
			}
		}
		*(int*)pV = *(int*)countField * 12 + *(int*)((nint)self + 4);
		*(int*)countField = *(int*)countField + nVertices;
	}

	/// <summary>
	/// Submits nothing when the count is zero. Otherwise it points OpenGL at all three arrays,
	/// draws count vertices in the stored mode, and resets the count so the next Reserve starts
	/// from the array bases.
	/// </summary>
	public static unsafe void VertexArrayFlush(Nevron.GLCore.GLVertexArray* self)
	{
		if (*(int*)((nint)self + 16) > 0)
		{
			glVertexPointer(3, 5126u, 0, (void*)(*(int*)((nint)self + 4)));
			glNormalPointer(5126u, 0, (void*)(*(int*)((nint)self + 8)));
			glTexCoordPointer(2, 5126u, 0, (void*)(*(int*)((nint)self + 12)));
			glDrawArrays((uint)(*(int*)self), 0, *(int*)((nint)self + 16));
			*(int*)((nint)self + 16) = 0;
		}
	}

	/// <summary>
	/// Does the same as VertexArrayFlush but without the zero check, so glDrawArrays is called even
	/// for an empty batch. Reserve calls it when the mode changes or capacity is exceeded.
	/// </summary>
	public static unsafe void VertexArrayDraw(Nevron.GLCore.GLVertexArray* self)
	{
		glVertexPointer(3, 5126u, 0, (void*)(*(int*)((nint)self + 4)));
		glNormalPointer(5126u, 0, (void*)(*(int*)((nint)self + 8)));
		glTexCoordPointer(2, 5126u, 0, (void*)(*(int*)((nint)self + 12)));
		glDrawArrays((uint)(*(int*)self), 0, *(int*)((nint)self + 16));
		*(int*)((nint)self + 16) = 0;
	}

	/// <summary>
	/// Submits positions only and leaves the count in place, so the same batch can be drawn again.
	/// </summary>
	public static unsafe void VertexArrayDrawPositions(Nevron.GLCore.GLVertexArray* self)
	{
		glVertexPointer(3, 5126u, 0, (void*)(*(int*)((nint)self + 4)));
		glDrawArrays((uint)(*(int*)self), 0, *(int*)((nint)self + 16));
	}

	/// <summary>
	/// Submits positions only and then resets the count, starting a new batch.
	/// </summary>
	public static unsafe void VertexArrayFlushPositions(Nevron.GLCore.GLVertexArray* self)
	{
		glVertexPointer(3, 5126u, 0, (void*)(*(int*)((nint)self + 4)));
		glDrawArrays((uint)(*(int*)self), 0, *(int*)((nint)self + 16));
		*(int*)((nint)self + 16) = 0;
	}

	[SpecialName]
	public static unsafe std.cj* VectorBaseConstruct(std.cj* self, std.cj* source)
	{
		return self;
	}

	/// <summary>
	/// Begin is the first-element pointer at offset 4. End is at offset 8, and the capacity end is
	/// at 12.
	/// </summary>
	public static unsafe std.ck* UIntVectorBegin(std.cm* self, std.ck* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// An empty vector has a null first pointer and reports 0. Otherwise the size is the byte
	/// distance divided by 4, so pointers 16 bytes apart give 4.
	/// </summary>
	public static unsafe uint UIntVectorSize(std.cm* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int size;
		if (first == 0u)
		{
			size = 0;
		}
		else
		{
			size = *(int*)((nint)self + 8) - (int)first >> 2;
		}
		return (uint)size;
	}

	/// <summary>
	/// 1073741823 times 4 bytes is 4294967292, the largest byte count that still fits in a uint.
	/// </summary>
	public static unsafe uint UIntVectorMaxSize(std.cm* self)
	{
		return 1073741823u;
	}

	[SpecialName]
	public static unsafe std.cl* UIntAllocatorConstruct(std.cl* self, std.cl* source)
	{
		return self;
	}

	/// <summary>
	/// Four bytes per element, so a count of 5 requests 20 bytes. The hint is ignored.
	/// </summary>
	public static unsafe uint* UIntAllocate(std.cl* self, uint _Count, void* hint)
	{
		return (uint*)@new(_Count << 2);
	}

	public static unsafe void UIntDeallocate(std.cl* self, uint* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	public static unsafe uint UIntAllocatorMaxSize(std.cl* self)
	{
		return 1073741823u;
	}

	/// <summary>
	/// All three pointers are cleared first. A capacity of zero returns false and allocates
	/// nothing. Above the element limit, oh is called instead of allocating. Otherwise begin and
	/// end both point at the new block and the capacity end is the block plus the byte count, for
	/// example 8 elements giving 32 bytes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool UIntVectorBuy(std.cm* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0u)
		{
			return false;
		}
		if (1073741823u < _Capacity)
		{
			oh(self);
		}
		else
		{
			int block;
			uint byteCount = _Capacity * 4u;
			block = (int)@new(byteCount);
			*(int*)((nint)self + 4) = block;
			*(int*)((nint)self + 8) = block;
			*(int*)((nint)self + 12) = (int)byteCount + block;
		}
		return true;
	}

	public static unsafe void UIntVectorDestroy(std.cm* self, uint* _First, uint* _Last)
	{
	}

	/// <summary>
	/// Frees the block if there is one and clears all three pointers, leaving an empty vector that
	/// UIntVectorSize reports as 0.
	/// </summary>
	public static unsafe void UIntVectorTidy(std.cm* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0u)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	[SpecialName]
	public static unsafe std.co* UIntVectorValConstruct(std.co* self, std.cl* _Al)
	{
		return self;
	}

	[SpecialName]
	public static unsafe std.ck* UIntIteratorConstruct(std.ck* self, uint* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	/// <summary>
	/// The end iterator is the pointer at offset 8, one past the last element in use.
	/// </summary>
	public static unsafe std.ck* UIntVectorEnd(std.cm* self, std.ck* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	public static unsafe uint* Allocate(uint _Count, uint* typeHint)
	{
		return (uint*)@new(_Count << 2);
	}

	/// <summary>
	/// Copies the range [_First, _Last) into uninitialized memory at _Ptr, using self viewed as the
	/// allocator.
	/// </summary>
	public static unsafe uint* UIntVectorCopy(std.cm* self, std.ck _First, std.ck _Last, uint* _Ptr)
	{
		return UninitializedCopy(_First, _Last, _Ptr, (std.cl*)self);
	}

	public static unsafe void DestroyRange(uint* _First, uint* _Last, std.cl* _Al)
	{
	}

	/// <summary>
	/// Passes a default iterator-category tag along with the range, destination and allocator to
	/// ox, and returns its result.
	/// </summary>
	public static unsafe uint* UninitializedCopy(std.ck _First, std.ck _Last, uint* _Dest, std.cl* _Al)
	{
		std._Nonscalar_ptr_iterator_tag category = default(std._Nonscalar_ptr_iterator_tag);
		return ox(_First, _Last, _Dest, _Al, category);
	}

	/// <summary>
	/// Each overload returns a default tag value that holds no data of its own.
	/// </summary>
	public static unsafe std._Nonscalar_ptr_iterator_tag PointerCategory(std.ck* first, uint** second)
	{
		std._Nonscalar_ptr_iterator_tag category = default(std._Nonscalar_ptr_iterator_tag);
		return category;
	}

	public static unsafe std._Nonscalar_ptr_iterator_tag PointerCategory(uint** first, uint** second)
	{
		std._Nonscalar_ptr_iterator_tag category = default(std._Nonscalar_ptr_iterator_tag);
		return category;
	}

	public static unsafe void DestroyRange(uint* _First, uint* _Last, std.cl* _Al, std._Nonscalar_ptr_iterator_tag category)
	{
	}

	/// <summary>
	/// Stores *_Val into *_Ptr, skipping a null destination.
	/// </summary>
	public static unsafe void UIntConstruct(std.cl* self, uint* _Ptr, uint* _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	public static unsafe void UIntDestroy(std.cl* self, uint* _Ptr)
	{
	}

	public static unsafe uint* UIntIteratorDereference(std.ck* self)
	{
		return (uint*)(*(int*)self);
	}

	/// <summary>
	/// Steps forward by one 4-byte element.
	/// </summary>
	public static unsafe std.ck* UIntIteratorIncrement(std.ck* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool UIntIteratorEquals(std.ck* self, std.ck* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool UIntIteratorNotEquals(std.ck* self, std.ck* _Right)
	{
		int notEqual;
		if (*(int*)self == *(int*)_Right)
		{
			notEqual = 0;
		}
		else
		{
			notEqual = 1;
		}
		return notEqual != 0;
	}

	/// <summary>
	/// Copies the uint into the destination unless the destination pointer is null.
	/// </summary>
	public static unsafe void ConstructValue(uint* _Ptr, uint* _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	/// <summary>
	/// A uint needs no teardown, so this does nothing.
	/// </summary>
	public static unsafe void DestroyValue(uint* _Ptr)
	{
	}
}
