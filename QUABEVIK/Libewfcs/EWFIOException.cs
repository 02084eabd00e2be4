/*
 * An IOException that also records the failing segment file, the address and its own copy of the
 * bytes involved. It adds a helper that renders a byte array as a line of printable text and a
 * line of hex for diagnostics.
 */
using System;
using System.Text;

namespace QUABEVIK.Libewfcs
{
    public class EWFIOException : System.IO.IOException
    {
        public readonly string File;
        public readonly long Address;
        public readonly byte[] Bytes;

        public EWFIOException(string message, string file, long address, byte[] bytes, int offset, int count)
            : base(message)
        {
            File = file;
            Address = address;
            Bytes = new byte[count];
            // Copies only count bytes starting at offset; with count 0 the stored array is empty.
            Array.Copy(bytes, offset, Bytes, 0, count);
        }

        /// <summary>
        /// Returns message and the array size, then one character per byte and one two-digit hex
        /// value per byte for the first maxCount bytes.
        /// </summary>
        public static string DumpBytes(string message, byte[] bytes, int maxCount)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(message);
            stringBuilder.AppendLine(", size: "  + bytes.Length);

            // At most maxCount bytes are dumped, but the reported size is the full array length.
            int byteCount =  (maxCount < bytes.Length) ? maxCount : bytes.Length;
 	        for (int index = 0; index < byteCount; index++)
	        {
                byte b = bytes[index];
		        // Bytes 0x20 to 0x7E print as themselves; any other byte shows as a dot, keeping
		        // one character per byte.
		        if ((b > 0x1F) && (b < 0x7f))
                {
                    stringBuilder.Append((char)b);
                }
                else
                {
                    stringBuilder.Append(".");
                }
            }
            stringBuilder.Append("\n");

           	for (int index = 0; index < byteCount; index++)
	        {
                byte b = bytes[index];
		        stringBuilder.AppendFormat("{0:x2} ", b);
            }
            stringBuilder.Append("\n");

            return stringBuilder.ToString();
        }
    }
}
