// Stand-in for the vendor's fax service client (HP.SoftFax): a file to upload, its name and type.
using System.IO;

namespace HP.SoftFax
{
    public class FileParameter
    {
        public FileParameter(Stream data, string fileName)
        {
            Data = data;
            FileName = fileName;
        }

        public Stream Data { get; }

        public string FileName { get; }

        public string MimeType { get; set; }
    }
}
