/*
 * Template element that the renderer turns into a label-value grid. Its fields are laid out row by
 * row, ColumnsCount per row, four unless set otherwise.
 */
using System.Collections.Generic;
using System.Windows;

namespace GarlaLin.Blocks
{
    public class QuasaliaInfo: System.Windows.Documents.Block
    {
        private int mColumnsCount = 4;

        public int ColumnsCount
        {
            get { return mColumnsCount; }
            set { mColumnsCount = value; }
        }

        private List<QuasaliaInfoField> mInfoFields = new List<QuasaliaInfoField>();
        public List<QuasaliaInfoField> QuasaliaInfoFields
        {
            get { return mInfoFields; }
        }
        
    }
}
