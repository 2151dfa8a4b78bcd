namespace com.Drareno.Notes
{
    /// <summary>
    /// The start-up tips window's (OpenTrip) text keys and the parts of its slide image paths:
    /// apppath + SlideFolder + n + SlideExtension, n = 1..5.
    /// </summary>
    public static class COD
    {
        public const string Title = "OpenTrip_Title";
        public const string NoRemind = "OpenTrip_NoRemind";
        public const string Caption = "OpenTrip_Caption";
        public const string Close = "OpenTrip_Close";

        public const string apppath = "pack://application:,,,/";
        public const string SlideFolder = "Resource/Image/Trip/";
        public const string SlideExtension = ".png";
    }
}
