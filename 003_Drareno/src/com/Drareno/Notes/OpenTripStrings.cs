namespace com.Drareno.Notes
{
    /// <summary>
    /// The start-up tips window's (OpenTrip) text keys and the parts of its slide image paths:
    /// apppath + SlideFolder + n + SlideExtension, n = 1..5.
    /// </summary>
    public static class OpenTripStrings
    {
        public const string TitleKey = "OpenTrip_Title";
        public const string NoRemindKey = "OpenTrip_NoRemind";
        public const string CaptionKey = "OpenTrip_Caption";
        public const string CloseKey = "OpenTrip_Close";

        public const string apppath = "pack://application:,,,/";
        public const string SlideFolder = "Resource/Image/Trip/";
        public const string SlideExtension = ".png";
    }
}
