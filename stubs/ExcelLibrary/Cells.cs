// Replacement for ExcelLibrary (CellCollection, Row, Cell): only the members RALLAZO calls.
// Reads and writes go straight through to the NPOI HSSF sheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using NPOI.SS.UserModel;

namespace ExcelLibrary.Office.Excel
{
    public class CellCollection
    {
        private readonly ISheet sheet;

        internal CellCollection(ISheet sheet)
        {
            this.sheet = sheet;
            Rows = new RowCollection(sheet);
        }

        // Bounds of the used cells; an empty sheet gives 0 for the first indexes and -1
        // for the last ones. The row bounds stop at the first used row from their end, since
        // the readers ask for LastRowIndex on every pass of their loops.
        public int FirstRowIndex
        {
            get { return UsedRows(false).Select(r => r.RowNum).DefaultIfEmpty(0).First(); }
        }

        public int LastRowIndex
        {
            get { return UsedRows(true).Select(r => r.RowNum).DefaultIfEmpty(-1).First(); }
        }

        public int FirstColIndex
        {
            get { return UsedRows(false).Select(r => (int)r.FirstCellNum).DefaultIfEmpty(0).Min(); }
        }

        public int LastColIndex
        {
            get { return UsedRows(false).Select(r => r.LastCellNum - 1).DefaultIfEmpty(-1).Max(); }
        }

        public RowCollection Rows { get; }

        public Cell this[int row, int col]
        {
            get { return GetRow(row).GetCell(col); }
            set { GetRow(row).SetCell(col, value); }
        }

        public Row GetRow(int rowIndex)
        {
            return new Row(sheet, rowIndex);
        }

        // The rows that hold at least one cell, from the first or from the last.
        private IEnumerable<IRow> UsedRows(bool fromEnd)
        {
            int first = sheet.FirstRowNum;
            int last = sheet.LastRowNum;
            for (int k = 0; k <= last - first; k++)
            {
                IRow row = sheet.GetRow(fromEnd ? last - k : first + k);
                if (row != null && row.FirstCellNum >= 0 && row.LastCellNum > 0)
                {
                    yield return row;
                }
            }
        }
    }

    public class RowCollection
    {
        private readonly ISheet sheet;

        internal RowCollection(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public Row this[int rowIndex]
        {
            get { return new Row(sheet, rowIndex); }
        }
    }

    // A view on one row of the sheet; the row does not need to exist yet.
    public class Row : IEnumerable<KeyValuePair<int, Cell>>
    {
        private readonly ISheet sheet;
        private readonly int index;

        internal Row(ISheet sheet, int index)
        {
            this.sheet = sheet;
            this.index = index;
        }

        public Cell GetCell(int col)
        {
            IRow row = sheet.GetRow(index);
            return new Cell(CellValues.Read(row?.GetCell(col)));
        }

        public void SetCell(int col, Cell cell)
        {
            IRow row = sheet.GetRow(index) ?? sheet.CreateRow(index);
            ICell target = row.GetCell(col) ?? row.CreateCell(col);
            CellValues.Write(target, cell?.Value);
        }

        // The existing cells of the row in column order.
        public IEnumerator<KeyValuePair<int, Cell>> GetEnumerator()
        {
            IRow row = sheet.GetRow(index);
            if (row == null || row.FirstCellNum < 0)
            {
                yield break;
            }
            for (int col = row.FirstCellNum; col < row.LastCellNum; col++)
            {
                ICell cell = row.GetCell(col);
                if (cell != null)
                {
                    yield return new KeyValuePair<int, Cell>(col, new Cell(CellValues.Read(cell)));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Cell
    {
        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public string StringValue
        {
            get { return Value == null ? "" : Value.ToString(); }
        }
    }

    // How values go into and come out of NPOI cells; shared with DataSetHelper.
    internal static class CellValues
    {
        private const string DateFormat = "yyyy-mm-dd hh:mm:ss";

        private static readonly ConditionalWeakTable<IWorkbook, ICellStyle> dateStyles =
            new ConditionalWeakTable<IWorkbook, ICellStyle>();

        // Numbers become numeric cells, DateTime a date-formatted numeric cell, bool a boolean
        // cell, null and DBNull a blank cell and anything else text.
        public static void Write(ICell cell, object value)
        {
            if (value == null || value is DBNull)
            {
                cell.SetBlank();
                return;
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    cell.SetCellValue(Convert.ToDouble(value));
                    if (IsDateStyle(cell.CellStyle))
                    {
                        // A number written over a date must not read back as a date.
                        cell.CellStyle = cell.Sheet.Workbook.GetCellStyleAt(0);
                    }
                    break;
                case TypeCode.DateTime:
                    cell.SetCellValue((DateTime)value);
                    cell.CellStyle = DateStyle(cell.Sheet.Workbook);
                    break;
                case TypeCode.Boolean:
                    cell.SetCellValue((bool)value);
                    break;
                default:
                    cell.SetCellValue(value.ToString());
                    break;
            }
        }

        // Numeric cells give double (DateTime when date-formatted), text gives string, boolean
        // gives bool, blank or missing gives null and a formula gives its cached value.
        public static object Read(ICell cell)
        {
            if (cell == null)
            {
                return null;
            }
            CellType type = cell.CellType;
            if (type == CellType.Formula)
            {
                type = cell.CachedFormulaResultType;
            }
            switch (type)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue;
                    }
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Error:
                    return FormulaError.ForInt(cell.ErrorCellValue).String;
                default:
                    return null;
            }
        }

        public static byte[] ToBytes(IWorkbook book)
        {
            using (var stream = new MemoryStream())
            {
                book.Write(stream, true);
                return stream.ToArray();
            }
        }

        private static bool IsDateStyle(ICellStyle style)
        {
            return style != null && DateUtil.IsADateFormat(style.DataFormat, style.GetDataFormatString());
        }

        private static ICellStyle DateStyle(IWorkbook book)
        {
            return dateStyles.GetValue(book, b =>
            {
                ICellStyle style = b.CreateCellStyle();
                style.DataFormat = b.CreateDataFormat().GetFormat(DateFormat);
                return style;
            });
        }
    }
}
