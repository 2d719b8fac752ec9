using System;
using System.Data;

namespace VoIPHelpersLib
{
    public class DataTableEventArgs : EventArgs
    {
        public DataTableEventArgs(DataTable table, string filename, Guid currentFTPHandlerID)
        {
            Table = table;
            Filename = filename;
            CurrentFTPHandlerID = currentFTPHandlerID;
        }

        public string Filename { get;}
        public DataTable Table{ get; }

        public Guid CurrentFTPHandlerID{ get;}
    }
}
