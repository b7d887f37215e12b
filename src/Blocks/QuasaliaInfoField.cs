using System.Windows;

namespace GarlaLin.Blocks
{
    /// <summary>
    /// One "label：value" cell inside a QuasaliaInfo; the value is read from the named property of
    /// the document's DataContext.
    /// </summary>
    public class QuasaliaInfoField : System.Windows.Documents.Block
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string QuasaliaFieldName { get; set; }
        /// <summary>
        /// 列宽度
        /// </summary>
        public GridLength QuasaliaWidth { get; set; }
        /// <summary>
        /// 要打印的名称，默认为字段名字
        /// </summary>
        public string QuasaliaPrintName { get; set; }
        /// <summary>
        /// 打印格式化设置
        /// </summary>
        public string Format { get; set; }
    }
}
