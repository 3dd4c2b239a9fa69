/*
 * Checks a currency code against the value list of gxdomaincfe_dgi_gub_uytipmontype. It sets the
 * error flag to false when the code is in that list and to true when it is not. Each entry point
 * stores the code, runs S111 through executePrivate and hands back AV9error.
 */
namespace GeneXus.Programs {
   using System;
   using GeneXus.Data;
   using GeneXus.Data.NTier;
   using GeneXus.Data.NTier.ADO;
   using GeneXus.Procedure;
   using GeneXus.Utils;
   using System.Xml.Serialization;
   using System.Threading;
   public class prcmonedavalida : GXProcedure
   {
      public override void initialize( )
      {
         /* Execute Start event if defined. */
         context.Gx_err = 0;
      }

      private void S111( )
      {
         /* 'START' Routine */
         if ( gxdomaincfe_dgi_gub_uytipmontype.getValues().IndexOf(StringUtil.RTrim( AV8tpoMoneda))>=0 )
         {
            AV9error = false;
         }
         else
         {
            // Any code not found in the list is reported as an error.
            AV9error = true;
         }
      }

      private bool AV9error ;
      private string AV8tpoMoneda ;
      private bool aP1_error ;

      public prcmonedavalida( )
      {
         context = new GeneXus.Application.GxContext( );
         DataStoreUtil.LoadDataStores( context);
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      public prcmonedavalida( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void release( )
      {
      }

      public void execute( string aP0_tpoMoneda ,
                           out bool aP1_error )
      {
         this.AV8tpoMoneda = aP0_tpoMoneda;
         // Cleared before each run; S111 sets the flag on both of its paths.
         this.AV9error = false ;
         initialize();
         executePrivate();
         aP1_error=this.AV9error;
      }

      /// <summary>
      /// Returns the flag directly: true means the code was not found.
      /// </summary>
      public bool executeUdp( string aP0_tpoMoneda )
      {
         this.AV8tpoMoneda = aP0_tpoMoneda;
         this.AV9error = false ;
         initialize();
         executePrivate();
         aP1_error=this.AV9error;
         return AV9error ;
      }

      public void executeSubmit( string aP0_tpoMoneda ,
                                 out bool aP1_error )
      {
         prcmonedavalida objprcmonedavalida;
         objprcmonedavalida = new prcmonedavalida();
         objprcmonedavalida.AV8tpoMoneda = aP0_tpoMoneda;
         objprcmonedavalida.AV9error = false ;
         objprcmonedavalida.context.SetSubmitInitialConfig(context);
         objprcmonedavalida.initialize();
         // Validation runs later on a pool thread. aP1_error is assigned at once from this
         // instance's field, not from the queued instance.
         ThreadPool.QueueUserWorkItem(new WaitCallback(executePrivateCatch), objprcmonedavalida);
         aP1_error=this.AV9error;
      }

      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((prcmonedavalida)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            throw ;
         }
      }

      private void executePrivate( )
      {
         /* Execute user event: Start */
         S111 ();
         cleanup();
      }

      public void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

   }

}
