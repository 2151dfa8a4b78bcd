/*
 * A WPF window that shows localized captions and cycles a slide image while active. The timer is
 * wired on load, started on each activation and stopped when the window closes, and closing also
 * stores the "no remind" choice.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using com.Drareno.SqliteServer;
using System.Windows.Threading;

namespace com.Drareno.Notes
{
	public sealed partial class OpenTrip : Window, IDisposable
	{
		/// <summary>
		/// Starts at 0, so the first tick shows slide 1.
		/// </summary>
		private int imageIndex;
		private DispatcherTimer slideTimer = new DispatcherTimer();

		public OpenTrip()
		{
			InitializeComponent();
			InitLanguage();
		}

		private string I18N(string s)
		{
			return Resource.libLan.I18N(s);
		}
		
		//设置内容
		private void InitLanguage()
		{
			FontFamily = Resource.libLan.Instance().FontFamily;
			Title = I18N(OpenTripStrings.TitleKey);
			remindCheckBox.Content = I18N(OpenTripStrings.NoRemindKey);
			captionText.Text = I18N(OpenTripStrings.CaptionKey);
			closeButton.Content = I18N(OpenTripStrings.CloseKey);
		}

		void Win_Loaded(object sender, RoutedEventArgs e)
		{
			slideTimer.Tick += new EventHandler(SlideTimer_Tick);
			slideTimer.Interval = TimeSpan.FromSeconds(2);
		}

		private void SlideTimer_Tick(object sender, EventArgs e)
		{
			imageIndex++;
			// Keeps the index in 1 to 5: after 5 it wraps, so the sequence is 1, 2, 3, 4, 5, 1.
			imageIndex = imageIndex > 5 ? 1 : imageIndex;
			// For index 3 the path is the app path, then the slide folder, then "3", then the
			// extension.
			slideImage.Source = new BitmapImage(new Uri(OpenTripStrings.apppath 
				+ OpenTripStrings.SlideFolder + imageIndex.ToString() + OpenTripStrings.SlideExtension, UriKind.RelativeOrAbsolute));
		}

		private void Win_Activated(object sender, EventArgs e)
		{
			slideTimer.Start();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		//不再提醒
		private void SaveRemindSetting()
		{
			if (remindCheckBox.IsChecked.Value)
			{
				new ConfigServer().UpdateRemind(false);
			}
		}

		private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SaveRemindSetting();
			slideTimer.Stop();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
		}

		~OpenTrip()
		{
			Dispose(false);
		}
	}
}
