/*
 * Defines an image with size and pixel bytes, loaded asynchronously from a stream, bytes or file,
 * and exported as JPEG.
 */
using System.IO;
using System.Threading.Tasks;

namespace IXVEVO.PageLiftProxy.Abstractions
{
	public interface IDocEnhanceImage
	{
		int       Width { get; set; }
		int       Height { get; set; }
		byte[]    PixelBytes { get; set; }

		Task<bool> Init(Stream stream);
		Task<bool> Init(byte[] imgBytes);
		Task<bool> Init(string filename);
		Task<Stream> ToJpeg();
	}
}
