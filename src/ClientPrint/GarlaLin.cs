/*
 * Loads a flow-document XAML template, binds it to a data object and prints it, using one rendered
 * copy for each page of detail rows. The constructor parses the template once and asks the
 * renderer how many pages there are. GetFlowDocument later reloads the template for every page,
 * renders each copy for its slice of rows and joins their blocks into the first copy. PrintDirect
 * sends that joined document to the printer on the dispatcher at idle priority. The constructor
 * also queues writing its unrendered document into an in-memory XPS package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Threading;
using System.IO.Packaging;
using System.IO;
using GarlaLin.Blocks;
using GarlaLin.Extensions;
using GarlaLin.DocumentRenders;
using System.Windows.Markup;
namespace ClientPrint
{
    public class GarlaLin
    {

        /// <summary>
        /// 执行打印的委托
        /// </summary>
        /// <param name="pdlg"></param>
        /// <param name="paginator"></param>
        private delegate void DoPrintMethod(PrintDialog pdlg, DocumentPaginator paginator);
        /// <summary>
        /// 加载XPS文档
        /// </summary>
        private delegate void LoadXpsMethod();


        /// <summary>
        /// Parsed in the constructor; it holds the bound data and feeds the page count and the XPS
        /// package, but PrintDirect prints a separately built document.
        /// </summary>
        private FlowDocument mDocument;
        private QuasaliaPageResult mPageResult;
        private string mXamlFileName;
        /// <summary>
        /// One dialog instance is reused for every PrintDirect call; it is never shown, so printing
        /// uses its current queue settings.
        /// </summary>
        PrintDialog mPrintDialog = new PrintDialog();


        private IDocumentRenderer mDocumentRenderer
        { get; set; }

        public GarlaLin(string xamlFileName, object data, IDocumentRenderer renderer)
        {
            this.mXamlFileName = xamlFileName;
            this.mDocumentRenderer = renderer;

            if (mDocumentRenderer == null)
            {
                mDocumentRenderer = new DocumentRenderer();
            }

            StreamResourceInfo sri;
            sri = Application.GetRemoteStream(new Uri(xamlFileName, UriKind.RelativeOrAbsolute));
            var pc = mDocumentRenderer.GetQuasaliaParserContext();
            mDocument = (FlowDocument)XamlReader.Load(sri.Stream, pc);
            mDocument.PagePadding = new Thickness(50);
            // Must be set before GetQuasaliaPageResult, which reads DataContext to count the
            // detail rows.
            mDocument.DataContext = data;

            mPageResult = mDocumentRenderer.GetQuasaliaPageResult(mDocument);

            #region 构建打印XPS 内存文件
            // Queued at ApplicationIdle, so the XPS write runs only after the constructor returns
            // and the dispatcher has handled higher-priority work.
            Dispatcher.CurrentDispatcher.BeginInvoke(new LoadXpsMethod(LoadXps), DispatcherPriority.ApplicationIdle);
            #endregion
        }

        /// <summary>
        /// 取得当前绑定的数据对象
        /// </summary>
        /// <returns></returns>
        public object GetData()
        {
            return mDocument.DataContext;
        }
        public QuasaliaPageResult GetRenderResult()
        {
            return mPageResult;
        }
        public void PrintDirect()
        {
            FlowDocument doc = GetFlowDocument();
            // The document is built synchronously here; only the PrintDocument call is deferred to
            // idle priority on the current dispatcher.
            Dispatcher.CurrentDispatcher.BeginInvoke(new DoPrintMethod(DoPrint), DispatcherPriority.ApplicationIdle, mPrintDialog, ((IDocumentPaginatorSource)doc).DocumentPaginator);
        }
        private void DoPrint(PrintDialog pdlg, DocumentPaginator paginator)
        {
            pdlg.PrintDocument(paginator, "Bwp管理系统");
        }


        public FlowDocument GetFlowDocument()
        {
            QuasaliaPageResult result = GetRenderResult();

            // Page 0 is rendered first and becomes the container that all later pages are appended
            // to.
            FlowDocument firstDocument = GetPageFlowDocument(0, result.PerPageSize);

            //  将所有文档在第一张文档后面进行拼接
            for (int i = 0; i < result.TotalPageSize; i++)
            {
                // Index 0 is already in firstDocument, so only pages 1 and up are rendered and
                // appended; with 3 pages, pages 1 and 2 are added.
                if (i > 0)
                {
                    //  第一页使用FirstDocument这个对象,所以从第二页取起
                    var newDocument = GetPageFlowDocument(i, result.PerPageSize);
                    // ToList snapshots the blocks, so the loop works on a fixed list rather than
                    // on newDocument's live collection.
                    var blocks = newDocument.Blocks.ToList();

                    firstDocument.Blocks.AddRange(blocks);
                }
            }

            return firstDocument;
        }

        /// <summary>
        /// Reloads the template from its source on every call so each page gets its own block tree,
        /// because Render edits the document in place and a WPF element can have only one parent.
        /// </summary>
        private FlowDocument GetPageFlowDocument(int pageIndex, int pageSize)
        {
            StreamResourceInfo sri;
            sri = Application.GetRemoteStream(new Uri(mXamlFileName, UriKind.RelativeOrAbsolute));
            var pc = mDocumentRenderer.GetQuasaliaParserContext();
            FlowDocument doc = (FlowDocument)XamlReader.Load(sri.Stream, pc);
            doc.PagePadding = new Thickness(50);
            // Every page shares the data object bound in the constructor; Render picks the page's
            // rows, not the data.
            doc.DataContext = GetData();

            mDocumentRenderer.Render(doc, pageIndex, pageSize);

            return doc;
        }

        private void LoadXps()
        {
            #region 构建打印XPS 内存文件
            Package package;
            package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
            // Fixed package URI. Any existing registration is removed first so a later instance
            // can register its own package under the same key, since PackageStore rejects
            // duplicate URIs.
            Uri packageUri = new Uri("pack://InMemoryDocument.xps");
            PackageStore.RemovePackage(packageUri);
            PackageStore.AddPackage(packageUri, package);
            XpsDocument doc = new XpsDocument(package, CompressionOption.Fast, packageUri.AbsoluteUri);
            XpsDocumentWriter xpsDocumentWriter = XpsDocument.CreateXpsDocumentWriter(doc);
            // Writes the constructor's unrendered document, paginated, into the package; Close
            // then finalizes the XPS parts.
            xpsDocumentWriter.Write(((IDocumentPaginatorSource)mDocument).DocumentPaginator);
            doc.Close();
            #endregion
        }
    }
}
