/*
 * Turns a bound template FlowDocument into printable WPF tables by reflecting over its data
 * object. GetQuasaliaParserContext lets XAML load the custom block types. GetQuasaliaPageResult
 * counts the detail rows to work out how many pages exist. Render rewrites one page in place
 * inside the section named pagesection: each QuasaliaInfo becomes a label-value table, each
 * QuasaliaTable becomes a styled table holding only that page's slice of rows, and
 * QuasaliaPlaceholder blocks are dropped. Because Render consumes the template blocks it replaces,
 * each page needs a freshly loaded document.
 */
using GarlaLin.Blocks;
using GarlaLin.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;

namespace GarlaLin.DocumentRenders
{
    public class DocumentRenderer : IDocumentRenderer
    {
        /// <summary>
        /// Maps the default XML namespace to GarlaLin.Blocks in the GarlaLin assembly, through both
        /// XmlnsDictionary and a mapping instruction, so unprefixed template tags resolve to these
        /// block classes.
        /// </summary>
        public ParserContext GetQuasaliaParserContext()
        {
            ParserContext context = new ParserContext();
            context.XmlnsDictionary.Add("", "clr-namespace:GarlaLin.Blocks;assembly=GarlaLin");
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XamlTypeMapper.AddMappingProcessingInstruction("",
                "GarlaLin.Blocks", "GarlaLin");
            return context;
        }
        public QuasaliaPageResult GetQuasaliaPageResult(FlowDocument doc)
        {
            QuasaliaPageResult result = new QuasaliaPageResult();
            var dataContext = doc.DataContext;
            // Paging is driven only by the table named enablepaging; other QuasaliaTable elements
            // do not affect the page count.
            var quasaliaTable = doc.FindName("enablepaging") as QuasaliaTable;

            if (quasaliaTable == null)
            {
                throw new Exception("没有设置Name=enablepaging的BwpTable标签");
            }
            var quasaliaDetailCollectionFieldName = quasaliaTable.QuasaliaDetailCollectionFieldName;
            // A blank collection field name means no paging, so both sizes are 0.
            if (!string.IsNullOrWhiteSpace(quasaliaDetailCollectionFieldName))
            {
                int perRowPage = quasaliaTable.QuasaliaPerRowPage;

                // GetProperty(string) finds only a public property with an exact, case-sensitive
                // name on the data object's runtime type.
                var p = dataContext.GetType().GetProperty(quasaliaDetailCollectionFieldName);
                if (p == null)
                {
                    throw new Exception(dataContext.GetType().FullName + "没有属性：" + quasaliaDetailCollectionFieldName);
                }
                // The property must implement ICollection because only its Count is used; a plain
                // IEnumerable is rejected.
                var collect = p.GetValue(dataContext, null) as ICollection;
                if (collect == null)
                {
                    throw new Exception(dataContext.GetType().FullName + "属性：" + quasaliaDetailCollectionFieldName + " 没有实现接口 ICollection");
                }
                int rowsCount = collect.Count;

                // Ceiling division: 25 rows at 10 per page give 2 full pages plus 1 for the
                // remaining 5, so 3; 20 rows give exactly 2, and 0 rows give 0.
                int pageCount = rowsCount / perRowPage;
                if ((rowsCount % perRowPage != 0))
                {
                    pageCount++;
                }
                result.PerPageSize = perRowPage;
                result.TotalPageSize = pageCount;
            }
            else
            {
                result.PerPageSize = 0;
                result.TotalPageSize = 0;
            }

            return result;

        }
        /// <summary>
        /// pageIndex is zero-based and pageSize is the number of rows per page, so rows
        /// pageIndex*pageSize through (pageIndex+1)*pageSize-1 are kept; the document must already
        /// carry its DataContext.
        /// </summary>
        public void Render(FlowDocument doc, int pageIndex, int pageSize)
        {
            var dataContext = doc.DataContext;
            Type dataType = dataContext.GetType();
            // Named template resources; a missing key leaves the style null, and the generated
            // tables are then unstyled.
            var cellStyle = doc.Resources["BorderedCell"] as Style;
            var tableStyle = doc.Resources["BorderedTable"] as Style;
            // Without a section named pagesection, the document is left untouched.
            var section = doc.FindName("pagesection") as Section;
            if (section != null)
            {
                if (pageIndex > 0)
                {
                    // Later pages start on a new sheet once their blocks are appended after page
                    // 0.
                    section.BreakPageBefore = true;
                }

                List<Block> nextQuasaliaInfoElements = new List<Block>();
                List<Block> quasaliaElements = new List<Block>();

                var all = section.Blocks.ToList();
                for (int n = 0; n < all.Count; n++)
                {
                    Block block = all[n];
                    if (block is QuasaliaInfo)
                    {
                        // The following sibling is recorded now, before the info block is removed,
                        // to serve as the anchor for inserting its replacement table.
                        nextQuasaliaInfoElements.Add(block.NextBlock);
                        quasaliaElements.Add(block);
                    }
                }

                List<Table> tabs = new List<Table>();
                foreach (var quasaliaElement in quasaliaElements)
                {
                    QuasaliaInfo info = quasaliaElement as QuasaliaInfo;
                    Table tab = new Table();
                    tab.CellSpacing = 0;
                    tab.BorderThickness = new Thickness(1);
                    // Font, margin, padding and alignment are copied from the info element so
                    // template styling carries over to the generated table.
                    tab.FontSize = info.FontSize;
                    tab.FontFamily = info.FontFamily;
                    tab.Margin = info.Margin;
                    tab.Padding = info.Padding;
                    tab.TextAlignment = info.TextAlignment;

                    // Creates one TableColumn for each of the ColumnsCount slots, sized from the
                    // field at the same index.
                    for (int i = 0; i < info.ColumnsCount; i++)
                    {
                        TableColumn tabCol = new TableColumn();
                        // Indexing past the end of the list throws ArgumentOutOfRangeException, so
                        // a slot with no matching field gets a fixed width of 100; for example,
                        // ColumnsCount 4 with 3 fields gives a fourth column of width 100.
                        try
                        {
                            var infoField = info.QuasaliaInfoFields[i];
                            tabCol.Width = infoField.QuasaliaWidth;
                        }
                        catch (IndexOutOfRangeException)
                        {
                            tabCol.Width = new GridLength(100);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            tabCol.Width = new GridLength(100);
                        }

                        tab.Columns.Add(tabCol);
                    }

                    var rowGroup = new TableRowGroup();
                    // All generated rows go into this single row group; the column count comes
                    // from ColumnsCount, not from the number of fields.
                    tab.RowGroups.Add(rowGroup);
                    TableRow row = new TableRow();
                    for (int i = 0; i < info.QuasaliaInfoFields.Count; i++)
                    {
                        // Fields fill rows left to right: with ColumnsCount 4 and 6 fields, fields
                        // 0-3 form row one (added when d reaches 3) and fields 4-5 form row two
                        // (added at the last field).
                        int d = i % info.ColumnsCount;
                        if (d == 0)
                        {
                            row = new TableRow();
                        }
                        var infoField = info.QuasaliaInfoFields[i];
                        // The label is the print name followed by a full-width colon; the value is
                        // appended only when it is non-null.
                        string text = infoField.EGetQuasaliaPrintName(dataType) + "：";

                        var propInfo = dataType.GetProperty(infoField.QuasaliaFieldName);
                        if (propInfo == null)
                        {
                            throw new Exception(dataType + " 不存在属性：" + infoField.QuasaliaFieldName);
                        }
                        var value = propInfo.GetValue(dataContext, null);
                        if (value != null)
                        {
                            string strFormat = "{0}";
                            if (!string.IsNullOrEmpty(infoField.Format))
                            {
                                // Builds a composite format such as {0:yyyy-MM-dd} from the
                                // field's Format, so Format holds only the format specifier.
                                strFormat = "{0:{format}}".Replace("{format}", infoField.Format);
                            }
                            text += string.Format(strFormat, value);
                        }

                        var cell = new TableCell(new Paragraph(new Run(text)));
                        // Each cell takes its font, padding and alignment from its own field
                        // element, not from the info element.
                        cell.FontSize = infoField.FontSize;
                        cell.FontFamily = infoField.FontFamily;

                        cell.Padding = infoField.Padding;
                        cell.TextAlignment = infoField.TextAlignment;

                        row.Cells.Add(cell);
                        // A row is committed when it fills its last column or when the final field
                        // is reached, so a partial last row is still added.
                        if (i == info.QuasaliaInfoFields.Count - 1 || (d == info.ColumnsCount - 1))
                        {
                            rowGroup.Rows.Add(row);
                        }

                    }
                    tabs.Add(tab);

                }

                

                foreach (var quasaliaElement in quasaliaElements)
                {
                    // Removes the original info blocks; their recorded next siblings stay in the
                    // section.
                    section.Blocks.Remove(quasaliaElement);
                }
                int ii = -1;
                //将基本信息插入表格到每页头


                foreach (var b in nextQuasaliaInfoElements)
                {
                    ii = ii + 1;
                    // Each table is placed before the block that followed its info element, so it
                    // lands at the info element's old position; both lists are in the same order.
                    section.Blocks.InsertBefore(b, tabs[ii]);
                }

                List<Block> preQuasaliaTabElements = new List<Block>();
                List<Block> quasaliaTabElements = new List<Block>();
                List<Block> blocks = section.Blocks.ToList();
                for (int m = 0; m < blocks.Count; m++)
                {
                    Block block = blocks[m];
                    if (block is QuasaliaTable)
                    {
                        // Anchored on the preceding sibling, so the generated table can be
                        // inserted where the template table stood once that table is removed.
                        preQuasaliaTabElements.Add(block.PreviousBlock);
                        quasaliaTabElements.Add(block);
                    }
                }

                List<Table> tables = new List<Table>();
                foreach (var quasaliaTabElement in quasaliaTabElements)
                {
                    QuasaliaTable btable = quasaliaTabElement as QuasaliaTable;
                    string quasaliaDetailCollectionFieldName = btable.QuasaliaDetailCollectionFieldName;

                    PropertyInfo pt = dataType.GetProperty(quasaliaDetailCollectionFieldName);
                    // The row element type is the return type of the collection type's public Find
                    // method, for example T for List<T>; it is used to read column properties and
                    // print-name attributes.
                    var rowType = pt.PropertyType.GetMethod("Find").ReturnType;
                    var collect = pt.GetValue(dataContext, null) as ICollection;
                    Table table = new Table();
                    table.Style = tableStyle;

                    // Layout and font settings come from the template table, while borders come
                    // from the BorderedTable style.
                    table.Margin = btable.Margin;
                    table.Padding = btable.Padding;
                    table.FontSize = btable.FontSize;
                    table.FontFamily = btable.FontFamily;
                    table.TextAlignment = btable.TextAlignment;
                    //  循环添加列
                    foreach (var column in btable.QuasaliaColumns)
                    {
                        TableColumn tabCol = new TableColumn();
                        // Column widths come straight from the template, and columns appear in
                        // declaration order.
                        tabCol.Width = column.QuasaliaWidth;
                        table.Columns.Add(tabCol);
                    }
                    //  添加Header
                    var headRowGroup = new TableRowGroup();
                    // The header row and the data rows share this single row group.
                    table.RowGroups.Add(headRowGroup);
                    var headerRow = new TableRow();
                    foreach (var column in btable.QuasaliaColumns)
                    {
                        var cellHeader = new TableCell(new Paragraph(new Run(column.EGetQuasaliaPrintName(rowType))));
                        cellHeader.Style = cellStyle;
                        headerRow.Cells.Add(cellHeader);
                    }
                    headRowGroup.Rows.Add(headerRow);
                    // Row window for the page: pageIndex 2 with pageSize 10 keeps rows 20 to 29,
                    // and the whole collection is still enumerated.
                    int start = pageIndex * (pageSize);
                    int end = start + pageSize;
                    int rowIndex = -1;
                    //  循环添加数据行
                    foreach (var obj in collect)
                    {
                        rowIndex = rowIndex + 1;
                        if (rowIndex >= start && rowIndex < end)
                        {
                            var row = new TableRow();

                            foreach (var column in btable.QuasaliaColumns)
                            {
                                // EGetValue formats the cell text from the row object's property
                                // and throws if a column names a property the row type lacks.
                                var cell = new TableCell(new Paragraph(new Run(column.EGetValue(rowType, obj))));
                                cell.TextAlignment = column.TextAlignment;
                                cell.Style = cellStyle;
                                row.Cells.Add(cell);
                            }

                            headRowGroup.Rows.Add(row);
                        }


                    }
                    tables.Add(table);

                }
                //table替换掉BwpTable
                foreach (var quasaliaTabElement in quasaliaTabElements)
                {

                    section.Blocks.Remove(quasaliaTabElement);
                }
                int j = -1;
                foreach (var b in preQuasaliaTabElements)
                {

                    j = j + 1;
                    // Each generated table goes right after the recorded previous sibling, in the
                    // same order as the template tables.
                    section.Blocks.InsertAfter(b, tables[j]);

                }

                //处理签名区域
                var tabList = section.Blocks.ToList();
                // Iterates a snapshot taken by ToList, so removing placeholders does not disturb
                // the enumeration.
                foreach (var b in tabList)
                {
                    if (b is QuasaliaPlaceholder)
                    {
                        section.Blocks.Remove(b);
                    }
                }
            }
        }
    }
}
