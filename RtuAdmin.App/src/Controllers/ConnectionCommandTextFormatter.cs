/*
 * Builds the tooltip and short hint text for the connection command from whichever project is open
 * when asked. Both methods read the current project through the main form presenter on every call,
 * so the text follows project changes without any notification. When the project has a database,
 * they rebuild the connection settings from its project parameter table and branch on the
 * connection type. A selected FTA replaces the description of the stored connection type.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Presenters;
using Zalnemex.Utilities;

namespace RtuAdmin.App.Controllers
{
    public class ConnectionCommandTextFormatter : IConnectionCommandTextFormatter
    {
        private readonly IMainFormPresenter _mainFormPresenter;

        public ConnectionCommandTextFormatter(IMainFormPresenter mainFormPresenter)
        {
            _mainFormPresenter = mainFormPresenter;
        }

        /// <summary>
        /// Re-read from the presenter's current project service on each access rather than stored,
        /// so a project opened or closed after construction is seen at once.
        /// </summary>
        private IProject CurrentProject
        {
            get { return _mainFormPresenter.CurrentProjectService.Project; }
        }

        /// <summary>
        /// With a project open but no database, the tooltip is empty rather than describing a
        /// connection.
        /// </summary>
        public string GetToolTipText(bool ftaSelected)
        {
           string toolTipText;
           if (CurrentProject == null)
           {
               toolTipText = "Show project's connection settings.\nEnabled when a project is opened.";
           }
           else
           {
               // The FTA check comes before the database check, so with an FTA selected the
               // tooltip describes the FTA route even when the project has no database.
               if (ftaSelected)
               {
                   toolTipText = "Show project's connection settings.\nCurrently set to connect to RTU via an FTA server.";
               }
               else
               {
                   if (CurrentProject.Database == null)
                   {
                       return string.Empty;
                   }
                   // The connection settings are parsed afresh from the project parameter table on
                   // each call.
                   var CurrentProjectConnection = new ConnectionSetupParams(CurrentProject.Database.TblProjectParam);
                   if (CurrentProjectConnection.ConnectionType == ConnectionSetupType.PrimaryPort)//if default connection
                   {
                       toolTipText = string.Format("Show project's connection settings.\nCurrently set to connect to RTU's primary port.");
                   }
                   else
                   {
                       // Only connections other than the primary port use the short description,
                       // which also takes the presenter's current RTU.
                       toolTipText = string.Format("Show project's connection settings.\nCurrently: {0}.", 
                           CurrentProjectConnection.GetShortDescription(_mainFormPresenter.GetCurrentRtu()));
                   }
               }
           }
           return toolTipText;
        }

        public string GetHintText(bool ftaSelected, bool canExecute)
        {
            string hintText;
            // Assumes a project is open whenever canExecute is true, since CurrentProject is
            // dereferenced as soon as canExecute is true.
            if (!canExecute || CurrentProject.Database == null)
            {
                // A disabled command or a project without a database both give the plain
                // "Connection", even when an FTA is selected.
                hintText = "Connection";
            }
            else
            {
                if (ftaSelected)
                {
                    hintText = "Via FTA server";
                }
                else
                {
                    // Here the project is known to have a database, so building the connection
                    // settings cannot meet a missing one.
                    var CurrentProjectConnection = new ConnectionSetupParams(CurrentProject.Database.TblProjectParam);
                    if (CurrentProjectConnection.ConnectionType == ConnectionSetupType.PrimaryPort)//if default connection
                    {
                        hintText = "Connection";
                    }
                    else if (CurrentProjectConnection.ConnectionType == ConnectionSetupType.SerialPort)
                    {
                        hintText = "Via serial port";
                    }
                    else if(CurrentProjectConnection.ConnectionType == ConnectionSetupType.Tcp)
                    {                        
                        // For TCP/IP the hint is the bare IP address.
                        hintText = string.Format("{0}", CurrentProjectConnection.IpAddress);
                    }
                    else if(CurrentProjectConnection.ConnectionType == ConnectionSetupType.Modem)
                    {
                        hintText = "Via modem";
                    }
                    else
                    {
                        // Any connection type not listed above shows "ERROR" as the hint.
                        hintText = "ERROR";
                    }
                }
            }
            return hintText;
        }
    }
}
