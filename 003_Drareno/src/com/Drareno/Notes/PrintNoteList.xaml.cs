/*
 * Provides the print window for notes. LoadNotes reads one note or a list of notes from NoteServer
 * and decodes each stored base64 body into WPF blocks: text notes from a XamlPackage, drawing
 * notes from ink strokes. FormatDocument appends each note under a bold title line to a single
 * tempDoc, and that document is shown in NoteViewer. Print and preview both paginate NoteViewer
 * using PaperSize and PageMargin, which PrintSetting may change. Callers set IsBatchMode, NoteIds
 * or NoteId before calling LoadNotes.
 */
using System;
using System.Collections.Generic;


using System.Windows;
using System.Windows.Controls;

using com.Drareno.Model;
using System.IO;
using System.Windows.Markup;
using System.Windows.Documents;
using com.Drareno.SqliteServer;
using System.Windows.Ink;

namespace com.Drareno.Notes
{
	/// <summary>
	/// 打印预览窗口。
	/// </summary>
	public partial class PrintNoteList : Window, IDisposable
	{
		#region Var

		/// <summary>
		/// 纸张设置。
		/// <para>默认为A4纸张大小：21cm x 29.7cm</para>
		/// </summary>
        public System.Windows.Size PaperSize = new System.Windows.Size(21, 29.7);

        /// <summary>
        /// The text form of the default paper size, as width*height in centimetres.
        /// </summary>
        public string HeaderText = "21*29.7";

		/// <summary>
		/// 打印内容外距设置。
		/// </summary>
        public System.Windows.Thickness PageMargin = new System.Windows.Thickness(1.5);

		/// <summary>
		/// 获得需要打印的便签列表。
		/// </summary>
		public List<Guid> NoteIds = new List<Guid>();
		/// <summary>
		/// 获得需要打印的便签主键。
		/// </summary>
		public Guid NoteId = Guid.Empty;
		/// <summary>
		/// 是否打印序列便签。
		/// </summary>
		public bool IsBatchMode = true;

		/// <summary>
		/// All notes are gathered here. LoadNotes clears it and then rebuilds it.
		/// </summary>
		private FlowDocument tempDoc = new FlowDocument();
		#endregion

		public PrintNoteList()
		{
			this.InitializeComponent();
			// InitControl relies on the buttons that InitializeComponent creates.
			this.InitControl();
		}

		#region Method

		private string LANG(string d)
		{
			// A plain key lookup for this window's localized strings.
			return com.Drareno.Resource.libLan.I18N(d);
		}
		#region Init

		private void InitControl()
		{
			// The window font follows the current language's font family.
			this.FontFamily = com.Drareno.Resource.libLan.Instance().FontFamily;
			this.Title = this.LANG("Title");
			
			this.PrintSettingButton.ToolTip = this.LANG("_Setting_ToolTip");
			this.PrintButton.ToolTip = this.LANG("_Print_ToolTip");
			this.PreviewButton.ToolTip = this.LANG("_PrintView_ToolTip");
			// The toolbar buttons have no art, so they show their tooltip text.
			this.PrintSettingButton.Content = this.PrintSettingButton.ToolTip;
			this.PrintButton.Content = this.PrintButton.ToolTip;
			this.PreviewButton.Content = this.PreviewButton.ToolTip;
		}

		#endregion

		private void FormatDocument(string Title, FlowDocument source)
		{
			Paragraph p = new Paragraph();
			// Every note starts with a 13pt bold line that shows its title between arrows.
			p.Inlines.Add("↓" + Title + "↓");
			p.FontSize = 13;
			p.FontWeight = FontWeights.Bold;
			tempDoc.Blocks.Add(p);
			if (source != null)
			{

				// The blocks are copied into a list first, so the loop does not enumerate
				// source.Blocks while adding them to tempDoc moves them out of it.
				System.Collections.Generic.List<Block> blcokcollection = new System.Collections.Generic.List<Block>(source.Blocks);
				foreach (Block b in blcokcollection)
				{
					tempDoc.Blocks.Add(b);
				}
			}
		}



		/// <summary>
		/// 重新载入需要读取的打印文档。
		/// </summary>
		public void LoadNotes()
		{
			// Clearing first stops a second call from appending the notes again.
			tempDoc.Blocks.Clear();
			NoteServer noteServer = new NoteServer();

			// Batch mode reads every note id in NoteIds; otherwise only NoteId is read.
			if (IsBatchMode)
			{
				List<NoteModel> reslut = noteServer.GetEntityList(NoteIds);
				FlowDocument Doc = new FlowDocument();
				// One Doc is reused for every note. Its blocks are moved into tempDoc each time,
				// so clearing it only drops anything left over.
				foreach (NoteModel nm in reslut)
				{
					Doc.Blocks.Clear();
					if (!string.IsNullOrEmpty(nm.Rtf))
					{
						// Rtf holds base64 text. Text that is not valid base64 makes
						// Convert.FromBase64String throw.
						using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(nm.Rtf)))
						{
							// Type index 1 is a rich text note, loaded as a XamlPackage. Index 2
							// is an ink note. Any other index with content adds nothing, not even
							// the title line.
							if (nm.NoteType.Index == 1)
							{
								TextRange textRange = new TextRange(Doc.ContentStart, Doc.ContentEnd);
								textRange.Load(memoryStream, DataFormats.XamlPackage);
								FormatDocument(nm.Title, Doc);
							}
							else if (nm.NoteType.Index == 2)
							{
								System.Windows.Controls.InkCanvas myDrawingCanvas = new System.Windows.Controls.InkCanvas();
								if (!string.IsNullOrEmpty(nm.Rtf))
								{ myDrawingCanvas.Strokes = new StrokeCollection(memoryStream); }
								BlockUIContainer block = new BlockUIContainer();
								// The ink canvas is wrapped in a BlockUIContainer so it can sit
								// inside the flow document.
								block.Child = myDrawingCanvas;
								Doc.Blocks.Add(block);
								FormatDocument(nm.Title, Doc);
							}
						};
					}
					else
					{
						// A note with empty content still prints its title line.
						FormatDocument(nm.Title, null);
					}
				}
			}
			else
			{
				// Single mode prints only the note whose key is NoteId.
				NoteModel nm = noteServer.GetEntity(NoteId);
				FlowDocument Doc = new FlowDocument();
				Doc.Blocks.Clear();
				if (!string.IsNullOrEmpty(nm.Rtf))
				{
					MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(nm.Rtf));
					if (nm.NoteType.Index == 1)
					{
						TextRange textRange = new TextRange(Doc.ContentStart, Doc.ContentEnd);
						textRange.Load(memoryStream, DataFormats.XamlPackage);
						FormatDocument(nm.Title, Doc);
					}
					else if (nm.NoteType.Index == 2)
					{
						System.Windows.Controls.InkCanvas myDrawingCanvas = new System.Windows.Controls.InkCanvas();
						if (!string.IsNullOrEmpty(nm.Rtf))
						{ myDrawingCanvas.Strokes = new StrokeCollection(memoryStream); }
						BlockUIContainer block = new BlockUIContainer();
						block.Child = myDrawingCanvas;
						Doc.Blocks.Add(block);
						FormatDocument(nm.Title, Doc);
					}
				}
				else
				{
					FormatDocument(nm.Title, null);
				}

			}
			// Assigning the document is what refreshes the viewer after a reload.
			NoteViewer.Document = tempDoc;
		}

		#endregion

		#region MenuClick

		private void PageSetup_Click(object sender, RoutedEventArgs e)
		{
			// PrintSetting gets this window so it can set the paper and margin fields.
			com.Drareno.Notes.PrintSetting Print = new com.Drareno.Notes.PrintSetting(this);
			Print.ShowDialog();
		}

		private void Print_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
			bool? dialogResult = pd.ShowDialog();
			// The document is printed only when the print dialog returns true.
			if (dialogResult == true && dialogResult.HasValue)
			{
				// The paginator is built from what NoteViewer currently shows, so LoadNotes must
				// have run first.
				System.Windows.Documents.DocumentPaginator paginator = DocumentPrinter.CreatePaginator(NoteViewer, this.PaperSize, this.PageMargin);
				pd.PrintDocument(paginator, "Sonote");
			}
		}

		private void ViewPrint(object sender, RoutedEventArgs e)
		{
			PrintPreview preview = new PrintPreview();
            // The preview shows an XPS rendering made with the same paper size and margin that
            // printing uses.
            preview.PrintTarget.Document = DocumentPrinter.CreateXpsSource(NoteViewer, this.PaperSize, this.PageMargin);
			preview.ShowDialog();
		}

		#endregion

		#region Dispose

		public void Dispose()
		{
			// SuppressFinalize stops the finalizer from running again after an explicit Dispose.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{ HeaderText = null; tempDoc = null; }

		~PrintNoteList()
		{
			this.Dispose(false);
		}

		#endregion
	}
}
