using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using Zalnemex.Utilities;
using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.IsaGrafCs
{
	/// <summary>
	/// Collection of the program units of the current resource.
	/// </summary>
	public class IsaGrafPouCollection : CollectionBase
	{
		private readonly IsaGrafDataSet _isaDataSet;
	    private readonly IFileSecurityWhitelist _fileSecurityWhitelist;
	    private readonly IRtuLoader _rtuLoader;

        public IsaGrafPouCollection(
            IsaGrafDataSet isadata,
            IFileSecurityWhitelist fileSecurityWhitelist,
            IRtuLoader rtuLoader)
        {
            _isaDataSet = isadata;
			_fileSecurityWhitelist = fileSecurityWhitelist;
			_rtuLoader = rtuLoader;
			MakePouCollection();
		}
        
		public IsaGrafSystem IsaSystem
		{
			get
			{
			    return _isaDataSet.IsaSystem;
			}
		}

		
		public int Add(IsaGrafPouBase value)
		{
			return( List.Add( value ));
		}

		/// <summary>
		/// returns the IsaGraf Program with the given Name or null
		/// </summary>

		public IsaGrafPouBase Find( string programName )
		{
			// The search runs from the end of the list and skips units whose rows are marked
			// deleted, so a deleted unit never hides a live one with the same name.
			for (int i = List.Count - 1; i >= 0; i--)
			{
				IsaGrafPouBase logic = (IsaGrafPouBase) List[i];
				if ( logic.RowState != DataRowState.Deleted)
				{
					// Names are compared without regard to case, so "Main" and "MAIN" count as the
					// same program.
					if ( programName.ToUpper().Equals( logic.Name.ToUpper() ) )
					{
						return logic;
					}
				}
			}
			return null;
		}

		public IsaGrafPouBase Find( int refPous )
		{
			for (int i = List.Count - 1; i >= 0; i--)
			{
				IsaGrafPouBase logic = (IsaGrafPouBase) List[i];
				// As with the name search, units whose rows are marked deleted are ignored.
				if ( logic.RowState != DataRowState.Deleted)
				{
					if ( logic.RefPOUs == refPous )
					{
						return logic;
					}
				}
			}
			return null;
		}	

		/// <summary>
        /// Return path to STF (RES) files
        /// </summary>
        /// <returns>RES directory of currently open file</returns>
        public string GetPathToStfFiles()
        {
            return _isaDataSet.IsaSystem.GetFolder(IsaFolder.RES);
        }
		
		/// <summary>
		/// Same name as static method, but not static - frustrating!
		/// </summary>
		public string[] GetStfFiles()
		{
		  return GetStfFiles(IsaSystem);
		}

		/// <summary>
		/// Returns all stf files currently in isagraf directory
		/// </summary>
		/// <returns></returns>
		private static string[] GetStfFiles(IsaGrafSystem isaSys)
		{
		  // Returns null, not an empty array, when the RES folder does not exist.
		  string[] files	= null;
		  string	path	= isaSys.GetFolder( IsaFolder.RES);
		    
		  if ( System.IO.Directory.Exists( path ) )
		  {
		    files = System.IO.Directory.GetFiles(path, "*.STF");
		  }

		  return files;
		}

		/// <summary>
		/// completes the installation if the program file
		/// applies to this target 
		/// </summary>
		/// <param name="stfPath"> COM_01.SF</param>
		/// <param name="language"></param>
		public void InstallPou( string stfPath, int language )
		{
			if ( System.IO.File.Exists(stfPath) )
			{
				string[] companionFiles			= FileUtil.GetSisterFiles( stfPath );
				string resourceRootFolder				= _isaDataSet.IsaSystem.GetFolder( IsaFolder.RES  );
				string programName						= FileUtil.GetNameFromPath( stfPath );
				string dbPath							= IsaGrafPouBase.GetDatabasePath( stfPath );
				
				int refPouType							= IsaGrafPouBase.FindRefPOUType( stfPath );

				for (int i = 0; i < companionFiles.Length; i++)
				{
					string filename			= FileUtil.GetFilename( companionFiles[i] );

					//copy the companion files into the configuration directory if they don't match
					// and the config directory files don't already exist
				
					string destPath		= resourceRootFolder + @"\" + filename;
				
					// When the companion already sits in the RES folder, it is left alone, so the
					// file is never deleted and then copied onto itself.
					if ( !companionFiles[i].Equals( destPath, StringComparison.OrdinalIgnoreCase ) )
					{
						if ( System.IO.File.Exists( destPath ) )
							System.IO.File.Delete( destPath );

						// The copy does not overwrite, so the target was deleted just before.
						if ( System.IO.File.Exists( companionFiles[i] ) && !System.IO.File.Exists( destPath ) )	// only copy the companion if it doesn't exist in the target directory
							System.IO.File.Copy( companionFiles[i], destPath, false);
					}
				}
				   
				// create a user logic of the installed program
				// if it doesn't already exist
				IsaGrafPouBase installedLogic = this.Find( programName );

				// A program with a name already in the collection is not added again; only its
				// companion files are refreshed.
				if (installedLogic == null)
				{
					installedLogic		= IsaGrafPouBase.NewIsaGrafLogic( programName, language, refPouType, _isaDataSet, _fileSecurityWhitelist, _rtuLoader);
					// Parameters are imported only when the unit's database path is found.
					if (dbPath != null)
					{
						installedLogic.ImportParams( dbPath );
					}
					
					this.Add(installedLogic);
				}
			}
		} 
	
		private void MakePouCollection()
		{
			IsaGrafPouBase newIsaGrafLogic;

			Clear();	//clears the POU collection
			
			try
			{
				int myRefResource = _isaDataSet.RefResource;
			
				foreach ( DataRow row in _isaDataSet.TblPoUs.Rows )
				{
					if ( row.RowState != DataRowState.Deleted )
					{
						int refResource	= (int)row["RefResource"];
						int refPOUType	= (int)row["RefPOUType"];
						
						// Only rows for the current resource become units; rows marked deleted are
						// skipped.
						if (refResource == myRefResource)
						{
							newIsaGrafLogic = IsaGrafPouBase.NewIsaGrafLogic(row, refPOUType, _isaDataSet, _fileSecurityWhitelist, _rtuLoader);
							// A null result means the row's unit type produced no unit, and that
							// row is left out.
							if (newIsaGrafLogic != null)
							{
								this.Add(newIsaGrafLogic);
							}
						}
					}
				}
			}
			catch ( OleDbException Ex )
			{
				// An OleDbException stops the loading, and the units added before it stay in the
				// collection.
				MessageBox.Show( "Make_LogicAppProgramCollection: " + Ex.Message );
			}
		}

		public void Remove(IsaGrafPouBase value)
		{
			for (int i = List.Count - 1; i >= 0; i--)
			{
				IsaGrafPouBase logic = (IsaGrafPouBase) List[i];
				
				// Every unit with the same name, regardless of case, is removed, not only the
				// given object.
				if ( value.Name.ToUpper().Equals( logic.Name.ToUpper() ) )
				{
					List.Remove(logic);			// remove if found
				}
			}
		}

		public void	SetItem( int index, IsaGrafPouBase value)
		{
			List[index] = value;
		}
		
		/// <summary>
		/// These hooks do nothing, so the collection accepts any object, with no type check on
		/// insert or set.
		/// </summary>
		protected override void OnInsert(int index,Object value)
		{
		}
		
		protected override void OnRemove(int index,Object value)
		{
		}

		protected override void OnSet(int index,Object oldValue,Object newValue)
		{
		}
		
		protected override void OnValidate(Object value)
		{
		}
	}
}
