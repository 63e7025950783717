/*
 * Builds a paged print preview of a WPF element. The constructor and the zoom commands scale the
 * element through its LayoutTransform, run layout, and then call RefreshVisual. RefreshVisual
 * captures the element into a DrawingVisual and stores it in VisualImage. RefreshDocument then
 * picks a page size from that capture's width and cuts the capture into a grid of tiles the size
 * of the printable area. It wraps each tile in a FixedPage of a new FixedDocument, and assigning
 * that document to FixDocument raises the change notification. Element, Scale, VisualImage and
 * PageSize are shared state that each step reads from the step before it.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Q_LCD.ViewModel
{
    public class PrintPreviewViewModel : ViewModelBase
    {
        #region Property

        public FrameworkElement Element
        {
            get;
            private set;
        }

        public double Scale
        {
            get;
            set;
        }

        public DrawingVisual VisualImage
        {get;private set;}

        private FixedDocument _fixDocument;
        public FixedDocument FixDocument
        {
            get { return _fixDocument; }
            set { _fixDocument = value;
                RaisePropertyChanged("FixDocument");
            }
        }

        /// <summary>
        /// Page size in device-independent units. RefreshDocument only ever picks 827 by 1169 or
        /// the same size turned sideways, and every refresh overwrites this starting value.
        /// </summary>
        public Size PageSize
        {
            get; private set;
        } = new Size(827, 1169);

        /// <summary>
        /// A margin of 10 on every side takes 20 off each page dimension, so the printable area of
        /// an 827 by 1169 page is 807 by 1149.
        /// </summary>
        public Thickness PageMargins
        {
            get; private set;
        } = new Thickness(10,10,10,10);

        #endregion Property


        #region constructor

        public PrintPreviewViewModel(FrameworkElement visual)
        {
        
            Element = visual;
            // Keeps a uniform scale the element already has, reading only ScaleX. Any other
            // transform type, or no transform, starts the preview at 1.0.
            var transform = visual.LayoutTransform as ScaleTransform;
            Scale = transform == null ? 1.0 : transform.ScaleX;
            // The transform is replaced and layout is run before the capture, so DesiredSize
            // includes the scale; BuildGraphVisual uses DesiredSize as the capture rectangle.
            visual.LayoutTransform =new ScaleTransform(Scale, Scale);

            visual.UpdateLayout();
            RefreshVisual(visual);
        }

        #endregion constructor

        #region Command

        private RelayCommand _zoomInCommand;

        public ICommand ZoomInCommand
        {
            get
            {
                return _zoomInCommand ??
                    (_zoomInCommand = new RelayCommand(ZoomInMethod, CanZoomIn));
            }
        }

        private RelayCommand _zoomOutCommand;

        public ICommand ZoomOutCommand
        {
            get
            {
                return _zoomOutCommand ??
                    (_zoomOutCommand = new RelayCommand(ZoomOutMethod, CanZoomOut));
            }
        }

        /// <summary>
        /// The limit here matches the guard in ZoomInMethod, so a call made while the command is
        /// disabled changes nothing.
        /// </summary>
        private bool CanZoomIn()
        {
            return Scale < 2.0;
        }

        /// <summary>
        /// Each step of 0.2 rescales the element, runs layout again and rebuilds both the capture
        /// and the whole document, because the page count and the tiles depend on the scaled size.
        /// </summary>
        private void ZoomInMethod()
        {
            if (Scale >= 2.0) return;

            Scale += 0.2;
            Element.LayoutTransform = new ScaleTransform(Scale, Scale);
            Element.UpdateLayout();
            RefreshVisual(Element);
        }

        /// <summary>
        /// Zooming out is allowed only while Scale is above 0.6, the same limit ZoomOutMethod
        /// checks before it subtracts 0.2.
        /// </summary>
        private bool CanZoomOut()
        {
            return Scale > 0.6;
        }

        private void ZoomOutMethod()
        {
            if (Scale <= 0.6) return;

            Scale -= 0.2;
            Element.LayoutTransform = new ScaleTransform(Scale, Scale);
            Element.UpdateLayout();
            RefreshVisual(Element);
        }

        #endregion Command

        #region Method

        /// <summary>
        /// Public, so a caller can capture the element again after it changes. VisualImage must be
        /// replaced before RefreshDocument runs, because RefreshDocument reads it.
        /// </summary>
        public void RefreshVisual(FrameworkElement element)
        {
            DrawingVisual visual = BuildGraphVisual(element);
            VisualImage = visual;
            RefreshDocument();
        }

        public void RefreshDocument()
        {

            Thickness margins = PageMargins;
            DrawingVisual visual = VisualImage;
            Size pageLandscape = new Size(827, 1169);
            Size pagePortrait = new Size(1169, 827);

            // Only the capture's width decides the page. A capture at most 827 wide gets the 827
            // by 1169 page; a 1000-wide capture gets 1169 by 827, whose printable area is 1149 by
            // 807. A tall capture still spreads over several pages vertically.
            PageSize = visual.ContentBounds.Size.Width <= pageLandscape.Width ? pageLandscape : pagePortrait;

            Size paperSize = PageSize;
            // Tiles are built first, in row order, and then one FixedPage is made for each tile in
            // that same order.
            var visuals = this.CreateAllPageVisuals(visual, paperSize, margins);
            var doc = this.CreateFixedDocumentForEachPage(visuals, paperSize, margins);
            FixDocument = doc;
        }

        /// <summary>
        /// Draws a rectangle at 0,0 the size of DesiredSize, filled with an unstretched VisualBrush
        /// of the element. The Drawing of the returned visual is what the page counts later measure
        /// and what each tile draws again.
        /// </summary>
        private DrawingVisual BuildGraphVisual(FrameworkElement visual)
        {
            var transform = visual.LayoutTransform;

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                Rect rect = new Rect
                {
                    X = 0,
                    Y = 0,
                    Width = visual.DesiredSize.Width,
                    Height = visual.DesiredSize.Height,

                };

                Stretch stretch = Stretch.None;

                VisualBrush vb = new VisualBrush(visual)
                {
                    Stretch = stretch,
                };


                dc.DrawRectangle(vb, null, rect);

                dc.PushOpacityMask(Brushes.White);
            }

            return drawingVisual;
        }

        /// <summary>
        /// Adds one page for each tile in list order; an empty list gives a document with no pages.
        /// </summary>
        private FixedDocument CreateFixedDocumentForEachPage(List<DrawingVisual> visuals, Size printPageSize, Thickness pageMargins)
        {
            List<DrawingVisual> pageVisuals = visuals;
            FixedDocument doc = new FixedDocument();
            Point pageOrigin = new Point(pageMargins.Left, pageMargins.Top);
            Size printableArea = printPageSize;
            // The full page size placed at the top-left margin; it serves as the content and bleed
            // box of each FixedPage and of each DocumentPage.
            Rect printableSize = new Rect(pageOrigin, printableArea);
            foreach (DrawingVisual visual in pageVisuals)
            {

                // Only the Size of this DocumentPage is used, and that Size equals printableArea,
                // the full page size.
                DocumentPage page = this.GetDocumentPage(visual, printableArea, printableSize);

                FixedPage fixedPage = new FixedPage
                {
                    ContentBox = printableSize,
                    BleedBox = printableSize,
                    Width = page.Size.Width,
                    Height = page.Size.Height
                };

                // The viewbox is a page-sized rectangle starting at 0,0 in the tile's own
                // coordinates, which takes in both the margin offset and the drawn content.
                // Stretch.Uniform scales it into the content rectangle.
                DrawingBrush vb = new DrawingBrush(visual.Drawing)
                {
                    Stretch = Stretch.Uniform,
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(page.Size)
                };



                // The content rectangle sits at the top-left margin with the printable size, for
                // example at 10,10 with size 807 by 1149 on an 827 by 1169 page.
                Size size = GetPrintablePageSize(pageMargins, printableArea);
                Rect vbpageOrigin = new Rect(pageMargins.Left, pageMargins.Top, size.Width, size.Height);
                Rectangle content = CreateContentRectangle(vb, vbpageOrigin);

                fixedPage.Children.Add(content);
                // PageContent receives its FixedPage through IAddChild, the same route XAML uses
                // to set its child.
                PageContent documentPage = new PageContent();
                ((IAddChild)documentPage).AddChild(fixedPage); 
                doc.Pages.Add(documentPage);
            }

            return doc;

        }

        /// <summary>
        /// Places the rectangle with the FixedPage attached properties: Left and Top come from the
        /// rectangle's origin, and Right and Bottom come from its width and height.
        /// </summary>
        private static Rectangle CreateContentRectangle(Brush vb, Rect rect)
        {
            Rectangle content = new Rectangle
            {
                Width = rect.Width,
                Height = rect.Height,
                Fill = vb
            };

            FixedPage.SetLeft(content, rect.X);
            FixedPage.SetTop(content, rect.Y);
            FixedPage.SetRight(content, rect.Width);
            FixedPage.SetBottom(content, rect.Height);

            return content;
        }

        private DocumentPage GetDocumentPage(DrawingVisual visual, Size printSize, Rect frameRect)
        {
            return new DocumentPage(visual, printSize, frameRect, frameRect);
        }

        /// <summary>
        /// Makes vPages rows by hPages columns of tiles. For example, a 1000 by 2500 drawing with a
        /// printable area of 1149 by 807 gives 4 rows and 1 column, so 4 tiles.
        /// </summary>
        private List<DrawingVisual> CreateAllPageVisuals(DrawingVisual drawingVisual, Size printPageSize, Thickness pageMargins)
        {
            List<DrawingVisual> visuals = new List<DrawingVisual>();
            int vPages = this.GetVerticalPageCount(drawingVisual, printPageSize, pageMargins);
            int hPages = this.GetHorizontalPageCount(drawingVisual, printPageSize, pageMargins);

            Size availableArea = GetPrintablePageSize(pageMargins, printPageSize);

            for (int v = 0; v < vPages; v++)
            {
                for (int h = 0; h < hPages; h++)
                {
                    Rect pageBounds = GetPageBounds(h, v, availableArea);
                    DrawingVisual pageVisual = this.CreatePageVisual(pageBounds, drawingVisual, printPageSize, pageMargins);
                    visuals.Add(pageVisual);
                }
            }
            return visuals;
        }

        /// <summary>
        /// Rows are the ceiling of the drawing height divided by the printable height, after that
        /// height is truncated to a whole number: 2500 / 807 is about 3.1, so 4. An exception
        /// returns 0, and no tiles are then built.
        /// </summary>
        private int GetVerticalPageCount(DrawingVisual visual, Size pageSize, Thickness pageMargins)
        {
            try
            {
                Size printableSize = this.GetPrintablePageSize(pageMargins, pageSize);
                int vp = (int)(printableSize.Height);
                Rect bounds = visual.Drawing.Bounds;
                return (int)System.Math.Ceiling(bounds.Height / vp);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Columns follow the same rule using widths: 1000 / 1149 is about 0.87, so 1.
        /// </summary>
        private int GetHorizontalPageCount(DrawingVisual visual, Size pageSize, Thickness pageMargins)
        {
            try
            {
                Size printableSize = this.GetPrintablePageSize(pageMargins, pageSize);
                int hp = (int)(printableSize.Width);
                var bounds = visual.Drawing.Bounds;
                return (int)System.Math.Ceiling(bounds.Width / hp);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Tile h,v starts at h times the printable width and v times the printable height, in
        /// drawing coordinates. For example, column 0, row 2 on a 1149 by 807 area starts at
        /// 0,1614.
        /// </summary>
        private Rect GetPageBounds(int horizontalPageNumber, int verticalPageNumber, Size printablePageSize)
        {
            #region Page Bounds

            Size currentPageSize = printablePageSize;

            double y = verticalPageNumber * currentPageSize.Height;
            double x = horizontalPageNumber * currentPageSize.Width;

            return new Rect()
            {
                X = x,
                Y = y,
                Size = currentPageSize
            }; 
            #endregion

        }

        /// <summary>
        /// Subtracts the left and right margins from the width and the top and bottom margins from
        /// the height: 1169 by 827 becomes 1149 by 807. Size rejects negative dimensions, so
        /// margins larger than the page throw here.
        /// </summary>
        private Size GetPrintablePageSize(Thickness pageMargins, Size printPageSize)
        {
            #region Printable Size

            double totalMarginsWith = pageMargins.Left + pageMargins.Right;
            double totalMarginsheight = pageMargins.Top + pageMargins.Bottom;

            double printableWidth = printPageSize.Width - totalMarginsWith;
            double printableHeight = printPageSize.Height - totalMarginsheight;

            return new Size(printableWidth, printableHeight); 

            #endregion

        }
        /// <summary>
        /// Draws one tile: first a black outline with a zero-width pen around the printable area,
        /// then the source drawing shifted so that this tile's part reaches the margin.
        /// </summary>
        private DrawingVisual CreatePageVisual(Rect pageBounds, DrawingVisual source, Size printPageSize, Thickness pageMargins)
        {

            DrawingVisual visual = new DrawingVisual();

            using (DrawingContext dc = visual.RenderOpen())
            {
                Size itemSizePrintable = GetPrintablePageSize(pageMargins, printPageSize);
                int size = 0;
                var paper = new Rect(new Point(pageMargins.Left, pageMargins.Top), itemSizePrintable);
                Pen pen = new Pen(Brushes.Black, 0);
                dc.DrawRectangle(null, pen, paper);

                // For the tile at 0,1614 with margins of 10, the shift is 9,-1604, which puts the
                // tile one unit left of the margin horizontally.
                double x = pageMargins.Left - pageBounds.X - 1;
                double y = pageMargins.Top - pageBounds.Y;

                dc.PushTransform(new TranslateTransform(x, y + size));

                // The clip is pushed after the translation, so its rectangle is in source-drawing
                // coordinates, which is pageBounds itself.
                dc.PushClip(new RectangleGeometry(new Rect(new Point(pageBounds.X, pageBounds.Y), new Size(pageBounds.Width, pageBounds.Height))));
                dc.PushOpacityMask(Brushes.White);
                dc.DrawDrawing(source.Drawing);
            }
            return visual;
        }
        #endregion Method
    }
}
