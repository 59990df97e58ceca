// Stand-in for the CSGL12 OpenGL binding, which no package registry serves. It holds only the
// members that Taltalia calls and hands every call to this machine's OpenGL (Mesa's libGL.so.1);
// the control makes a GLX context on its X11 window (Mono's Windows Forms on X11).
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CSGL12
{
    public enum GLenum
    {
        GL_FRAGMENT_SHADER_ARB = 0x8B30,
        GL_VERTEX_SHADER_ARB = 0x8B31,
        GL_COMPILE_STATUS_ARB = 0x8B81,
        GL_LINK_STATUS_ARB = 0x8B82
    }

    public class GL
    {
        public const int GL_NO_ERROR = 0;
        public const int GL_QUADS = 0x0007;
        public const int GL_DEPTH_BUFFER_BIT = 0x0100;
        public const int GL_LEQUAL = 0x0203;
        public const int GL_SRC_ALPHA = 0x0302;
        public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const int GL_STENCIL_BUFFER_BIT = 0x0400;
        public const int GL_FRONT = 0x0404;
        public const int GL_BACK = 0x0405;
        public const int GL_INVALID_ENUM = 0x0500;
        public const int GL_INVALID_VALUE = 0x0501;
        public const int GL_INVALID_OPERATION = 0x0502;
        public const int GL_STACK_OVERFLOW = 0x0503;
        public const int GL_STACK_UNDERFLOW = 0x0504;
        public const int GL_OUT_OF_MEMORY = 0x0505;
        public const int GL_CULL_FACE = 0x0B44;
        public const int GL_DEPTH_TEST = 0x0B71;
        public const int GL_MODELVIEW_MATRIX = 0x0BA6;
        public const int GL_BLEND = 0x0BE2;
        public const int GL_TEXTURE_1D = 0x0DE0;
        public const int GL_TEXTURE_2D = 0x0DE1;
        public const int GL_UNSIGNED_BYTE = 0x1401;
        public const int GL_FLOAT = 0x1406;
        public const int GL_MODELVIEW = 0x1700;
        public const int GL_PROJECTION = 0x1701;
        public const int GL_DEPTH_COMPONENT = 0x1902;
        public const int GL_ALPHA = 0x1906;
        public const int GL_RGBA = 0x1908;
        public const int GL_NEAREST = 0x2600;
        public const int GL_LINEAR = 0x2601;
        public const int GL_TEXTURE_MAG_FILTER = 0x2800;
        public const int GL_TEXTURE_MIN_FILTER = 0x2801;
        public const int GL_TEXTURE_WRAP_S = 0x2802;
        public const int GL_TEXTURE_WRAP_T = 0x2803;
        public const int GL_REPEAT = 0x2901;
        public const int GL_COLOR_BUFFER_BIT = 0x4000;
        public const int GL_TABLE_TOO_LARGE = 0x8031;
        public const int GL_INTENSITY = 0x8049;
        public const int GL_RGBA8 = 0x8058;
        public const int GL_TEXTURE_3D = 0x806F;
        public const int GL_TEXTURE_WRAP_R = 0x8072;
        public const int GL_BGRA = 0x80E1;
        public const int GL_CLAMP_TO_EDGE = 0x812F;
        public const int GL_GENERATE_MIPMAP = 0x8191;
        public const int GL_DEPTH_COMPONENT24 = 0x81A6;
        public const int GL_TEXTURE0 = 0x84C0;
        public const int GL_TEXTURE1 = 0x84C1;
        public const int GL_DEPTH_TEXTURE_MODE_ARB = 0x884B;
        public const int GL_TEXTURE_COMPARE_MODE_ARB = 0x884C;
        public const int GL_TEXTURE_COMPARE_FUNC_ARB = 0x884D;
        public const int GL_COMPARE_R_TO_TEXTURE = 0x884E;
        public const int GL_FRAMEBUFFER_COMPLETE_EXT = 0x8CD5;
        public const int GL_FRAMEBUFFER_INCOMPLETE_ATTACHMENT_EXT = 0x8CD6;
        public const int GL_FRAMEBUFFER_INCOMPLETE_MISSING_ATTACHMENT_EXT = 0x8CD7;
        public const int GL_FRAMEBUFFER_INCOMPLETE_DIMENSIONS_EXT = 0x8CD9;
        public const int GL_FRAMEBUFFER_INCOMPLETE_FORMATS_EXT = 0x8CDA;
        public const int GL_FRAMEBUFFER_INCOMPLETE_DRAW_BUFFER_EXT = 0x8CDB;
        public const int GL_FRAMEBUFFER_INCOMPLETE_READ_BUFFER_EXT = 0x8CDC;
        public const int GL_FRAMEBUFFER_UNSUPPORTED_EXT = 0x8CDD;
        public const int GL_COLOR_ATTACHMENT0_EXT = 0x8CE0;
        public const int GL_DEPTH_ATTACHMENT_EXT = 0x8D00;
        public const int GL_FRAMEBUFFER_EXT = 0x8D40;

        // The X display of the context, set by CSGL12Control when it makes the context.
        internal IntPtr display;

        /// <summary>
        /// Unlike the Windows call of this name, which takes a device context, this stub passes its
        /// argument to glXSwapBuffers as the X drawable, on the display that CSGL12Control stored
        /// when it made the context.
        /// </summary>
        public void wglSwapBuffers(IntPtr hdc) { N.glXSwapBuffers(display, hdc); }
        public int glGetError() { return N.glGetError(); }
        public void glEnable(int cap) { N.glEnable(cap); }
        public void glBlendFunc(int sfactor, int dfactor) { N.glBlendFunc(sfactor, dfactor); }
        public void glCullFace(int mode) { N.glCullFace(mode); }
        public void glClearColor(float r, float g, float b, float a) { N.glClearColor(r, g, b, a); }
        public void glClear(int mask) { N.glClear(mask); }
        public void glViewport(int x, int y, int width, int height) { N.glViewport(x, y, width, height); }
        public void glDrawBuffer(int mode) { N.glDrawBuffer(mode); }
        public void glMatrixMode(int mode) { N.glMatrixMode(mode); }
        public void glLoadIdentity() { N.glLoadIdentity(); }
        public void glPushMatrix() { N.glPushMatrix(); }
        public void glPopMatrix() { N.glPopMatrix(); }
        public void glOrtho(double l, double r, double b, double t, double n, double f) { N.glOrtho(l, r, b, t, n, f); }
        public void glFrustum(double l, double r, double b, double t, double n, double f) { N.glFrustum(l, r, b, t, n, f); }
        public void glTranslatef(float x, float y, float z) { N.glTranslatef(x, y, z); }
        public void glRotatef(float angle, float x, float y, float z) { N.glRotatef(angle, x, y, z); }
        public void glGetFloatv(int pname, float[] data) { N.glGetFloatv(pname, data); }
        public void glBegin(int mode) { N.glBegin(mode); }
        public void glEnd() { N.glEnd(); }
        public void glVertex3f(float x, float y, float z) { N.glVertex3f(x, y, z); }
        public void glColor3f(float r, float g, float b) { N.glColor3f(r, g, b); }
        public void glTexCoord2f(float s, float t) { N.glTexCoord2f(s, t); }
        public void glTexCoord3f(float s, float t, float r) { N.glTexCoord3f(s, t, r); }
        public void glGenTextures(int n, int[] textures) { N.glGenTextures(n, textures); }
        public void glDeleteTextures(int n, int[] textures) { N.glDeleteTextures(n, textures); }
        public void glActiveTexture(int texture) { N.glActiveTexture(texture); }
        public void glBindTexture(int target, int texture) { N.glBindTexture(target, texture); }
        public void glTexParameteri(int target, int pname, int param) { N.glTexParameteri(target, pname, param); }
        public void glTexImage1D(int target, int level, int internalformat, int width, int border, int format, int type, float[] pixels) { N.glTexImage1D(target, level, internalformat, width, border, format, type, pixels); }
        public void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, byte[] pixels) { N.glTexImage2D(target, level, internalformat, width, height, border, format, type, pixels); }
        public void glTexImage3D(int target, int level, int internalformat, int width, int height, int depth, int border, int format, int type, float[] pixels) { N.glTexImage3D(target, level, internalformat, width, height, depth, border, format, type, pixels); }
        public void glTexSubImage3D(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, float[] pixels) { N.glTexSubImage3D(target, level, xoffset, yoffset, zoffset, width, height, depth, format, type, pixels); }
        public void glGenFramebuffersEXT(int n, int[] framebuffers) { N.glGenFramebuffersEXT(n, framebuffers); }
        public void glBindFramebufferEXT(int target, int framebuffer) { N.glBindFramebufferEXT(target, framebuffer); }
        public void glFramebufferTexture2DEXT(int target, int attachment, int textarget, int texture, int level) { N.glFramebufferTexture2DEXT(target, attachment, textarget, texture, level); }
        public int glCheckFramebufferStatusEXT(int target) { return N.glCheckFramebufferStatusEXT(target); }
        public void glGenerateMipmapEXT(int target) { N.glGenerateMipmapEXT(target); }
        public int glCreateShader(int type) { return N.glCreateShader(type); }
        public void glShaderSourceARB(int shader, int count, string[] strings, int[] lengths) { N.glShaderSourceARB(shader, count, strings, lengths); }
        public void glCompileShader(int shader) { N.glCompileShader(shader); }
        public void glGetShaderiv(int shader, int pname, int[] param) { N.glGetShaderiv(shader, pname, param); }
        public void glDeleteShader(int shader) { N.glDeleteShader(shader); }
        public int glCreateProgram() { return N.glCreateProgram(); }
        public void glAttachShader(int program, int shader) { N.glAttachShader(program, shader); }
        public void glLinkProgram(int program) { N.glLinkProgram(program); }
        public void glGetProgramiv(int program, int pname, int[] param) { N.glGetProgramiv(program, pname, param); }
        public void glGetProgramInfoLog(int program, int bufSize, ref int length, string infoLog) { byte[] log = new byte[bufSize]; N.glGetProgramInfoLog(program, bufSize, ref length, log); fill(infoLog, log, length); }
        public void glGetShaderInfoLog(int shader, int bufSize, ref int length, string infoLog) { byte[] log = new byte[bufSize]; N.glGetShaderInfoLog(shader, bufSize, ref length, log); fill(infoLog, log, length); }
        public void glDeleteProgram(int program) { N.glDeleteProgram(program); }
        public void glUseProgram(int program) { N.glUseProgram(program); }
        public int glGetAttribLocation(int program, string name) { return N.glGetAttribLocation(program, name); }
        public int glGetUniformLocation(int program, string name) { return N.glGetUniformLocation(program, name); }
        public void glUniform1i(int location, int v0) { N.glUniform1i(location, v0); }
        public void glUniform1f(int location, float v0) { N.glUniform1f(location, v0); }
        public void glUniform3f(int location, float v0, float v1, float v2) { N.glUniform3f(location, v0, v1, v2); }
        public void glUniformMatrix4fv(int location, int count, byte transpose, float[] value) { N.glUniformMatrix4fv(location, count, transpose, value); }

        // The callers hand in a string of the buffer's size and read the log from it, so the log's
        // characters are written into that string.
        private static void fill(string buffer, byte[] log, int length)
        {
            GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            Marshal.Copy(Array.ConvertAll(log, b => (char)b), 0, pinned.AddrOfPinnedObject(), Math.Min(length, buffer.Length));
            pinned.Free();
        }

        private static class N
        {
            const string Lib = "libGL.so.1";
            [DllImport(Lib)] public static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);
            [DllImport(Lib)] public static extern int glGetError();
            [DllImport(Lib)] public static extern void glEnable(int cap);
            [DllImport(Lib)] public static extern void glBlendFunc(int sfactor, int dfactor);
            [DllImport(Lib)] public static extern void glCullFace(int mode);
            [DllImport(Lib)] public static extern void glClearColor(float r, float g, float b, float a);
            [DllImport(Lib)] public static extern void glClear(int mask);
            [DllImport(Lib)] public static extern void glViewport(int x, int y, int width, int height);
            [DllImport(Lib)] public static extern void glDrawBuffer(int mode);
            [DllImport(Lib)] public static extern void glMatrixMode(int mode);
            [DllImport(Lib)] public static extern void glLoadIdentity();
            [DllImport(Lib)] public static extern void glPushMatrix();
            [DllImport(Lib)] public static extern void glPopMatrix();
            [DllImport(Lib)] public static extern void glOrtho(double l, double r, double b, double t, double n, double f);
            [DllImport(Lib)] public static extern void glFrustum(double l, double r, double b, double t, double n, double f);
            [DllImport(Lib)] public static extern void glTranslatef(float x, float y, float z);
            [DllImport(Lib)] public static extern void glRotatef(float angle, float x, float y, float z);
            [DllImport(Lib)] public static extern void glGetFloatv(int pname, float[] data);
            [DllImport(Lib)] public static extern void glBegin(int mode);
            [DllImport(Lib)] public static extern void glEnd();
            [DllImport(Lib)] public static extern void glVertex3f(float x, float y, float z);
            [DllImport(Lib)] public static extern void glColor3f(float r, float g, float b);
            [DllImport(Lib)] public static extern void glTexCoord2f(float s, float t);
            [DllImport(Lib)] public static extern void glTexCoord3f(float s, float t, float r);
            [DllImport(Lib)] public static extern void glGenTextures(int n, int[] textures);
            [DllImport(Lib)] public static extern void glDeleteTextures(int n, int[] textures);
            [DllImport(Lib)] public static extern void glActiveTexture(int texture);
            [DllImport(Lib)] public static extern void glBindTexture(int target, int texture);
            [DllImport(Lib)] public static extern void glTexParameteri(int target, int pname, int param);
            [DllImport(Lib)] public static extern void glTexImage1D(int target, int level, int internalformat, int width, int border, int format, int type, float[] pixels);
            [DllImport(Lib)] public static extern void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, byte[] pixels);
            [DllImport(Lib)] public static extern void glTexImage3D(int target, int level, int internalformat, int width, int height, int depth, int border, int format, int type, float[] pixels);
            [DllImport(Lib)] public static extern void glTexSubImage3D(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, float[] pixels);
            [DllImport(Lib)] public static extern void glGenFramebuffersEXT(int n, int[] framebuffers);
            [DllImport(Lib)] public static extern void glBindFramebufferEXT(int target, int framebuffer);
            [DllImport(Lib)] public static extern void glFramebufferTexture2DEXT(int target, int attachment, int textarget, int texture, int level);
            [DllImport(Lib)] public static extern int glCheckFramebufferStatusEXT(int target);
            [DllImport(Lib)] public static extern void glGenerateMipmapEXT(int target);
            [DllImport(Lib)] public static extern int glCreateShader(int type);
            [DllImport(Lib)] public static extern void glShaderSourceARB(int shader, int count, string[] strings, int[] lengths);
            [DllImport(Lib)] public static extern void glCompileShader(int shader);
            [DllImport(Lib)] public static extern void glGetShaderiv(int shader, int pname, int[] param);
            [DllImport(Lib)] public static extern void glDeleteShader(int shader);
            [DllImport(Lib)] public static extern int glCreateProgram();
            [DllImport(Lib)] public static extern void glAttachShader(int program, int shader);
            [DllImport(Lib)] public static extern void glLinkProgram(int program);
            [DllImport(Lib)] public static extern void glGetProgramiv(int program, int pname, int[] param);
            [DllImport(Lib)] public static extern void glGetProgramInfoLog(int program, int bufSize, ref int length, byte[] infoLog);
            [DllImport(Lib)] public static extern void glGetShaderInfoLog(int shader, int bufSize, ref int length, byte[] infoLog);
            [DllImport(Lib)] public static extern void glDeleteProgram(int program);
            [DllImport(Lib)] public static extern void glUseProgram(int program);
            [DllImport(Lib)] public static extern int glGetAttribLocation(int program, string name);
            [DllImport(Lib)] public static extern int glGetUniformLocation(int program, string name);
            [DllImport(Lib)] public static extern void glUniform1i(int location, int v0);
            [DllImport(Lib)] public static extern void glUniform1f(int location, float v0);
            [DllImport(Lib)] public static extern void glUniform3f(int location, float v0, float v1, float v2);
            [DllImport(Lib)] public static extern void glUniformMatrix4fv(int location, int count, byte transpose, float[] value);
        }
    }

    /// <summary>
    /// A control that OpenGL draws into: it makes its context on its first paint, raises
    /// OpenGLStarted there, and then the Paint event on every paint.
    /// </summary>
    public class CSGL12Control : UserControl
    {
        public delegate void DelegateOpenGLStarted(CSGL12Control sender);
        public event DelegateOpenGLStarted OpenGLStarted;

        private readonly GL gl = new GL();
        private IntPtr context = IntPtr.Zero;

        public CSGL12Control()
        {
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public GL GetGL()
        {
            return gl;
        }

        /// <summary>
        /// Gives the control's window handle, not a Windows device context as in the Windows
        /// binding; this stub's wglSwapBuffers and glXMakeCurrent both take it as the X drawable.
        /// </summary>
        public IntPtr GetHDC()
        {
            return Handle;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (context == IntPtr.Zero)
            {
                gl.display = XOpenDisplay(IntPtr.Zero);
                int[] attributes = { GLX_RGBA, GLX_DOUBLEBUFFER, GLX_DEPTH_SIZE, 24, 0 };
                IntPtr visual = glXChooseVisual(gl.display, XDefaultScreen(gl.display), attributes);
                context = glXCreateContext(gl.display, visual, IntPtr.Zero, true);
                glXMakeCurrent(gl.display, Handle, context);
                if (OpenGLStarted != null)
                    OpenGLStarted(this);
            }
            base.OnPaint(e);
        }

        private const int GLX_RGBA = 4, GLX_DOUBLEBUFFER = 5, GLX_DEPTH_SIZE = 12;
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XDefaultScreen(IntPtr display);
        [DllImport("libGL.so.1")] private static extern IntPtr glXChooseVisual(IntPtr display, int screen, int[] attributes);
        [DllImport("libGL.so.1")] private static extern IntPtr glXCreateContext(IntPtr display, IntPtr visual, IntPtr share, bool direct);
        [DllImport("libGL.so.1")] private static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
    }
}
