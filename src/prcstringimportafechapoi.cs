namespace GeneXus.Programs {
   using System;
   using GeneXus.Procedure;
   using GeneXus.Utils;
   /// <summary>
   /// Reads an imported date as the workbook reader gives a date cell: its serial number, counted
   /// in days as Office counts them ("46369" is 2026-12-13). An empty text, or one that is no
   /// number, gives the empty date.
   /// </summary>
   public class prcstringimportafechapoi : GXProcedure
   {
      public prcstringimportafechapoi( IGxContext context )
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
         AV10serie = NumberUtil.Val( AV8texto, ".");
         if ( ( AV10serie > 0 ) && ( (double)(AV10serie) < DateTime.MaxValue.ToOADate() ) )
         {
            AV9fecha = DateTime.FromOADate( (double)(AV10serie)).Date;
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

      private decimal AV10serie ;
      private string AV8texto ;
      private DateTime AV9fecha ;
   }

}
