/*
 * Loads employees with five child collections (skills, locations, availability schedules,
 * assignment reasons and tasks) and, if asked, each employee's picture. It also writes an employee
 * and all of those children back in one transaction. Each read goes through a persistence
 * singleton. A populate method for each child type then groups the child rows by EmployeeID and
 * replaces each employee's collection with its group. Saving writes the picture and the employee,
 * deletes stored child rows that are no longer in the in-memory lists, then saves each child with
 * the employee's ID stamped on it. A deletion reverses the order: children go first, then the
 * employee row, and the picture last.
 */
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
    public class EmployeeDataManager : BaseDataManager
    {
        #region Constructor

        internal EmployeeDataManager()
        {
        }

        #endregion

        #region Public Methods

        public List<Employee> ReadEmployees()
        {
            // Skips picture loading; SaveEmployee only writes a picture whose IsLoaded flag is
            // set.
            return ReadEmployees(false);
        }

        /// <summary>
        /// Child collections are filled in a fixed sequence after the employee read. Each populate
        /// step opens its own connection and reads its whole child table, except tasks, whose read
        /// is given the employee list.
        /// </summary>
        public List<Employee> ReadEmployees(bool loadPicture)
        {
            List<Employee> emps = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                emps = EmployeePersistence.Instance.ReadAll(connection);
                PopulateEmployeeSkills(emps);
                PopulateEmployeeLocations(emps);
                PopulateAvailabilitySchedules(emps);
                PopulateEmployeeAssignmentReasons(emps);
                PopulateEmployeeTasks(emps);

                if (loadPicture)
                {
                    foreach (Employee emp in emps)
                    {
                        // Each picture is read by the ID already on the employee's PictureInfo and
                        // replaces that object. IsLoaded is set so a later SaveEmployee writes it
                        // back, and IsDirty is reset so attaching the picture does not itself mark
                        // the employee as changed.
                        emp.PictureInfo = PictureInfoPersistence.Instance.Read(connection, emp.PictureInfo.ID);
                        emp.PictureInfo.IsLoaded = true;
                        emp.IsDirty = false;
                    }
                }
            }

            return emps;
        }

        /// <summary>
        /// Builds an ID-keyed lookup from the picture-less ReadEmployees result.
        /// </summary>
        public Dictionary<int, Employee> ReadEmployeeDictionary()
        {
            Dictionary<int, Employee> dictionary = new Dictionary<int, Employee>();
            foreach (Employee emp in ReadEmployees())
            {
                // Dictionary.Add throws ArgumentException if two employees returned by
                // ReadEmployees share an ID.
                dictionary.Add(emp.ID, emp);
            }

            return dictionary;
        }

        public Employee ReadEmployee(int employeeID, bool loadPicture)
        {
            Employee emp = new Employee();

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                emp = EmployeePersistence.Instance.Read(connection, employeeID);
                // The single employee is wrapped in a list so the populate methods used for bulk
                // loads can fill its children. Those methods still read every child row of their
                // tables and attach only the ones matching this ID.
                List<Employee> emps = new List<Employee>();
                emps.Add(emp);
                PopulateEmployeeSkills(emps);
                PopulateEmployeeLocations(emps);
                PopulateAvailabilitySchedules(emps);
                PopulateEmployeeAssignmentReasons(emps);
                PopulateEmployeeTasks(emps);

                if (loadPicture)
                {
                    emp.PictureInfo = PictureInfoPersistence.Instance.Read(connection, emp.PictureInfo.ID);
                    emp.PictureInfo.IsLoaded = true;
                }
            }

            return emp;
        }

        /// <summary>
        /// Resolves the code to an ID with a parameterised query, then delegates to the ID overload
        /// for the full load, children and picture included.
        /// </summary>
        public Employee ReadEmployee(string code, bool loadPicture)
        {
            int employeeID = 0;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string sql = "SELECT ID FROM Employee WHERE Code = @code";
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@code", Schema.Employee.Code, code);
                DataTable employeeTable = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                // Only the first matching row is used; when none matches, employeeID stays 0 and 0
                // is passed to ReadEmployee.
                if (employeeTable.Rows.Count > 0)
                {
                    employeeID = Sql.ReadInt(employeeTable.Rows[0], Schema.Employee.ID);
                }
            }

            return ReadEmployee(employeeID, loadPicture);
        }

        /// <summary>
        /// Each persistence result is folded into status with &amp;=, so one false makes the whole
        /// save report false, yet the remaining saves on this connection still run. The transaction
        /// is completed only if status is still true at the end.
        /// </summary>
        public bool SaveEmployee(Employee employee)
        {
            // Assume success
            bool status = true;

            // Validate argument
            ArgumentValidation.CheckNull(employee, "Employee");

            // Open connection
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // For a live employee the picture and employee row are written first, so the
                    // children saved below read employee.ID after that save. For a deletion this
                    // block is skipped and the employee row is written after its children.
                    if (!employee.MarkedForDeletion)
                    {
                        // A picture that was never loaded is not saved, so employees read without
                        // pictures and then saved leave their stored pictures untouched here.
                        if (employee.PictureInfo.IsLoaded)
                        {
                            status &= PictureInfoPersistence.Instance.Save(connection, employee.PictureInfo);
                        }

                        status &= EmployeePersistence.Instance.Save(connection, employee);
                    }
                    // Runs before the child saves, so rows for newly added children, which hold ID
                    // 0 and are not yet stored, cannot be caught by its delete. When the employee
                    // is being deleted, this step removes every stored child missing from the
                    // lists, and the loops below delete the rest.
                    status &= DeleteExtraChildRecords(connection, employee);

                    foreach (EmployeeSkill skill in employee.EmployeeSkills)
                    {
                        // The |= keeps an already-marked child marked and forces every child of a
                        // deleted employee to be deleted too. EmployeeID is restamped so children
                        // added to a new employee carry whatever ID the employee holds after the
                        // save above.
                        skill.MarkedForDeletion |= employee.MarkedForDeletion;
                        skill.EmployeeID = employee.ID;
                        status &= EmployeeSkillPersistence.Instance.Save(connection, skill);
                    }

                    foreach(EmployeeLocation location in employee.EmployeeLocations)
                    {
                        location.MarkedForDeletion |= employee.MarkedForDeletion;
                        location.EmployeeID = employee.ID;
                        status &= EmployeeLocationPersistence.Instance.Save(connection, location);
                    }

                    foreach(AvailabilitySchedule schedule in employee.AvailabilitySchedules)
                    {
                        schedule.MarkedForDeletion |= employee.MarkedForDeletion;
                        schedule.EmployeeID = employee.ID;
                        status &= AvailabilitySchedulePersistence.Instance.Save(connection, schedule);
                    }

                    foreach (EmployeeAssignmentReason reason in employee.EmployeeAssignmentReasons)
                    {
                        reason.MarkedForDeletion |= employee.MarkedForDeletion;
                        reason.EmployeeID = employee.ID;
                        status &= EmployeeAssignmentReasonPersistence.Instance.Save(connection, reason);
                    }

                    foreach (EmployeeTask task in employee.EmployeeTasks)
                    {
                        task.MarkedForDeletion |= employee.MarkedForDeletion;
                        task.EmployeeID = employee.ID;
                        status &= EmployeeTaskPersistence.Instance.Save(connection, task);
                    }

                    // If employee is marked to be deleted
                    if (employee.MarkedForDeletion)
                    {
                        // Save employee (since we didn't save earlier)
                        status &= EmployeePersistence.Instance.Save(connection, employee);

                        // Delete the picture
                        employee.PictureInfo.MarkedForDeletion = true;
                        // Marking the picture before saving turns this call into its deletion; it
                        // runs last, after the employee row has been saved with its deletion flag.
                        status &= PictureInfoPersistence.Instance.Save(connection, employee.PictureInfo);
                    }
                }

                // Commit transaction
                if (status == true)
                {
                    // Reached only when every save and the bulk delete returned true.
                    transaction.Complete();
                }
            }

            return status;
        }
        #endregion

        #region Private Databinding Methods

        /// <summary>
        /// Groups every stored skill by EmployeeID. For example, rows with EmployeeIDs 3, 3 and 5
        /// give {3: two skills, 5: one skill}. Each employee's collection is then cleared and
        /// refilled from its group, so employee 4 ends with an empty list and repeated loads never
        /// duplicate entries.
        /// </summary>
        private void PopulateEmployeeSkills(List<Employee> employees)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<EmployeeSkill> allemps = EmployeeSkillPersistence.Instance.ReadAll(connection);

                Dictionary<int, List<EmployeeSkill>> dictionary = new Dictionary<int, List<EmployeeSkill>>();

                foreach (EmployeeSkill emps in allemps)
                {
                    List<EmployeeSkill> empList = null;
                    if (dictionary.ContainsKey(emps.EmployeeID))
                    {
                        empList = dictionary[emps.EmployeeID];
                    }
                    else
                    {
                        empList = new List<EmployeeSkill>();
                        dictionary.Add(emps.EmployeeID, empList);
                    }

                    empList.Add(emps);
                }

                foreach (Employee emp in employees)
                {
                    emp.EmployeeSkills.Clear();
                    if (dictionary.ContainsKey(emp.ID))
                    {
                        emp.EmployeeSkills.AddRange(dictionary[emp.ID]);
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping as PopulateEmployeeSkills, with one extra read per location row to attach
        /// the full Location.
        /// </summary>
        private void PopulateEmployeeLocations(List<Employee> employees)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<EmployeeLocation> all = EmployeeLocationPersistence.Instance.ReadAll(connection);

                Dictionary<int, List<EmployeeLocation>> dictionary = new Dictionary<int, List<EmployeeLocation>>();

                foreach (EmployeeLocation el in all)
                {
                    List<EmployeeLocation> elList = null;
                    if (dictionary.ContainsKey(el.EmployeeID))
                    {
                        elList = dictionary[el.EmployeeID];
                    }
                    else
                    {
                        elList = new List<EmployeeLocation>();
                        dictionary.Add(el.EmployeeID, elList);
                    }

                    // Replaces each link's Location with the record read by its ID on this
                    // connection. This is one read per row, including rows for employees outside
                    // the requested list.
                    el.Location = LocationPersistence.Instance.Read(connection, el.Location.ID);

                    elList.Add(el);
                }

                foreach (Employee emp in employees)
                {
                    emp.EmployeeLocations.Clear();
                    if (dictionary.ContainsKey(emp.ID))
                    {
                        emp.EmployeeLocations.AddRange(dictionary[emp.ID]);
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping pattern; schedules are attached as read, with no further lookups.
        /// </summary>
        private void PopulateAvailabilitySchedules(List<Employee> employees)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<AvailabilitySchedule> allScheds = AvailabilitySchedulePersistence.Instance.ReadAll(connection);

                Dictionary<int, List<AvailabilitySchedule>> dictionary = new Dictionary<int, List<AvailabilitySchedule>>();

                foreach (AvailabilitySchedule sched in allScheds)
                {
                    List<AvailabilitySchedule> scheds = null;
                    if (dictionary.ContainsKey(sched.EmployeeID))
                    {
                        scheds = dictionary[sched.EmployeeID];
                    }
                    else
                    {
                        scheds = new List<AvailabilitySchedule>();
                        dictionary.Add(sched.EmployeeID, scheds);
                    }

                    scheds.Add(sched);
                }

                foreach (Employee emp in employees)
                {
                    emp.AvailabilitySchedules.Clear();
                    if (dictionary.ContainsKey(emp.ID))
                    {
                        emp.AvailabilitySchedules.AddRange(dictionary[emp.ID]);
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping pattern, applied to assignment reasons.
        /// </summary>
        private void PopulateEmployeeAssignmentReasons(List<Employee> employees)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<EmployeeAssignmentReason> all = EmployeeAssignmentReasonPersistence.Instance.ReadAll(connection);
                
                Dictionary<int, List<EmployeeAssignmentReason>> dictionary = new Dictionary<int, List<EmployeeAssignmentReason>>();

                foreach (EmployeeAssignmentReason each in all)
                {
                    List<EmployeeAssignmentReason> subList = null;
                    if (dictionary.ContainsKey(each.EmployeeID))
                    {
                        subList = dictionary[each.EmployeeID];
                    }
                    else
                    {
                        subList = new List<EmployeeAssignmentReason>();
                        dictionary.Add(each.EmployeeID, subList);
                    }

                    subList.Add(each);
                }

                foreach (Employee emp in employees)
                {
                    emp.EmployeeAssignmentReasons.Clear();
                    if (dictionary.ContainsKey(emp.ID))
                    {
                        emp.EmployeeAssignmentReasons.AddRange(dictionary[emp.ID]);
                    }
                }
            }
        }

        private void PopulateEmployeeTasks(List<Employee> employees)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Unlike the other populate methods, the task read receives the employee list. The
                // grouping below still keys on each task's EmployeeID, and tasks whose ID matches
                // no employee in the list are never attached.
                List<EmployeeTask> all = EmployeeTaskPersistence.Instance.ReadAll(connection, employees);

                Dictionary<int, List<EmployeeTask>> dictionary = new Dictionary<int, List<EmployeeTask>>();

                foreach (EmployeeTask each in all)
                {
                    List<EmployeeTask> subList = null;
                    if (dictionary.ContainsKey(each.EmployeeID))
                    {
                        subList = dictionary[each.EmployeeID];
                    }
                    else
                    {
                        subList = new List<EmployeeTask>();
                        dictionary.Add(each.EmployeeID, subList);
                    }

                    subList.Add(each);
                }

                foreach (Employee emp in employees)
                {
                    emp.EmployeeTasks.Clear();
                    if (dictionary.ContainsKey(emp.ID))
                    {
                        emp.EmployeeTasks.AddRange(dictionary[emp.ID]);
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one batch of five DELETE statements, one per child table. Each removes the
        /// employee's stored rows whose IDs are not in the matching in-memory list, and through
        /// OUTPUT writes each removed ID into DatabaseUpdateLog with the table name and a delete
        /// flag of 1. A new employee (ID 0) skips the batch, and the method returns true.
        /// </summary>
        private bool DeleteExtraChildRecords(ConnectionWrapper connection, Employee employee)
        {
            bool status = true;

            // Only need to do this for existing employee
            List<int> details = null;
            if (employee.ID != 0)
            {
                // Delete existing skills not found in list
                string sql = string.Empty;
                details = new List<int>();

                foreach (EmployeeSkill detail in employee.EmployeeSkills)
                {
                    // Unsaved children carry ID 0 and are left out. For skills with IDs 4, 0 and 9
                    // the list holds 4 and 9, so every stored skill of the employee other than
                    // those two is deleted.
                    if (detail.ID != 0)
                    {
                        details.Add(detail.ID);
                    }
                }

                sql += "DELETE FROM EmployeeSkill OUTPUT 'EmployeeSkill', deleted.ID, 1, GETDATE(), GETDATE() INTO DatabaseUpdateLog (TableName, PrimaryKey, IsDeleteAction, DateUpdated, LastUpdated) WHERE EmployeeID = @employeeID ";
                // An empty list drops the NOT IN clause, so every stored skill of the employee is
                // deleted. This is what happens when all skills were removed or only new ones
                // remain.
                if (details.Count > 0)
                {
                    sql += "AND ID NOT IN (" + Formatter.FormatIntegerList(details) + ") ";
                }

                // Delete existing locations not found in list
                details = new List<int>();

                foreach (EmployeeLocation detail in employee.EmployeeLocations)
                {
                    if (detail.ID != 0)
                    {
                        details.Add(detail.ID);
                    }
                }

                // Statements are joined with semicolons into a single command that shares the one
                // @employeeID parameter.
                sql += "; DELETE FROM EmployeeLocation OUTPUT 'EmployeeLocation', deleted.ID, 1, GETDATE(), GETDATE() INTO DatabaseUpdateLog (TableName, PrimaryKey, IsDeleteAction, DateUpdated, LastUpdated) WHERE EmployeeID = @employeeID ";
                if (details.Count > 0)
                {
                    sql += "AND ID NOT IN (" + Formatter.FormatIntegerList(details) + ") ";
                }

                // Delete existing availability schedules not found in list
                details = new List<int>();

                foreach (AvailabilitySchedule schedule in employee.AvailabilitySchedules)
                {
                    if (schedule.ID != 0)
                    {
                        details.Add(schedule.ID);
                    }
                }

                sql += "; DELETE FROM AvailabilitySchedule OUTPUT 'AvailabilitySchedule', deleted.ID, 1, GETDATE(), GETDATE() INTO DatabaseUpdateLog (TableName, PrimaryKey, IsDeleteAction, DateUpdated, LastUpdated) WHERE EmployeeID = @employeeID ";
                if (details.Count > 0)
                {
                    sql += "AND ID NOT IN (" + Formatter.FormatIntegerList(details) + ") ";
                }

                // Delete existing assignment reasons not found in list
                details = new List<int>();

                foreach (EmployeeAssignmentReason reason in employee.EmployeeAssignmentReasons)
                {
                    if (reason.ID != 0)
                    {
                        details.Add(reason.ID);
                    }
                }

                sql += "; DELETE FROM EmployeeAssignmentReason OUTPUT 'EmployeeAssignmentReason', deleted.ID, 1, GETDATE(), GETDATE() INTO DatabaseUpdateLog (TableName, PrimaryKey, IsDeleteAction, DateUpdated, LastUpdated) WHERE EmployeeID = @employeeID ";
                if (details.Count > 0)
                {
                    sql += "AND ID NOT IN (" + Formatter.FormatIntegerList(details) + ") ";
                }

                // Delete existing tasks not found in list
                details = new List<int>();

                foreach (EmployeeTask task in employee.EmployeeTasks)
                {
                    if (task.ID != 0)
                    {
                        details.Add(task.ID);
                    }
                }

                sql += "; DELETE FROM EmployeeTask OUTPUT 'EmployeeTask', deleted.ID, 1, GETDATE(), GETDATE() INTO DatabaseUpdateLog (TableName, PrimaryKey, IsDeleteAction, DateUpdated, LastUpdated) WHERE EmployeeID = @employeeID ";
                if (details.Count > 0)
                {
                    sql += "AND ID NOT IN (" + Formatter.FormatIntegerList(details) + ") ";
                }

                CommandWrapper command = Sql.CreateCommand(sql, connection);
                // The single parameter takes its type from the EmployeeSkill schema field and
                // serves all five statements.
                Sql.SetParameter(command, "@employeeID", Schema.EmployeeSkill.EmployeeID, employee.ID);
                int rowsAffected = 0;
                // The batch runs as one command, so its result is the method's only status.
                status &= Sql.Execute(command, out rowsAffected);
            }

            return status;
        }
        #endregion
    }
}
