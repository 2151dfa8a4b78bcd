/*
 * Turns a RichTextBox's content into printable pages. Both methods copy the box's blocks into a
 * new FlowDocument through a XAML round trip. They wrap that document's paginator in a
 * PaginatorWrapper, which adds margins and page numbers, and serialize the result into an XPS
 * package held in memory and registered in PackageStore under a fixed URI. CreateXpsSource returns
 * the package's fixed document sequence. CreatePaginator closes the package, unregisters the URI
 * and returns the wrapper itself.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using com.Drareno.Notes;
using com.Drareno.Notes.MainMenu;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using Microsoft.Win32;

/// <summary>
/// 杂项处理
/// </summary>
public sealed class DocumentPrinter
{
    public DocumentPrinter() { }


    /// <summary>
    /// Copies an element by writing it as XAML into a memory stream and loading it back, so the
    /// copy has no tie to the RichTextBox's document. The seek back to zero is needed because the
    /// writer leaves the position at the end of the stream, and XamlReader reads from the current
    /// position.
    /// </summary>
    private static T XamlClone<T>(T element) where T : TextElement
    {
        //http://msdn.microsoft.com/en-us/library/system.windows.documents.textelement.aspx
        MemoryStream s = new MemoryStream();
        XamlWriter.Save(element, s);
        s.Seek(0, SeekOrigin.Begin);
        return (T)XamlReader.Load(s);
    }
    /// <summary>
    /// 将富文本框的内容输出成FixedDocument。
    /// </summary>
    /// <param name="richTextBox"></param>
    /// <param name="printingArea"></param>
    /// <returns></returns>
    public static IDocumentPaginatorSource CreateXpsSource(RichTextBox richTextBox, Size printingArea, Thickness folio)
    {
        object doc = new object();
        FlowDocument document = new FlowDocument();
        foreach (Block block in richTextBox.Document.Blocks)
        {
            document.Blocks.Add(XamlClone(block));
        }
        doc = document;

        if (doc is System.Windows.Documents.IDocumentPaginatorSource)
        {
            MemoryStream stream = new MemoryStream();
            Uri uri = new Uri("SoNote://print");

            Package package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            // Removing any earlier package under this URI first lets repeated calls register a
            // fresh package under the same key, since AddPackage fails on a URI that is already
            // present.
            PackageStore.RemovePackage(uri);
            PackageStore.AddPackage(uri, package);

            // The document URI matches the PackageStore key, so the XPS parts can be resolved
            // through the registered package while the fixed document is read.
            XpsDocument xpsDoc = new XpsDocument(package, CompressionOption.NotCompressed, uri.AbsoluteUri);
            XpsSerializationManager xpsMan = new XpsSerializationManager(new XpsPackagingPolicy(xpsDoc), false);
            DocumentPaginator paginator = ((System.Windows.Documents.IDocumentPaginatorSource)doc).DocumentPaginator;
            // The area and margin passed in are in centimeters; the wrapper converts them to
            // pixels and gives the inner paginator only the area inside the margins.
            paginator = new PaginatorWrapper(paginator, printingArea, folio);
            xpsMan.SaveAsXaml(paginator);
            return xpsDoc.GetFixedDocumentSequence();
        }

        return null;
    }


    public static DocumentPaginator CreatePaginator(RichTextBox richTextBox, Size printingArea, Thickness folio)
    {
        object doc = new object();
        FlowDocument document = new FlowDocument();
        foreach (Block block in richTextBox.Document.Blocks)
        {
            document.Blocks.Add(XamlClone(block));
        }
        doc = document;

        if (doc is System.Windows.Documents.IDocumentPaginatorSource)
        {
            MemoryStream stream = new MemoryStream();
            Uri uri = new Uri("SoNote://print");

            Package package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            PackageStore.RemovePackage(uri);
            PackageStore.AddPackage(uri, package);

            XpsDocument xpsDoc = new XpsDocument(package, CompressionOption.NotCompressed, uri.AbsoluteUri);
            XpsSerializationManager xpsMan = new XpsSerializationManager(new XpsPackagingPolicy(xpsDoc), false);
            DocumentPaginator paginator = ((System.Windows.Documents.IDocumentPaginatorSource)doc).DocumentPaginator;
            paginator = new PaginatorWrapper(paginator, printingArea, folio);
            xpsMan.SaveAsXaml(paginator);
            xpsDoc.Close();
            PackageStore.RemovePackage(uri);
            package.Close();
            return paginator;
        }

        return null;
    }
}
