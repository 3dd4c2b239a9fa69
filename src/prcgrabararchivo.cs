/*
 * Writes a text string to a file as UTF-8 without a byte order mark, replacing any earlier
 * content. Each entry point stores the path and text in fields, calls initialize, and then calls
 * executePrivate, which runs S111 to do the write and then cleanup. The error outputs are set to
 * an empty description and false before the run, and S111 does not change them. A failed write
 * therefore surfaces as an exception, not through those outputs.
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
   public class prcgrabararchivo : GXProcedure
   {
      public override void initialize( )
      {
         AV9ErrorDescripcion = "";
         /* Execute Start event if defined. */
         context.Gx_err = 0;
      }

      private void S111( )
      {
         /* 'START' Routine */
         System.Text.Encoding outputFileEncoding =  new System.Text.UTF8Encoding(false);
         // With append false, an existing file is truncated and overwritten, and a missing file is
         // created.
         bool append =  false;
         // The constructor throws when the path is null or empty or its directory does not exist,
         // and in that case nothing is written.
         System.IO.StreamWriter writer = new System.IO.StreamWriter(AV10filename, append, outputFileEncoding);
         try
         {
            // A null AV11xml writes nothing and leaves an empty file.
            writer.Write( AV11xml);
         }
         finally
         {
            // Close flushes the buffered text to disk, and releases the file when Write throws.
            writer.Close();
         }
      }

      private bool AV8Error ;
      private string AV11xml ;
      private string AV10filename ;
      private string AV9ErrorDescripcion ;
      private string aP2_ErrorDescripcion ;
      private bool aP3_Error ;

      public prcgrabararchivo( )
      {
         context = new GeneXus.Application.GxContext( );
         DataStoreUtil.LoadDataStores( context);
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      public prcgrabararchivo( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void release( )
      {
      }

      public void execute( string aP0_filename ,
                           string aP1_xml ,
                           out string aP2_ErrorDescripcion ,
                           out bool aP3_Error )
      {
         this.AV10filename = aP0_filename;
         this.AV11xml = aP1_xml;
         this.AV9ErrorDescripcion = "" ;
         this.AV8Error = false ;
         initialize();
         executePrivate();
         aP2_ErrorDescripcion=this.AV9ErrorDescripcion;
         aP3_Error=this.AV8Error;
      }

      public bool executeUdp( string aP0_filename ,
                              string aP1_xml ,
                              out string aP2_ErrorDescripcion )
      {
         this.AV10filename = aP0_filename;
         this.AV11xml = aP1_xml;
         this.AV9ErrorDescripcion = "" ;
         this.AV8Error = false ;
         initialize();
         executePrivate();
         aP2_ErrorDescripcion=this.AV9ErrorDescripcion;
         aP3_Error=this.AV8Error;
         // Returns the error flag, which stays false whenever S111 completes.
         return AV8Error ;
      }

      public void executeSubmit( string aP0_filename ,
                                 string aP1_xml ,
                                 out string aP2_ErrorDescripcion ,
                                 out bool aP3_Error )
      {
         prcgrabararchivo objprcgrabararchivo;
         objprcgrabararchivo = new prcgrabararchivo();
         objprcgrabararchivo.AV10filename = aP0_filename;
         objprcgrabararchivo.AV11xml = aP1_xml;
         objprcgrabararchivo.AV9ErrorDescripcion = "" ;
         objprcgrabararchivo.AV8Error = false ;
         objprcgrabararchivo.context.SetSubmitInitialConfig(context);
         objprcgrabararchivo.initialize();
         // The write happens later on a pool thread. The out values assigned below come from this
         // instance, not from the queued one.
         ThreadPool.QueueUserWorkItem(new WaitCallback(executePrivateCatch), objprcgrabararchivo);
         aP2_ErrorDescripcion=this.AV9ErrorDescripcion;
         aP3_Error=this.AV8Error;
      }

      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((prcgrabararchivo)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            // The exception is logged to the event log and then rethrown on the pool thread.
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
