namespace com.Drareno.Notes.OnlineSync
{
    /// <summary>
    /// Carries one status text from the sync worker thread to the window. GoogleSync.ShowInfo
    /// queues FlashInfo on the window's Dispatcher, so it runs on the UI thread.
    /// </summary>
    public class ThreadPassInfo
    {
        public string strInfo;
        public bool bAllowFull;
        public GoogleSync window;

        public void FlashInfo()
        {
            window.StatusText.Text = strInfo;
        }
    }
}
