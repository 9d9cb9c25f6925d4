/*
 * Appends one row to a named sheet of an existing .xls workbook and saves it over the same file,
 * so tests can fill the program's Excel model as a user would. Arguments alternate header text and
 * value, and each value goes under the column whose row-0 header matches that text.
 */
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Tests
{
    // rows typed into a copy of the Excel model as a user fills it: numbers, dates and text in their cells
    public static class Excel
    {
        public static void Add(string file, string sheetName, params object[] cells)
        {
            HSSFWorkbook workbook;
            // The whole workbook is read and this stream closed before File.Create truncates the
            // same path below.
            using (FileStream stream = File.OpenRead(file))
            {
                workbook = new HSSFWorkbook(stream);
            }
            ISheet sheet = workbook.GetSheet(sheetName);
            IRow header = sheet.GetRow(0);
            IRow row = sheet.CreateRow(sheet.LastRowNum + 1);
            for (int i = 0; i < cells.Length; i += 2)
            {
                int column = 0;
                // The header text must match exactly and must appear in row 0.
                while (header.GetCell(column).StringCellValue != (string)cells[i])
                {
                    column++;
                }
                ICell cell = row.CreateCell(column);
                if (cells[i + 1] is string text)
                {
                    cell.SetCellValue(text);
                }
                else if (cells[i + 1] is DateTime day)
                {
                    cell.SetCellValue(day);
                    // SetCellValue stores a DateTime as a number, and without this date format the
                    // cell would show that number.
                    cell.CellStyle = workbook.CreateCellStyle();
                    cell.CellStyle.DataFormat = workbook.CreateDataFormat().GetFormat("dd/mm/yyyy");
                }
                else
                {
                    // Any other value, such as the int 20100, is stored as a double.
                    cell.SetCellValue(Convert.ToDouble(cells[i + 1]));
                }
            }
            using (FileStream stream = File.Create(file))
            {
                workbook.Write(stream);
            }
        }
    }
}
