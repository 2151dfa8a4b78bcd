namespace com.Drareno.Notes
{
    /// <summary>
    /// The start-up tips window's (OpenTrip) text keys and the parts of its slide image paths:
    /// apppath + L3 + n + L9, n = 1..5.
    /// </summary>
    public static class COD
    {
        public const string LT_87 = "OpenTrip_Title";
        public const string LT_83 = "OpenTrip_NoRemind";
        public const string LT_86 = "OpenTrip_Caption";
        public const string LT_76 = "OpenTrip_Close";

        public const string apppath = "pack://application:,,,/";
        public const string L3 = "Resource/Image/Trip/";
        public const string L9 = ".png";
    }
}
