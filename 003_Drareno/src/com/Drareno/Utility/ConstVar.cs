namespace com.Drareno.Utility
{
    public static class ConstVar
    {
        /// <summary>The key-import program (004), started to store a registration code.</summary>
        public const string REGISTERPROGRAMNAME = "X7ElevatedClient.exe";

        /// <summary>It writes to HKLM, so it starts with administrator rights.</summary>
        public const string REGISTERPROGRAMVERB = "runas";

        /// <summary>Name of the registry value that holds the trial record.</summary>
        public const string PROGRAMSUBKEYNAME = "TrialInfo";
    }
}
