// Stand-in for the office runtime that the generated code names and that no package registry
// serves: reads a workbook through NPOI.
namespace GeneXus.Office {
   using System;
   using System.Globalization;
   using System.IO;
   using NPOI.SS.UserModel;

   public class ExcelCells
   {
      public string Text { get; init; }
   }

   /// <summary>
   /// The first sheet of an .xls or .xlsx workbook, rows and columns counted from 1.
   /// </summary>
   public class ExcelDocumentI
   {
      private ISheet sheet ;

      public short ErrCode { get; private set; }
      public string ErrDescription { get; private set; } = "";

      public void Open( string path )
      {
         try
         {
            using FileStream stream = File.OpenRead(path);
            sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
            ErrCode = 0;
            ErrDescription = "";
         }
         catch ( Exception e )
         {
            ErrCode = 1;
            ErrDescription = e.Message;
         }
      }

      /// <summary>
      /// Releases the workbook. Its file was read whole and closed by Open.
      /// </summary>
      public void Close( )
      {
         sheet = null;
      }

      /// <summary>
      /// The cell as stored: a text cell's string, a numeric cell's number in invariant culture
      /// (so a date cell gives its serial number), and "" for an empty or missing cell.
      /// </summary>
      public ExcelCells get_Cells( int row ,
                                   int column ,
                                   int height ,
                                   int width )
      {
         ICell cell = sheet.GetRow(row - 1)?.GetCell(column - 1);
         string text = cell == null ? "" : cell.CellType == CellType.Numeric ? cell.NumericCellValue.ToString(CultureInfo.InvariantCulture) : cell.ToString();
         return new ExcelCells { Text = text } ;
      }
   }
}
