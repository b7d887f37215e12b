/*
 * Paging outcome: rows per page and total number of pages.
 */
namespace GarlaLin.DocumentRenders
{
    public class QuasaliaPageResult
    {
        public int PerPageSize { get; set; }
        public int TotalPageSize { get; set; }
    }
}
