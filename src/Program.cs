/*
 * Takes a procedure name as the first argument, parses the remaining arguments into the types that
 * procedure's execute takes, runs it, and prints each of its out values to standard output, one
 * per line. The exit code is 0 after a call returns and 2 when the name is absent or unknown.
 */
namespace GeneXus.Programs {
   using System;
   /// <summary>
   /// Starts one procedure as a main program, with a context of its own:
   ///   prcprocesararchivoexcel empresaId archivoExcelId clave
   ///   prcgetempresaparm empresaId code
   ///   prcgrabararchivo file text
   ///   prcmonedavalida code
   /// </summary>
   public static class Program
   {
      public static int Main( string[] args )
      {
         // With no arguments the name is the empty string, which matches no case and falls through
         // to the usage message.
         switch ( args.Length > 0 ? args[0] : "" )
         {
               case "prcprocesararchivoexcel" :
                  // A missing argument or a non-numeric id throws before the procedure starts, so
                  // no exit code is returned.
                  new prcprocesararchivoexcel().execute( long.Parse( args[1]), int.Parse( args[2]), args[3]) ;
                  return 0 ;
               case "prcgetempresaparm" :
                  new prcgetempresaparm().execute( long.Parse( args[1]), args[2], out string valor) ;
                  Console.WriteLine(valor);
                  return 0 ;
               case "prcgrabararchivo" :
                  new prcgrabararchivo().execute( args[1], args[2], out string descripcion, out bool error) ;
                  Console.WriteLine(descripcion);
                  // The bool prints as True or False.
                  Console.WriteLine(error);
                  return 0 ;
               case "prcmonedavalida" :
                  new prcmonedavalida().execute( args[1], out bool rechazada) ;
                  Console.WriteLine(rechazada);
                  return 0 ;
         }
         Console.Error.WriteLine("usage: prcprocesararchivoexcel empresaId archivoExcelId clave | prcgetempresaparm empresaId code | prcgrabararchivo file text | prcmonedavalida code");
         return 2 ;
      }
   }

}
