/*
 * Contract used by the printer to parse templates, count pages and render one page of a document
 * in place.
 */
using System.Windows.Documents;
using System.Windows.Markup;

namespace GarlaLin.DocumentRenders
{
    public interface IDocumentRenderer
    {
        QuasaliaPageResult GetQuasaliaPageResult(FlowDocument doc);
        void Render(FlowDocument doc, int pageIndex, int pageSize);
        ParserContext GetQuasaliaParserContext();


    }
}
