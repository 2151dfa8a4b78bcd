/*
 * Looks up strings by integer id, decoding entries lazily from one shared binary reader and
 * caching each one so later lookups skip the stream. The reader position persists between calls,
 * and an id never found throws KeyNotFoundException.
 */
using com.Drareno.Resource;
using System.Collections.Generic;
using System.Text;
using System.IO;

static internal class ResourceStrings
{
    public static string Get(int id)
    {
        if (!Cache.ContainsKey(id))
        {
            int length = Key.Length;
            while (Reader.BaseStream.Position < length)
            {
                entryLength = Reader.ReadInt16();
                entryId = Reader.ReadInt32();
                entryBytes = Reader.ReadBytes(entryLength);
                keyOffset = entryId ^ length;
                for (int i = 0; i < entryLength; i++)
                {
                    // The & 0x0F wraps the index into the 16-byte key, so keyOffset 3 at i = 14
                    // uses Key[1]; each byte is XORed before UTF-16 decoding.
                    entryBytes[i] ^= Key[(keyOffset + i) & 0x0F];
                }
                Cache.Add(entryId, Encoding.Unicode.GetString(entryBytes));
            }
        }  
        return Cache[id];
    }

    private readonly static Dictionary<int, string> Cache = new Dictionary<int, string>(19);
    private static BinaryReader Reader = libRc.GetResReader("b");  
    private static byte[] Key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
    private static short entryLength;
    private static int entryId;
    private static byte[] entryBytes;
    private static int keyOffset;
}
