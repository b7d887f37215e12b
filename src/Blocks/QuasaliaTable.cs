/*
 * Template element marking where a paged detail table goes. It names the collection property to
 * list, the number of rows per page and the columns to print.
 */
using System.Collections.Generic;

namespace GarlaLin.Blocks
{
    public class QuasaliaTable: System.Windows.Documents.Block 
    {
        /// <summary>
        /// 每页打印的数据记录数
        /// </summary>
        public int QuasaliaPerRowPage { get; set; }

        public string QuasaliaDetailCollectionFieldName { get; set; }

        


        private List<QuasaliaColumn> mColumns = new List<QuasaliaColumn>();

        public List<QuasaliaColumn> QuasaliaColumns
        {
            get { return mColumns; }
        }

    }
}
