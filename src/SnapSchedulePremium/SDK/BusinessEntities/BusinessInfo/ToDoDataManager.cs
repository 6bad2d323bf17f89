using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Public entry point for ToDo reads and saves. Each call opens and disposes its own
    /// connection.
    /// </summary>
    public class ToDoDataManager : BaseDataManager
    {
        internal ToDoDataManager()
            : base()
        {
        }

        /**
         * Reading
         */

        /// <summary>
        /// Returns an existing ToDo object from the data store using the unique ID field as
        /// the ToDo to locate.
        /// </summary>
        public ToDo ReadToDo(int toDoID)
        {
            ToDo returnObject = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                returnObject = ToDoPersistence.Instance.Read(connection, toDoID);
            }

            return returnObject;
        }

        /// <summary>
        /// Returns a List of ToDo objects.
        /// </summary>
        public List<ToDo> ReadToDos()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<ToDo> returnObject = ToDoPersistence.Instance.ReadAll(connection);
                return returnObject;
            }
        }

        /**
         * Saving
         */

        public bool SaveToDo(ToDo toDo)
        {
            bool result = true;

            ArgumentValidation.CheckNull(toDo, "ToDo");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    result &= ToDoPersistence.Instance.Save(connection, toDo);
                }

                if (result)
                {
                    transaction.Complete();
                }
            }

            return result;
        }
    }
}
