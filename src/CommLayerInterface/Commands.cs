using System.Data;

namespace CommLayerInterface
{
    /// <summary>
    /// Commands a communication handler offers, a row each
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Name of the column that holds the id of a command
        /// </summary>
        public const string Appid = "Appid";

        /// <summary>
        /// Creates an empty table of commands
        /// </summary>
        public Commands()
        {
            CommandsTable = new DataTable();
            CommandsTable.Columns.Add(Appid, typeof(int));
        }

        /// <summary>
        /// Gets or sets the table of commands
        /// </summary>
        public DataTable CommandsTable { get; set; }
    }
}
