using System;
using System.Runtime.InteropServices;

namespace IXVEVO.PageLiftProxy
{
    public class DocEnhanceProxy
    {
#if __MACOS__
        const string NATIVE_LIB = "libHPPageLift.OSX.dylib";
#elif __ANDROID__
        const string NATIVE_LIB = "HPPageLift";
#elif __IOS__
        const string NATIVE_LIB = "__Internal";
#else
        const string NATIVE_LIB = "HPPageLift.dll";
#endif

        [DllImport(NATIVE_LIB, EntryPoint = "CreateDocProcessingEngine")]
        private static extern IntPtr CreateDocProcessingEngine(IntPtr inputBytes, int width, int height);

        [DllImport(NATIVE_LIB, EntryPoint = "FreeDocProcessingEngine")]
        public static extern bool FreeDocProcessingEngine(IntPtr engine);

        [DllImport(NATIVE_LIB, EntryPoint = "DetectQuadrilateral")]
        public static extern IntPtr DetectQuadrilateral(IntPtr engine);

        [DllImport(NATIVE_LIB, EntryPoint = "GetRectifyImage")]
        public static extern IntPtr GetRectifyImage(IntPtr engine, IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetEnhanceImage")]
        public static extern IntPtr GetEnhanceImage(IntPtr image);

        [DllImport(NATIVE_LIB, EntryPoint = "GetDocEnhanceImageBytes")]
        private static extern IntPtr GetDocEnhanceImageBytes(IntPtr image);

        [DllImport(NATIVE_LIB, EntryPoint = "GetDocEnhanceImageSize")]
        private static extern int GetDocEnhanceImageSize(IntPtr image);

        [DllImport(NATIVE_LIB, EntryPoint = "GetDocEnhanceImageWidth")]
        public static extern int GetDocEnhanceImageWidth(IntPtr image);

        [DllImport(NATIVE_LIB, EntryPoint = "GetDocEnhanceImageHeight")]
        public static extern int GetDocEnhanceImageHeight(IntPtr image);

        [DllImport(NATIVE_LIB, EntryPoint = "FreeDocEnhanceImage")]
        public static extern bool FreeDocEnhanceImage(IntPtr image);

        [DllImport(NATIVE_LIB, EntryPoint = "CreateQuadrilateral")]
        public static extern IntPtr CreateQuadrilateral(int width, int height, int ulX, int ulY, int llX, int llY, int lrX, int lrY, int urX, int urY);

        [DllImport(NATIVE_LIB, EntryPoint = "FreeQuadrilateral")]
        public static extern bool FreeQuadrilateral(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetLowerLeftCornerX")]
        public static extern int GetLowerLeftCornerX(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetLowerLeftCornerY")]
        public static extern int GetLowerLeftCornerY(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetLowerRightCornerX")]
        public static extern int GetLowerRightCornerX(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetLowerRightCornerY")]
        public static extern int GetLowerRightCornerY(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetUpperLeftCornerX")]
        public static extern int GetUpperLeftCornerX(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetUpperLeftCornerY")]
        public static extern int GetUpperLeftCornerY(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetUpperRightCornerX")]
        public static extern int GetUpperRightCornerX(IntPtr quadrilateral);

        [DllImport(NATIVE_LIB, EntryPoint = "GetUpperRightCornerY")]
        public static extern int GetUpperRightCornerY(IntPtr quadrilateral);


        public class Engine : IDisposable
        {
            public IntPtr EnginePtr { get; private set; }

            private Engine()
            {
                EnginePtr = IntPtr.Zero;
            }

            public static Engine Create(Byte[] inputBytes, int width, int height)
            {
                var enginePtr = CreateEngine(inputBytes, width, height);
                if (enginePtr == IntPtr.Zero)
                    return null;

                // release the unmanaged memory as soon as possible
                inputBytes = null;

                return new Engine() { EnginePtr = enginePtr };
            }

            public Quadrilateral Detect()
            {
                return new Quadrilateral(DetectQuadrilateral(EnginePtr));
            }

            public Image Rectify(Quadrilateral quadrilateral)
            {
                if (quadrilateral == null)
                    return null;

                return new Image(GetRectifyImage(EnginePtr, quadrilateral.QPtr));
            }

            #region IDisposable Support
            private bool _disposedValue = false; // To detect redundant calls

            protected virtual void Dispose(bool disposing)
            {
                if (!_disposedValue)
                {
                    if (EnginePtr != IntPtr.Zero)
                    {
                        FreeDocProcessingEngine(EnginePtr);
                        EnginePtr = IntPtr.Zero;
                    }

                    _disposedValue = true;
                }
            }

            ~Engine()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(false);
            }

            // This code added to correctly implement the disposable pattern.
            public void Dispose()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }

        public class Quadrilateral : IDisposable
        {
            public IntPtr QPtr { get; private set; }

            public Quadrilateral(IntPtr ptr)
            {
                QPtr = ptr;
            }

            public static Quadrilateral Create(int width, int height, int blX, int blY, int brX, int brY, int tlX, int tlY, int trX, int trY)
            {
                return new Quadrilateral(CreateQuadrilateral(width, height, tlX, tlY, blX, blY, brX, brY, trX, trY));
            }

            #region IDisposable Support
            private bool _disposedValue = false; // To detect redundant calls

            protected virtual void Dispose(bool disposing)
            {
                if (!_disposedValue)
                {
                    if (QPtr != IntPtr.Zero)
                    {
                        FreeQuadrilateral(QPtr);
                        QPtr = IntPtr.Zero;
                    }

                    _disposedValue = true;
                }
            }

            ~Quadrilateral()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(false);
            }

            // This code added to correctly implement the disposable pattern.
            public void Dispose()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }

        public class Image : IDisposable
        {
            public IntPtr ImagePtr { get; private set; }

            public Image(IntPtr ptr)
            {
                ImagePtr = ptr;
            }

            public DocEnhanceImage ToDocEnhanceImage()
            {
                if (ImagePtr == IntPtr.Zero) return null;

                IntPtr imagePtr = GetEnhanceImage(ImagePtr);
                if (imagePtr == IntPtr.Zero) return null;

                DocEnhanceImage enhanceImage = new DocEnhanceImage();
                enhanceImage.Width = GetDocEnhanceImageWidth(imagePtr);
                enhanceImage.Height = GetDocEnhanceImageHeight(imagePtr);
                enhanceImage.PixelBytes = GetEnhanceImageBytes(imagePtr);
                FreeDocEnhanceImage(imagePtr);

                return enhanceImage;
            }

            #region IDisposable Support
            private bool _disposedValue = false; // To detect redundant calls

            protected virtual void Dispose(bool disposing)
            {
                if (!_disposedValue)
                {
                    if (ImagePtr != IntPtr.Zero)
                    {
                        FreeDocEnhanceImage(ImagePtr);
                        ImagePtr = IntPtr.Zero;
                    }

                    _disposedValue = true;
                }
            }

            ~Image()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(false);
            }

            // This code added to correctly implement the disposable pattern.
            public void Dispose()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }

        public static IntPtr CreateEngine(Byte[] inputBytes, int width, int height)
        {
            if (inputBytes == null) return IntPtr.Zero;

            IntPtr inPtr = Marshal.AllocHGlobal(Marshal.SizeOf<Byte>() * inputBytes.Length);
            Marshal.Copy(inputBytes, 0, inPtr, inputBytes.Length);

            IntPtr enginePtr = CreateDocProcessingEngine(inPtr, width, height);

            // release the unmanaged memory as soon as possible
            Marshal.FreeHGlobal(inPtr);
            inputBytes = null;

            return enginePtr;
        }

        public static Byte[] GetEnhanceImageBytes(IntPtr image)
        {
            if (image == IntPtr.Zero) return null;

            int size = GetDocEnhanceImageSize(image);
            if (size == 0) return null;

            IntPtr ptr = GetDocEnhanceImageBytes(image);
            if (ptr == IntPtr.Zero) return null;

            Byte[] bytes = new byte[size];
            Marshal.Copy(ptr, bytes, 0, size);

            return bytes;
        }
    }
}
