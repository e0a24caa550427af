// Stand-in for macOS PdfKit: a PDF document, read with PdfPig (leniently, as a viewer would, past fonts it names without
// embedding): its pages, whether it is locked by a password (opened with it) and what its permissions allow; a document made in
// code from pages of others or of images, written as a PDF file.
using System;
using System.Collections.Generic;
using System.IO;
using Foundation;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Parser.Parts;
using UglyToad.PdfPig.Rendering.Skia;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Writer;
using Pig = UglyToad.PdfPig;

namespace PdfKit
{
    public class PdfDocument : NSObject
    {
        // PDF permission bits (the encryption dictionary's P): printing and copying.
        private const int PrintBit = 1 << 2;
        private const int CopyBit = 1 << 4;

        private readonly List<PdfPage> _pages = new List<PdfPage>();
        private readonly byte[] _data;
        private int _permissions = -1;

        /// <summary>
        /// An empty document.
        /// </summary>
        public PdfDocument()
        {
        }

        /// <summary>
        /// The document of the file; one locked by a password has no pages until unlocked, and a file
        /// that is no PDF has none.
        /// </summary>
        public PdfDocument(NSUrl url)
        {
            _data = File.Exists(url.Path) ? File.ReadAllBytes(url.Path) : null;
            Open(new Pig.ParsingOptions());
        }

        public bool IsLocked { get; private set; }

        public bool AllowsPrinting => (_permissions & PrintBit) != 0;

        public bool AllowsCopying => (_permissions & CopyBit) != 0;

        public nint PageCount => _pages.Count;

        /// <summary>
        /// The page (from 0), or null when there is no such page.
        /// </summary>
        public PdfPage GetPage(nint index)
        {
            return index >= 0 && index < _pages.Count ? _pages[(int)index] : null;
        }

        /// <summary>
        /// Opens a document locked by a password with the password; false when it is not the one.
        /// </summary>
        public bool Unlock(string password)
        {
            return Open(new Pig.ParsingOptions { Password = password });
        }

        public void InsertPage(PdfPage page, nint index)
        {
            _pages.Insert((int)index, page);
        }

        /// <summary>
        /// Writes the pages as a PDF file; false when it could not.
        /// </summary>
        public bool Write(string path)
        {
            try
            {
                var builder = new PdfDocumentBuilder();
                foreach (var page in _pages)
                {
                    page.AddTo(builder);
                }
                File.WriteAllBytes(path, builder.Build());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool Open(Pig.ParsingOptions options)
        {
            if (_data == null)
            {
                return false;
            }
            try
            {
                var document = Pig.PdfDocument.Open(_data, new Pig.ParsingOptions { Password = options.Password, ClipPaths = true, UseLenientParsing = true, SkipMissingFonts = true });
                document.AddSkiaPageFactory();
                _pages.Clear();
                for (var number = 1; number <= document.NumberOfPages; number++)
                {
                    _pages.Add(new PdfPage(document, number));
                }
                _permissions = Permissions(document);
                IsLocked = false;
                return true;
            }
            catch (PdfDocumentEncryptedException)
            {
                IsLocked = true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The permission bits of an encrypted document; all of them for one that is not.
        /// </summary>
        private static int Permissions(Pig.PdfDocument document)
        {
            var encryption = document.Structure.Trailer.EncryptionToken;
            if (encryption == null)
            {
                return -1;
            }
            var dictionary = DirectObjectFinder.Get<DictionaryToken>(encryption, document.Structure.TokenScanner);
            return dictionary.TryGet(NameToken.P, out NumericToken p) ? p.Int : -1;
        }
    }
}
