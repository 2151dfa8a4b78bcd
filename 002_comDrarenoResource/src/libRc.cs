using System.IO;

namespace com.Drareno.Resource
{
    public class libRc
    {
        /// <summary>
        /// Opens the embedded resource of that name in this assembly. An absent resource throws,
        /// because the stream is null.
        /// </summary>
        public static BinaryReader GetResReader(string name)
        {
            return new BinaryReader(typeof(libRc).Assembly.GetManifestResourceStream(name));
        }
    }
}
