using System.IO;
using System.Text;

namespace CymeVik.Net
{
	/// <summary>
	/// Helpers for reading downloaded data.
	/// </summary>
	public static class StreamExtensions
	{
		/// <summary>
		/// Reads the rest of the stream as UTF-8 text (a byte order mark is skipped). The stream is
		/// left open, so a zip stream can go on to its next entry.
		/// </summary>
		public static string ReadString(this Stream stream)
		{
			using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
