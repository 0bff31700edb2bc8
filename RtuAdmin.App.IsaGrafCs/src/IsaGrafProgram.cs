using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;

using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.IsaGrafCs
{
	/// <summary>
	/// A program unit held in the IsaGraf data set.
	/// </summary>
	public class IsaGrafProgram : IsaGrafPouBase
	{
		public DataRow 	ProgramsRow;	// access to the Programs Table in Access
		
		/// <summary>
		/// constructor used when creating a new program
		/// </summary>
		/// <param name="name"></param>
		/// <param name="lang"></param>
		/// <param name="dataset"></param>
		/// <param name="fileSecurityWhitelist"></param>
		/// <param name="rtuLoader"></param>
		public IsaGrafProgram( 
			string name,
			int lang,
			IIsaGrafDataSet dataset,
            IFileSecurityWhitelist fileSecurityWhitelist,
            IRtuLoader rtuLoader) : base (name, lang, 1, dataset, fileSecurityWhitelist, rtuLoader)
		{
			// create a new row in the IsaGrafDataSet.Programs Table
			ProgramsRow = ProgramsTable.NewRow( );
			ProgramsRow["RefPOUs"]	= this.RefPOUs;
			// A new program always starts at Order 1, whatever programs already exist.
			ProgramsRow["Order"]	= 1;
			ProgramsTable.Rows.Add( ProgramsRow );
		}
		
		/// <summary>
		/// constructor used when rows already exist in the Isagraf Data Base
		/// </summary>
		/// <param name="row"></param>
		/// <param name="dataset"></param>
		/// <param name="fileSecurityWhitelist"></param>
		/// <param name="rtuLoader"></param>
		public IsaGrafProgram( 
			DataRow  row,
			IsaGrafDataSet dataset,
			IFileSecurityWhitelist fileSecurityWhitelist,
			IRtuLoader rtuLoader) : base( row, dataset, fileSecurityWhitelist, rtuLoader)
		{
			// Looks up the matching Programs row by RefPOUs, so the Programs row and the base row
			// stay tied by that key.
			ProgramsRow = DbTable.Find( ProgramsTable, "RefPOUs", this.RefPOUs );
		}
		
		
		public void CreateFiles()
		{
			// get a sample file
			// copy it across to the resource directory
			string path =  Application.StartupPath +  @"\New Programs\";

			// The template folder is tried with a space first, then without one.
			if ( !Directory.Exists( path ) )
			{
				 path =  Application.StartupPath +  @"\NewPrograms\";
			}

			// The template name comes from the language, so the language must index into
			// SHORTNAMES.
			string destFilename = "Untitled"  + IsaGrafPouBase.SHORTNAMES[RefLanguage] + ".STF";
			string sourcePath	= path + destFilename;
        
			if ( File.Exists( sourcePath ) )
			{
				string destPath =  string.Format("{0}\\{1}.STF", IsaSystem.GetFolder( IsaFolder.RES), Name);
            
				if ( File.Exists( destPath ) )
				{
					// The attributes are reset to Archive before deleting, so a read-only copy can
					// be removed.
					File.SetAttributes( destPath, FileAttributes.Archive );
					File.Delete( destPath );
				}
                
				File.Copy( sourcePath, destPath );
				File.SetAttributes( destPath, FileAttributes.Archive );
			}
			else
			{
				// With no template, no file is created and the user is only shown a message.
				MessageBox.Show( "Your default logic programs are missing. Please contact your distributor for assistance" );
			}
		}
        
		public override void Delete( )
		{
			base.Delete( );

			// ProgramsRow can be null when the Find in the row constructor finds no Programs row.
			if ( ProgramsRow != null)
			{
				ProgramsRow.Delete( );
			}
		}
        
		public bool Write( string txt )
		{
			try
			{
				string destPath =  string.Format("{0}\\{1}.STF", IsaSystem.GetFolder( IsaFolder.RES), Name);
            
				if ( File.Exists( destPath ) )
				{
					File.Delete( destPath );
				}

				// open a stream for writing to file
				FileStream fsourceStream 	= File.Create( destPath );
				// Each character is cast to one byte, so characters above 255 keep only their low
				// byte.
				byte[] encoded	= new byte[txt.Length];

				// copy the string into a byte array
				for (int i = 0; i < txt.Length; i++)
				{
					encoded[i] = (byte)txt[i];
				}

				// write the binary file
				fsourceStream.Write( encoded, 0, encoded.Length );
				
				// close the stream
				fsourceStream.Close();
			}
			catch ( Exception e )
			{
				// Any failure is reported to the user and turned into a false result, not thrown.
				MessageBox.Show( e.Message );
				return false;
			}

			return true;
		}
	}
}
