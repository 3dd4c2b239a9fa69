// Stand-in for the utility runtime that the generated code names and that no package registry
// serves: text, number and date helpers.
namespace GeneXus.Utils {
   using System;
   using System.Globalization;
   using GeneXus.Procedure;

   public static class StringUtil
   {
      public static string Trim( string text ) => text.Trim(' ');
      public static string RTrim( string text ) => text.TrimEnd(' ');
      public static int Len( string text ) => text.Length;
      public static int StrCmp( string left, string right ) => string.CompareOrdinal(left, right);

      /// <summary>
      /// The number with the given decimals, right-aligned in length characters.
      /// </summary>
      public static string Str( decimal value ,
                                int length ,
                                int decimals )
      {
         return value.ToString("F" + decimals, CultureInfo.InvariantCulture).PadLeft(length) ;
      }
   }

   public static class NumberUtil
   {
      /// <summary>
      /// The number in the text, read with the given decimal point; 0 when the text is no number.
      /// </summary>
      public static decimal Val( string text ,
                                 string point )
      {
         decimal.TryParse(text.Trim().Replace(point, "."), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal value);
         return value ;
      }
   }

   public static class DateTimeUtil
   {
      public static DateTime Today( IGxContext context ) => DateTime.Today;
      public static DateTime ResetTime( DateTime date ) => date.Date;

      /// <summary>
      /// Adds seconds to a date and time. The empty date stays empty.
      /// </summary>
      public static DateTime TAdd( DateTime date ,
                                   int seconds )
      {
         return date == DateTime.MinValue ? date : date.AddSeconds(seconds) ;
      }
   }

   public class LocalUtil
   {
      /// <summary>
      /// The date as day, month and year, separated by the given separator.
      /// </summary>
      public string DToC( DateTime date ,
                          int format ,
                          string separator )
      {
         return date.ToString("dd'" + separator + "'MM'" + separator + "'yyyy", CultureInfo.InvariantCulture) ;
      }
   }

   public static class GXUtil
   {
      public static void SaveToEventLog( string source ,
                                         Exception exception )
      {
         Console.Error.WriteLine(source + ": " + exception);
      }
   }
}
