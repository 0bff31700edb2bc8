/*
 * Declares the Win32 GDI and user32 entry points, flag constants and blittable structs needed to
 * push a per-pixel-alpha bitmap onto a layered window with UpdateLayeredWindow. Under the Win32
 * contract a caller gets a screen DC, creates a compatible memory DC, selects a bitmap into it and
 * passes that DC as the source to UpdateLayeredWindow. It then selects the old object back and
 * releases every handle with its matching call. GetWindowLong and SetWindowLong read and write
 * window long values such as style bits.
 */
using System;
using System.Runtime.InteropServices;

namespace RtuAdmin.App
{
    internal class AboutFormGDI
    {
        /// <summary>
        ///   Alpha transparency
        /// </summary>
        public const byte AC_SRC_ALPHA = 0x01;

        /// <summary>
        ///   Transparent background
        /// </summary>
        public const byte AC_SRC_OVER = 0x00;

        /// <summary>
        ///   use pointSrc alpha values
        /// </summary>
        public const int ULW_ALPHA = 0x00000002;

        /// <summary>
        ///   use crKey as a transparency key
        /// </summary>
        public const int ULW_COLORKEY = 0x00000001;

        /// <summary>
        ///   Opaque
        /// </summary>
        public const int ULW_OPAQUE = 0x00000004;


        /// <summary>
        /// Passing IntPtr.Zero gives a memory DC compatible with the screen; the handle must later
        /// be freed with DeleteDC, not ReleaseDC.
        /// </summary>
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// With IntPtr.Zero this returns the screen DC, which must be returned with ReleaseDC
        /// rather than deleted.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetDC(IntPtr hWnd);

        /// <summary>
        /// Without ExactSpelling the marshaller may bind to a suffixed A or W entry point; the
        /// value is marshalled as a 32-bit int.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int GetWindowLong(IntPtr h, int index);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern int ReleaseDC(IntPtr hWnd,
                                           IntPtr hDC);

        /// <summary>
        /// Returns the object previously selected into the DC, which should be selected back before
        /// the new object is passed to DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll", ExactSpelling = true)]
        public static extern IntPtr SelectObject(IntPtr hDC,
                                                 IntPtr hObject);

        [DllImport("User32.dll")]
        public static extern int SetWindowLong(IntPtr h,
                                               int index,
                                               int value);

        /// <summary>
        /// pptDst is the window's new screen position, psize the layer size and pprSrc the origin
        /// inside hdcSrc; crKey is read only with ULW_COLORKEY and pblend only with ULW_ALPHA.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd,
                                                      IntPtr hdcDst,
                                                      ref Point pptDst,
                                                      ref Size psize,
                                                      IntPtr hdcSrc,
                                                      ref Point pprSrc,
                                                      int crKey,
                                                      ref BLENDFUNCTION pblend,
                                                      int dwFlags);

        #region Nested type: ARGB

        /// <summary>
        ///   32 bit color
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ARGB
        {
            /// <summary>
            /// Blue, Green, Red, Alpha is the in-memory byte order of a little-endian 32-bit
            /// 0xAARRGGBB pixel.
            /// </summary>
            public readonly byte Blue;
            public readonly byte Green;
            public readonly byte Red;
            public readonly byte Alpha;
        }

        #endregion

        #region Nested type: BLENDFUNCTION

        /// <summary>
        /// Pack = 1 and sequential layout give the four-byte layout the native BLENDFUNCTION
        /// expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BLENDFUNCTION
        {
            /// <summary>
            /// AC_SRC_OVER is the only blend operation this function accepts.
            /// </summary>
            public byte BlendOp;
            /// <summary>
            /// Must be zero.
            /// </summary>
            public byte BlendFlags;
            /// <summary>
            /// 255 applies only the per-pixel alpha; lower values fade the whole bitmap on top of
            /// it.
            /// </summary>
            public byte SourceConstantAlpha;
            /// <summary>
            /// AC_SRC_ALPHA tells the API the bitmap carries per-pixel alpha, which it expects to
            /// be premultiplied into the colour channels.
            /// </summary>
            public byte AlphaFormat;
        }

        #endregion

        #region Nested type: Point

        /// <summary>
        ///   Used for Point
        /// </summary>
        public struct Point
        {
            /// <summary>
            /// Two sequential ints match the native POINT, so the struct can be passed by ref
            /// without conversion.
            /// </summary>
            public int point_x;
            public int point_y;

            /// <summary>
            ///   Constructor
            /// </summary>
            /// <param name = "x"></param>
            /// <param name = "y"></param>
            public Point(int x,
                         int y)
            {
                point_x = x;
                point_y = y;
            }
        }

        #endregion

        #region Nested type: Size

        /// <summary>
        ///   Used for Size
        /// </summary>
        public struct Size
        {
            /// <summary>
            /// Matches the native SIZE (width, then height) for the psize argument.
            /// </summary>
            public int size_x;
            public int size_y;

            /// <summary>
            ///   Constructor
            /// </summary>
            /// <param name = "x"></param>
            /// <param name = "y"></param>
            public Size(int x,
                        int y)
            {
                size_x = x;
                size_y = y;
            }
        }

        #endregion
    }
}
