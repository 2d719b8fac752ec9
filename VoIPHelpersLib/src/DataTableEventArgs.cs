/*
 * Event data that carries a loaded table with a file name and the ID of the handler that loaded
 * it; CurrentFTPHandlerID reads that same ID.
 */
using System;
using System.Data;


namespace VoIPHelpersLib
{
    public class DataTableEventArgs : EventArgs
    {
        public DataTable Table { get; set; }
        public String Filename { get; set; }
        public Guid ID { get; set;}

        public Guid CurrentFTPHandlerID { get { return ID; } }

        public DataTableEventArgs(DataTable table, String filename, Guid id)
        {
            Table = table;
            Filename = filename;
            ID = id;
        }
    }
}
