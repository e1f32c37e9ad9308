using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;

/// <summary>
/// Packs a string as Base64 of a 4-byte little-endian UTF-8 byte count followed by BZip2 data, and
/// unpacks that same layout. For "hello", the prefix is 05 00 00 00.
/// </summary>
[System.Serializable]
public struct Zipper
{
	/// <summary>
    /// Zip a string and return base64 encoded result
	/// </summary>
    public static string ZipString(string sBuffer)
    {
        MemoryStream inMemoryCopy = null;
        BZip2OutputStream outZStream = null;

        inMemoryCopy = new MemoryStream();
        string compbytes;
        byte[] buffer = Encoding.UTF8.GetBytes(sBuffer);
        int count = buffer.Length;

        using (var writer = new BinaryWriter(inMemoryCopy, Encoding.UTF8))
        {
            // The length goes in before the compressor is created, so it comes ahead of the
            // compressed bytes.
            writer.Write(count);

            outZStream = new BZip2OutputStream(inMemoryCopy);
            outZStream.Write(buffer, 0, count);
            // Closing flushes the last BZip2 block before ToArray reads the buffer, and
            // MemoryStream.ToArray still works after the stream is closed.
            outZStream.Close();

            compbytes = System.Convert.ToBase64String(inMemoryCopy.ToArray());
            inMemoryCopy.Close();
            writer.Close();
        }

        if (outZStream != null)
            outZStream.Dispose();

        if (inMemoryCopy != null)
            inMemoryCopy.Dispose();

        return compbytes;
    }

	///<summary>
	///Takes a base64 encoded string and unzips result.
	///</summary>
    public static string UnzipString(string compbytes)
    {
        string final = string.Empty;

        // An empty input returns an empty string without decoding.
        if (compbytes != string.Empty)
        {
            MemoryStream inMemoryCopy = null;
            BZip2InputStream outUnZStream = null;

            inMemoryCopy = new MemoryStream(System.Convert.FromBase64String(compbytes));
            using (var reader = new BinaryReader(inMemoryCopy, Encoding.UTF8))
            {
                // This reads exactly the 4-byte prefix, so the BZip2 reader starts right at the
                // compressed data.
                int count = reader.ReadInt32();
                outUnZStream = new BZip2InputStream(inMemoryCopy);

                // The buffer is sized from the stored count, so it holds the exact original UTF-8
                // bytes.
                byte[] buffer = new byte[count];
                outUnZStream.Read(buffer, 0, buffer.Length);
                outUnZStream.Close();
                inMemoryCopy.Close();
                final = Encoding.UTF8.GetString(buffer);
                reader.Close();
            }

            if (outUnZStream != null)
                outUnZStream.Dispose();

            if (inMemoryCopy != null)
                inMemoryCopy.Dispose();
        }

        return final;
    }
}
