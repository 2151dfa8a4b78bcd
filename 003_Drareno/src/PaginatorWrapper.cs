/*
 * Wraps another DocumentPaginator so that each of its pages sits on a larger sheet with margins
 * and a page number. Sizes arrive in centimeters and are converted to 96-dpi pixels, and the inner
 * paginator is told to fill only the area inside the margins. GetPage shrinks each inner page
 * slightly, places it at the margin offset and draws the 1-based page number above it.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

/// <summary>
/// 为打印页面加上页边距与页码。
/// </summary>
public sealed class PaginatorWrapper : DocumentPaginator
{
    private Size pageSize;                 //page size in pixels
    private Thickness margin;              //page margin in pixels
    private DocumentPaginator paginator;   //wrapped paginator
    private Typeface typeface;             //page number font

    /// <summary>
    /// 页面尺寸和页边距以厘米为单位。
    /// </summary>
    /// <param name="paginator"></param>
    /// <param name="pageSize"></param>
    /// <param name="margin"></param>
    public PaginatorWrapper(DocumentPaginator paginator, Size pageSize, Thickness margin)
    {
        this.pageSize = new Size(CentimeterToPixel(pageSize.Width), CentimeterToPixel(pageSize.Height));
        this.margin = new Thickness(CentimeterToPixel(margin.Left), CentimeterToPixel(margin.Top), CentimeterToPixel(margin.Right), CentimeterToPixel(margin.Bottom));
        this.paginator = paginator;
        // For a 21 × 29.7 cm sheet with 2 cm margins, the sheet is about 793.7 × 1122.5 px and the
        // inner area about 642.5 × 971.3 px.
        this.paginator.PageSize = new Size(this.pageSize.Width - this.margin.Left - this.margin.Right, this.pageSize.Height - this.margin.Top - this.margin.Bottom);
    }

    private double CentimeterToPixel(double centimeter)
    {
        return centimeter / 2.54 * 96;
    }

    private Rect Move(Rect rect)
    {
        // An empty Rect has no position to shift, so it is passed through unchanged.
        if (rect.IsEmpty)
        {
            return rect;
        }
        return new Rect(rect.Left + margin.Left, rect.Top + margin.Top, rect.Width, rect.Height);
    }

    public override DocumentPage GetPage(int pageNumber)
    {
        DocumentPage page = paginator.GetPage(pageNumber);
        ContainerVisual newPage = new ContainerVisual();
        DrawingVisual title = new DrawingVisual();
        using (DrawingContext context = title.RenderOpen())
        {
            if (typeface == null)
            {
                typeface = new Typeface("");
            }
            FormattedText text = new FormattedText("" + (pageNumber + 1), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 14, Brushes.Black);
            // The negative Y draws the number 24 px above the content's top edge, which lands in
            // the top margin once the page is shifted.
            context.DrawText(text, new Point(0, -24));
        }

        ContainerVisual smallerPage = new ContainerVisual();
        smallerPage.Children.Add(page.Visual);
        // Scales the content to 95% and offsets it by 2.5% of the content box on each axis, which
        // leaves equal 2.5% bands on both sides.
        smallerPage.Transform = new MatrixTransform(0.95, 0, 0, 0.95, 0.025 * page.ContentBox.Width, 0.025 * page.ContentBox.Height);
        newPage.Children.Add(smallerPage);
        newPage.Children.Add(title);
        newPage.Transform = new TranslateTransform(margin.Left, margin.Top);
        return new DocumentPage(newPage, pageSize, Move(page.BleedBox), Move(page.ContentBox));
    }

    public override bool IsPageCountValid
    {
        get { return paginator.IsPageCountValid; }
    }

    public override int PageCount
    {
        get { return paginator.PageCount; }
    }

    /// <summary>
    /// Reads and writes go to the inner paginator, so this is the area inside the margins rather
    /// than the full sheet size.
    /// </summary>
    public override Size PageSize
    {
        get { return paginator.PageSize; }
        set { paginator.PageSize = value; }
    }

    public override IDocumentPaginatorSource Source
    {
        get { return paginator.Source; }
    }
}
