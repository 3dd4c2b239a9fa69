namespace GeneXus.Programs {
   using System;
   using System.Globalization;
   using GeneXus.Procedure;
   using GeneXus.Utils;
   /// <summary>
   /// Reads an imported date as Office shows it, day/month/year. An empty text, or one that is no
   /// date, gives the empty date.
   /// </summary>
   public class prcstringimportafecha : GXProcedure
   {
      public prcstringimportafecha( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( string aP0_texto ,
                           out DateTime aP1_fecha )
      {
         this.AV8texto = aP0_texto;
         this.AV9fecha = DateTime.MinValue ;
         initialize();
         executePrivate();
         aP1_fecha=this.AV9fecha;
      }

      private void executePrivate( )
      {
         if ( ! DateTime.TryParseExact( StringUtil.Trim( AV8texto), "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out AV9fecha) )
         {
            AV9fecha = DateTime.MinValue;
         }
         cleanup();
      }

      public void cleanup( )
      {
         exitApplication();
      }

      public override void initialize( )
      {
         context.Gx_err = 0;
      }

      private string AV8texto ;
      private DateTime AV9fecha ;
   }

}
