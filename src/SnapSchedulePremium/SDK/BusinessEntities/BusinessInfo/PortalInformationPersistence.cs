/*
 * Reads and writes rows of the PortalInformation table for the calling thread. Reads go through a
 * per-thread cache: Read and ReadAll ask GetDictionary, which reloads the whole table through
 * ReadDictionary and PopulateDictionary when it is empty or stale, and callers get clones of the
 * cached entities. Writes enter through Save or BulkSave. A list of 50 or more entities that are
 * all new goes to BulkInsert, which uses SqlBulkCopy; every other list is turned into a batch
 * DataTable whose row states pick insert, update or delete commands for a data adapter. After a
 * successful write, both paths copy the new IDs back onto the entities, clear IsDirty, write
 * activity-log entries and reset the base class's refresh marker so the cache is checked again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using PortalInformationSchema = TORSATRA.SnapSchedulePremium.SDK.Schema.PortalInformation;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// One instance per thread, reached through Instance. It holds that thread's cache of
    /// PortalInformation entities keyed by ID. It relies on inherited helpers for the staleness
    /// check, the maximum ID, the activity log and the deleted-record log.
    /// </summary>
    internal class PortalInformationPersistence : BaseEntityPersistence
    {
        #region Member Variables

        /// <summary>
        /// The cached master copies, keyed by entity ID. This field is null until GetDictionary
        /// first loads it. A reload swaps in a whole new dictionary instead of patching the old
        /// one. Read and ReadAll hand out clones, so edits made by callers never reach these
        /// objects.
        /// </summary>
        private Dictionary<int, PortalInformation> dictionary;
        /// <summary>
        /// Because the field is thread-static, each thread holds its own instance and its own
        /// cache, and no locking is needed. An inline initializer would run on only one thread, so
        /// the lazy creation in Instance is what gives every thread an object.
        /// </summary>
        [ThreadStatic]
        private static PortalInformationPersistence instance;

        #endregion Member Variables

        #region Singleton

        /// <summary>
        /// The instance is created lazily on first access from a thread and then reused by that
        /// thread. Two threads asking at the same time get two separate objects, each with its own
        /// dictionary.
        /// </summary>
        public static PortalInformationPersistence Instance
        {
            get
            {
                // The value is null on a thread's first access, and again after KillInstance runs
                // on that thread.
                if (instance == null)
                {
                    instance = new PortalInformationPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance; instances on other threads stay as they are.
        /// The next Instance call on this thread builds a new object with a null dictionary, so its
        /// first read reloads the whole table.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion Singleton

        #region Dictionary Access Methods

        /// <summary>
        /// A fixed true here, so Read and ReadAll use the shared cache, and the save paths reset
        /// the refresh marker after writing. The false branches in those methods read straight from
        /// the database on each call and return the fresh objects without cloning.
        /// </summary>
        private bool UseDictionary
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the cached dictionary object itself, not a copy. Any caller that hands entities
        /// outside this class must clone them first, as Read and ReadAll do. There is no filtered
        /// load: a refresh always re-reads every row of the table.
        /// </summary>
        private Dictionary<int, PortalInformation> GetDictionary(ConnectionWrapper connection)
        {
            //This method only supports retrieving the full dictionary, so we have to read all...
            if (this.UseDictionary == false)
            {
                // Guards the rule that the cache may only be used while UseDictionary is true.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // Reloads when the inherited check, which is given the LastUpdated column, reports the
            // cache as stale, or when nothing has been loaded yet on this thread. Both the insert
            // and update commands set LastUpdated on the server, which ties writes to this check.
            if (CheckIfDictionaryNeedsRefreshing(PortalInformationSchema.LastUpdated) || (dictionary == null))
            {
                // Replaces the field with a new dictionary. A reference obtained from an earlier
                // GetDictionary call keeps pointing at the old set of entities.
                dictionary = ReadDictionary(connection);
            }

            return dictionary;
        }

        /// <summary>
        /// Id 0 and an empty field name leave the query without a WHERE clause, so every row is
        /// read.
        /// </summary>
        private Dictionary<int, PortalInformation> ReadDictionary(ConnectionWrapper connection)
        {
            return ReadDictionary(connection, 0, string.Empty, string.Empty);
        }

        /// <summary>
        /// Loads at most one row by ID. An id of 0 falls through to the unfiltered query, so it
        /// returns the whole table instead of nothing.
        /// </summary>
        private Dictionary<int, PortalInformation> ReadDictionary(ConnectionWrapper connection, int id)
        {
            return ReadDictionary(connection, id, string.Empty, string.Empty);
        }

        /// <summary>
        /// Joins the parent IDs into a comma-separated list for an IN clause and passes id 0, so
        /// that this filter, not the ID filter, is used. For example, the IDs 3, 7 and 12 become
        /// "3, 7, 12". An empty list gives an empty string.
        /// </summary>
        private Dictionary<int, PortalInformation> ReadDictionary(ConnectionWrapper connection, string parentIDFieldName, List<int> parentIDList)
        {
            // Starts empty; the length test below uses this to tell the first item from the rest.
            string parentIDListString = string.Empty;
            foreach (int parentID in parentIDList)
            {
                // A separator goes in front of every item except the first, so the list never
                // starts or ends with a comma.
                if (parentIDListString.Length > 0)
                {
                    parentIDListString += ", ";
                }
                parentIDListString += Formatter.FormatInteger(parentID);
            }

            return ReadDictionary(connection, 0, parentIDFieldName, parentIDListString);
        }

        /// <summary>
        /// Builds and runs one SELECT and returns a new dictionary each time; the cached field is
        /// not touched. A non-zero id takes priority over the parent filter: if both are given,
        /// only the id filter is applied. The id is sent as a parameter, while the field name and
        /// the ID list are placed directly in the SQL text.
        /// </summary>
        private Dictionary<int, PortalInformation> ReadDictionary(ConnectionWrapper connection, int id, string parentIDFieldName, string parentIDListString)
        {
            // Setup the sql...
            string sql = string.Empty;
            // Each fragment ends with a space because the WHERE clause is appended straight after
            // it.
            sql += "SELECT * FROM [PortalInformation] ";
            // Zero marks "no id filter", which is why ID 0 can never be selected through this
            // path.
            if (id != 0)
            {
                sql += "WHERE [PortalInformation].ID = @id ";
            }
            else if (parentIDFieldName.Length > 0)
            {
                // With parentIDFieldName "X" and the list "3, 7", this appends "WHERE
                // [PortalInformation].X IN (3, 7) ". The field name goes in unbracketed and
                // exactly as the caller passed it.
                sql += "WHERE [PortalInformation]." + parentIDFieldName + " IN (" + parentIDListString + ") ";
            }

            // Create the command object...
            CommandWrapper command = Sql.CreateCommand(sql, connection);

            // Add the parameters to the sql statement...
            if (id != 0)
            {
                // The parameter is added under the same id != 0 test that put @id into the SQL
                // text, so the text and the parameter list always agree.
                command.AddParameter("@id", SqlDbType.Int).Value = id;
            }

            // Setup the table...
            DataSet set = Sql.ExecuteDataSet(command);

            // Create the list...
            Dictionary<int, PortalInformation> dictionary = new Dictionary<int, PortalInformation>();

            //Populate it..
            this.PopulateDictionary(dictionary, connection, Sql.GetTable(set, 0));

            // Finally, return it...
            return dictionary;
        }

        /// <summary>
        /// Turns each row of the table into a new entity and adds it under its ID. The method is
        /// internal, so other code can feed it a table it has already fetched. A null table leaves
        /// the dictionary unchanged, and an empty table adds nothing. The column-to-property
        /// mapping must stay in step with Populate, CreateBatchDataTable and AddBatchDataTableRow
        /// whenever a column is added.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, PortalInformation> dictionary, ConnectionWrapper connection, DataTable table)
        {
            if (table != null)
            {
                // Declared once, but a new object is assigned on each pass, so every dictionary
                // entry is a separate entity.
                PortalInformation entity;
                foreach (DataRow row in table.Rows)
                {
                    entity = new PortalInformation();

                    // The ID read here is also the dictionary key used at the end of the loop.
                    entity.ID = Sql.ReadInt(row, PortalInformationSchema.ID);
                    entity.CompanyCode = Sql.ReadString(row, PortalInformationSchema.CompanyCode);
                    entity.CompanyResource = Sql.ReadString(row, PortalInformationSchema.CompanyResource);
                    entity.CompanyPassword = Sql.ReadString(row, PortalInformationSchema.CompanyPassword);
                    entity.AllowScheduleView = Sql.ReadBoolean(row, PortalInformationSchema.AllowScheduleView);
                    entity.AllowEmployeeDirectoryView = Sql.ReadBoolean(row, PortalInformationSchema.AllowEmployeeDirectoryView);
                    entity.AllowOpenShiftRequest = Sql.ReadBoolean(row, PortalInformationSchema.AllowOpenShiftRequest);
                    entity.AllowShiftTrade = Sql.ReadBoolean(row, PortalInformationSchema.AllowShiftTrade);
                    entity.AllowTimeOffRequest = Sql.ReadBoolean(row, PortalInformationSchema.AllowTimeOffRequest);
                    entity.AllowPunchRequest = Sql.ReadBoolean(row, PortalInformationSchema.AllowPunchRequest);
                    entity.AllowTimeCard = Sql.ReadBoolean(row, PortalInformationSchema.AllowTimeCard);
                    entity.AllowUpdateAvailability = Sql.ReadBoolean(row, PortalInformationSchema.AllowUpdateAvailability);
                    entity.AllowUpdateEmployee = Sql.ReadBoolean(row, PortalInformationSchema.AllowUpdateEmployee);
                    entity.AllowChangePassword = Sql.ReadBoolean(row, PortalInformationSchema.AllowChangePassword);
                    entity.AllowSeeShiftNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeShiftNotes);
                    entity.AllowSeeShiftAssignmentNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeShiftAssignmentNotes);
                    entity.AllowSeeTimeOffScheduleNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeTimeOffScheduleNotes);
                    entity.AllowSeeTimeOffRequestNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeTimeOffRequestNotes);
                    entity.ScheduleViewPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.ScheduleViewPeriodLookAhead);
                    entity.ScheduleViewPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.ScheduleViewPeriodLookBack);
                    entity.ScheduleViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.ScheduleViewCoworkerMask);
                    entity.ShiftAssignmentViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.ShiftAssignmentViewCoworkerMask);
                    entity.TimeOffScheduleViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.TimeOffScheduleViewCoworkerMask);
                    entity.TimeOffRequestViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.TimeOffRequestViewCoworkerMask);
                    entity.TimeOffRequestPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.TimeOffRequestPeriodLookAhead);
                    entity.TimeOffRequestPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.TimeOffRequestPeriodLookBack);
                    entity.TimeOffRequestNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.TimeOffRequestNotifyAppUser);
                    entity.OpenShiftRequestPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.OpenShiftRequestPeriodLookAhead);
                    entity.OpenShiftRequestPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.OpenShiftRequestPeriodLookBack);
                    entity.OpenShiftAutomaticApproval = Sql.ReadBoolean(row, PortalInformationSchema.OpenShiftAutomaticApproval);
                    entity.OpenShiftBidNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.OpenShiftBidNotifyAppUser);
                    entity.OpenShiftNotifyEmployee = Sql.ReadBoolean(row, PortalInformationSchema.OpenShiftNotifyEmployee);
                    entity.ShiftTradePeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.ShiftTradePeriodLookAhead);
                    entity.ShiftTradePeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.ShiftTradePeriodLookBack);
                    entity.MinShiftTradeExpirationDuration = Sql.ReadInt(row, PortalInformationSchema.MinShiftTradeExpirationDuration);
                    entity.ShiftTradeRequireApproval = Sql.ReadBoolean(row, PortalInformationSchema.ShiftTradeRequireApproval);
                    entity.ShiftTradeQualifiedCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.ShiftTradeQualifiedCoworkerMask);
                    entity.ShiftTradeAcceptNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.ShiftTradeAcceptNotifyAppUser);
                    entity.MaxEarlyPunchInDuration = Sql.ReadInt(row, PortalInformationSchema.MaxEarlyPunchInDuration);
                    entity.MaxLatePunchInDuration = Sql.ReadInt(row, PortalInformationSchema.MaxLatePunchInDuration);
                    entity.MaxEarlyPunchOutDuration = Sql.ReadInt(row, PortalInformationSchema.MaxEarlyPunchOutDuration);
                    entity.MaxLatePunchOutDuration = Sql.ReadInt(row, PortalInformationSchema.MaxLatePunchOutDuration);
                    entity.ClampEarlyPunchInToShiftStartTime = Sql.ReadBoolean(row, PortalInformationSchema.ClampEarlyPunchInToShiftStartTime);
                    entity.ClampLatePunchOutToShiftEndTime = Sql.ReadBoolean(row, PortalInformationSchema.ClampLatePunchOutToShiftEndTime);
                    entity.LimitPunchToLocationIPAddress = Sql.ReadBoolean(row, PortalInformationSchema.LimitPunchToLocationIPAddress);
                    entity.LimitPunchToLocationGeoFence = Sql.ReadBoolean(row, PortalInformationSchema.LimitPunchToLocationGeoFence);
                    entity.PunchNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.PunchNotifyAppUser);
                    entity.NotifyEmployeeViaEmail = Sql.ReadBoolean(row, PortalInformationSchema.NotifyEmployeeViaEmail);
                    entity.NotifyEmployeeViaInApp = Sql.ReadBoolean(row, PortalInformationSchema.NotifyEmployeeViaInApp);
                    entity.NotifyEmployeeViaSMS = Sql.ReadBoolean(row, PortalInformationSchema.NotifyEmployeeViaSMS);
                    entity.NotifyAppUserViaEmail = Sql.ReadBoolean(row, PortalInformationSchema.NotifyAppUserViaEmail);
                    entity.NotifyAppUserViaInApp = Sql.ReadBoolean(row, PortalInformationSchema.NotifyAppUserViaInApp);
                    entity.NotifyAppUserViaSMS = Sql.ReadBoolean(row, PortalInformationSchema.NotifyAppUserViaSMS);
                    entity.RecordScheduleUpdates = Sql.ReadBoolean(row, PortalInformationSchema.RecordScheduleUpdates);
                    entity.ScheduleUpdatePeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.ScheduleUpdatePeriodLookAhead);
                    entity.ScheduleUpdatePeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.ScheduleUpdatePeriodLookBack);
                    entity.AvailabilityPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.AvailabilityPeriodLookAhead);
                    entity.AvailabilityPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.AvailabilityPeriodLookBack);
                    // DateCreated, LastUpdated and DBRowVersion are only read back from the table.
                    // The batch table carries none of them; the insert and update commands set the
                    // two dates on the server.
                    entity.DateCreated = Sql.ReadDateTime(row, PortalInformationSchema.DateCreated);
                    entity.LastUpdated = Sql.ReadDateTime(row, PortalInformationSchema.LastUpdated);
                    // The row version comes back as raw bytes and is kept on the entity as is;
                    // nothing in this class compares it.
                    entity.DBRowVersion = Sql.ReadBinary(row, PortalInformationSchema.DBRowVersion);
                    // Set after all the property assignments, so a freshly loaded entity reports
                    // no pending changes whatever the setters above did to the flag.
                    entity.IsDirty = false;

                    // If the result holds two rows with the same ID, the first one read is kept
                    // and later ones are skipped without error.
                    if (dictionary.ContainsKey(entity.ID) == false)
                    {
                        dictionary.Add(entity.ID, entity);
                    }
                }
            }
        }

        #endregion

        #region SELECT

        /// <summary>
        /// Never returns null. An id of 0, or an id not present in the table, yields a new empty
        /// PortalInformation with the constructor's defaults. For example, if the cache holds IDs 4
        /// and 5, Read(connection, 5) returns a clone of entity 5, while Read(connection, 9)
        /// returns a blank entity. Callers that need to tell "not found" apart should check the
        /// returned ID.
        /// </summary>
        internal PortalInformation Read(ConnectionWrapper connection, int id)
        {
            PortalInformation entity = new PortalInformation();
            if (id != 0)
            {
                if (this.UseDictionary == true)
                {
                    Dictionary<int, PortalInformation> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(id) == true)
                    {
                        // Cloning keeps the cached master safe from caller edits. IsDirty is
                        // cleared afterwards so the copy starts clean whatever state Clone leaves
                        // it in.
                        entity = dictionary[id].Clone();
                        entity.IsDirty = false;
                    }
                }
                else
                {
                    // This dictionary is built only for this call, so its entity can be returned
                    // without cloning.
                    Dictionary<int, PortalInformation> dictionary = this.ReadDictionary(connection, id);
                    if (dictionary.ContainsKey(id) == true)
                    {
                        entity = dictionary[id];
                    }
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns one clone per cached entity, in the dictionary's enumeration order. An empty
        /// table gives an empty list, not null. Each call builds new clones, so two calls never
        /// share objects.
        /// </summary>
        internal List<PortalInformation> ReadAll(ConnectionWrapper connection)
        {
            List<PortalInformation> list = new List<PortalInformation>();
            if (this.UseDictionary == true)
            {
                Dictionary<int, PortalInformation> dictionary = this.GetDictionary(connection);
                foreach (PortalInformation cachedEntity in dictionary.Values)
                {
                    // Each clone is cleared of IsDirty so a later Save skips it unless the caller
                    // changes it.
                    PortalInformation entity = cachedEntity.Clone();
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else
            {
                // The dictionary is fresh for this call, so its values are added to the list
                // directly.
                Dictionary<int, PortalInformation> dictionary = this.ReadDictionary(connection);
                list.AddRange(dictionary.Values);
            }
            return list;
        }

        #endregion

        #region Populate

        /// <summary>
        /// Fills an entity the caller already owns from one data row, with the same mapping as
        /// PopulateDictionary. Only the row is checked for null; a null entity fails on the first
        /// assignment. The object is changed in place, nothing is returned, and IsDirty ends false.
        /// </summary>
        internal void Populate(PortalInformation entity, ConnectionWrapper connection, DataRow row)
        {
            // Fails before any property is touched, so a null row leaves the entity unchanged.
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, PortalInformationSchema.ID);
            entity.CompanyCode = Sql.ReadString(row, PortalInformationSchema.CompanyCode);
            entity.CompanyResource = Sql.ReadString(row, PortalInformationSchema.CompanyResource);
            entity.CompanyPassword = Sql.ReadString(row, PortalInformationSchema.CompanyPassword);
            entity.AllowScheduleView = Sql.ReadBoolean(row, PortalInformationSchema.AllowScheduleView);
            entity.AllowEmployeeDirectoryView = Sql.ReadBoolean(row, PortalInformationSchema.AllowEmployeeDirectoryView);
            entity.AllowOpenShiftRequest = Sql.ReadBoolean(row, PortalInformationSchema.AllowOpenShiftRequest);
            entity.AllowShiftTrade = Sql.ReadBoolean(row, PortalInformationSchema.AllowShiftTrade);
            entity.AllowTimeOffRequest = Sql.ReadBoolean(row, PortalInformationSchema.AllowTimeOffRequest);
            entity.AllowPunchRequest = Sql.ReadBoolean(row, PortalInformationSchema.AllowPunchRequest);
            entity.AllowTimeCard = Sql.ReadBoolean(row, PortalInformationSchema.AllowTimeCard);
            entity.AllowUpdateAvailability = Sql.ReadBoolean(row, PortalInformationSchema.AllowUpdateAvailability);
            entity.AllowUpdateEmployee = Sql.ReadBoolean(row, PortalInformationSchema.AllowUpdateEmployee);
            entity.AllowChangePassword = Sql.ReadBoolean(row, PortalInformationSchema.AllowChangePassword);
            entity.AllowSeeShiftNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeShiftNotes);
            entity.AllowSeeShiftAssignmentNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeShiftAssignmentNotes);
            entity.AllowSeeTimeOffScheduleNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeTimeOffScheduleNotes);
            entity.AllowSeeTimeOffRequestNotes = Sql.ReadBoolean(row, PortalInformationSchema.AllowSeeTimeOffRequestNotes);
            entity.ScheduleViewPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.ScheduleViewPeriodLookAhead);
            entity.ScheduleViewPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.ScheduleViewPeriodLookBack);
            entity.ScheduleViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.ScheduleViewCoworkerMask);
            entity.ShiftAssignmentViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.ShiftAssignmentViewCoworkerMask);
            entity.TimeOffScheduleViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.TimeOffScheduleViewCoworkerMask);
            entity.TimeOffRequestViewCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.TimeOffRequestViewCoworkerMask);
            entity.TimeOffRequestPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.TimeOffRequestPeriodLookAhead);
            entity.TimeOffRequestPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.TimeOffRequestPeriodLookBack);
            entity.TimeOffRequestNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.TimeOffRequestNotifyAppUser);
            entity.OpenShiftRequestPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.OpenShiftRequestPeriodLookAhead);
            entity.OpenShiftRequestPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.OpenShiftRequestPeriodLookBack);
            entity.OpenShiftAutomaticApproval = Sql.ReadBoolean(row, PortalInformationSchema.OpenShiftAutomaticApproval);
            entity.OpenShiftBidNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.OpenShiftBidNotifyAppUser);
            entity.OpenShiftNotifyEmployee = Sql.ReadBoolean(row, PortalInformationSchema.OpenShiftNotifyEmployee);
            entity.ShiftTradePeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.ShiftTradePeriodLookAhead);
            entity.ShiftTradePeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.ShiftTradePeriodLookBack);
            entity.MinShiftTradeExpirationDuration = Sql.ReadInt(row, PortalInformationSchema.MinShiftTradeExpirationDuration);
            entity.ShiftTradeRequireApproval = Sql.ReadBoolean(row, PortalInformationSchema.ShiftTradeRequireApproval);
            entity.ShiftTradeQualifiedCoworkerMask = Sql.ReadInt(row, PortalInformationSchema.ShiftTradeQualifiedCoworkerMask);
            entity.ShiftTradeAcceptNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.ShiftTradeAcceptNotifyAppUser);
            entity.MaxEarlyPunchInDuration = Sql.ReadInt(row, PortalInformationSchema.MaxEarlyPunchInDuration);
            entity.MaxLatePunchInDuration = Sql.ReadInt(row, PortalInformationSchema.MaxLatePunchInDuration);
            entity.MaxEarlyPunchOutDuration = Sql.ReadInt(row, PortalInformationSchema.MaxEarlyPunchOutDuration);
            entity.MaxLatePunchOutDuration = Sql.ReadInt(row, PortalInformationSchema.MaxLatePunchOutDuration);
            entity.ClampEarlyPunchInToShiftStartTime = Sql.ReadBoolean(row, PortalInformationSchema.ClampEarlyPunchInToShiftStartTime);
            entity.ClampLatePunchOutToShiftEndTime = Sql.ReadBoolean(row, PortalInformationSchema.ClampLatePunchOutToShiftEndTime);
            entity.LimitPunchToLocationIPAddress = Sql.ReadBoolean(row, PortalInformationSchema.LimitPunchToLocationIPAddress);
            entity.LimitPunchToLocationGeoFence = Sql.ReadBoolean(row, PortalInformationSchema.LimitPunchToLocationGeoFence);
            entity.PunchNotifyAppUser = Sql.ReadBoolean(row, PortalInformationSchema.PunchNotifyAppUser);
            entity.NotifyEmployeeViaEmail = Sql.ReadBoolean(row, PortalInformationSchema.NotifyEmployeeViaEmail);
            entity.NotifyEmployeeViaInApp = Sql.ReadBoolean(row, PortalInformationSchema.NotifyEmployeeViaInApp);
            entity.NotifyEmployeeViaSMS = Sql.ReadBoolean(row, PortalInformationSchema.NotifyEmployeeViaSMS);
            entity.NotifyAppUserViaEmail = Sql.ReadBoolean(row, PortalInformationSchema.NotifyAppUserViaEmail);
            entity.NotifyAppUserViaInApp = Sql.ReadBoolean(row, PortalInformationSchema.NotifyAppUserViaInApp);
            entity.NotifyAppUserViaSMS = Sql.ReadBoolean(row, PortalInformationSchema.NotifyAppUserViaSMS);
            entity.RecordScheduleUpdates = Sql.ReadBoolean(row, PortalInformationSchema.RecordScheduleUpdates);
            entity.ScheduleUpdatePeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.ScheduleUpdatePeriodLookAhead);
            entity.ScheduleUpdatePeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.ScheduleUpdatePeriodLookBack);
            entity.AvailabilityPeriodLookAhead = Sql.ReadInt(row, PortalInformationSchema.AvailabilityPeriodLookAhead);
            entity.AvailabilityPeriodLookBack = Sql.ReadInt(row, PortalInformationSchema.AvailabilityPeriodLookBack);
            entity.DateCreated = Sql.ReadDateTime(row, PortalInformationSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, PortalInformationSchema.LastUpdated);
            entity.DBRowVersion = Sql.ReadBinary(row, PortalInformationSchema.DBRowVersion);
            // Cleared last so the values just copied from the row do not count as unsaved changes.
            entity.IsDirty = false;
        }

        #endregion

        #region INSERT / UPDATE

        /// <summary>
        /// Wraps one entity in a list and runs the batch path. A single-item list is below the
        /// threshold of 50 in IsBulkInsertable, so Save always uses the data adapter and never
        /// SqlBulkCopy. On success, the entity passed in gets its new ID and a cleared IsDirty.
        /// </summary>
        internal bool Save(ConnectionWrapper connection, PortalInformation entity)
        {
            List<PortalInformation> list = new List<PortalInformation>();
            list.Add(entity);
            return this.BulkSave(connection, list);
        }

        /// <summary>
        /// Writes a list of entities and returns false if any stage fails. A list of 50 or more
        /// entities, all new and none marked for deletion, goes to BulkInsert. Any other list
        /// becomes a batch DataTable: new entities are inserted, entities with an ID and
        /// MarkedForDeletion are deleted, and entities with an ID and IsDirty are updated. A new
        /// entity that is also marked for deletion, or a clean existing one, is skipped.
        /// </summary>
        internal bool BulkSave(ConnectionWrapper connection, List<PortalInformation> entities)
        {
            bool success = true;

            if (success == true)
            {
                // When bulk insert is chosen, the whole list goes to BulkInsert, which also does
                // its own activity logging and cache reset.
                if (this.IsBulkInsertable(entities) == true)
                {
                    success &= this.BulkInsert(connection, entities);
                }
                else
                {
                    //Pay attention here because the rowIndex value is being used as a key, 
                    //but during the save, the rowIndex will get modified, so we need to hold
                    //onto the pre-modified value after the save is complete, hence this intermediate dictionary...
                    Dictionary<int, PortalInformation> updateDictionary = new Dictionary<int, PortalInformation>();
                    // Holds the IDs queued for deletion. It first stops the same ID from being
                    // queued twice, and later tells CreateDeletedDatabaseUpdatedLogRecords which
                    // deletions took place.
                    List<int> deleteList = new List<int>();

                    //Build the batch data table...
                    DataTable batch = this.CreateBatchDataTable();
                    // One pass decides, entity by entity, whether the entity gets a batch row and
                    // which row state it receives.
                    foreach (PortalInformation entity in entities)
                    {
                        // Examples: ID 0 and not marked means insert; ID 8 and marked means
                        // delete; ID 8, not marked and dirty means update; ID 8, not marked and
                        // clean, or ID 0 and marked, are skipped. IDs are never 0 in deleteList,
                        // because a delete needs a non-zero ID.
                        if (((entity.ID == 0) && (entity.MarkedForDeletion == false))
                            || ((entity.ID != 0) && (entity.MarkedForDeletion == true))
                            || ((entity.ID != 0) && (entity.MarkedForDeletion == false) && (entity.IsDirty == true)))
                        {
                            //Pay attention here because in the event of a delete entity, we need to
                            //guard against the case where the entities collection contains two or
                            //more entity objects with the same ID, hence we only want to delete
                            //things once...
                            if (deleteList.Contains(entity.ID) == false)
                            {
                                // The returned index is written into the row's RowIndex column, so
                                // each row can be matched back to its entity after the adapter
                                // runs. The duplicate test only looks at IDs already queued for
                                // deletion. An update for ID 8 placed before a delete for ID 8
                                // still gets its own row, while one placed after the delete does
                                // not.
                                int rowIndex = this.AddBatchDataTableRow(batch, entity);
                                // Keys cannot collide, because each new row's index equals the
                                // table's row count before the add: 0, then 1, then 2.
                                updateDictionary.Add(rowIndex, entity);
                                if (entity.MarkedForDeletion == true)
                                {
                                    // Recorded only after the row is added, so a second entity
                                    // with the same ID is filtered out by the test above.
                                    deleteList.Add(entity.ID);
                                }
                            }
                        }
                    }

                    // When nothing qualified, no command runs, no activity is logged and the cache
                    // marker is left as it was; success stays true.
                    if (updateDictionary.Count > 0)
                    {
                        //Now we're ready to save...
                        AdapterWrapper adapter = Sql.CreateAdapter(batch);
                        // The adapter picks a command for each row from its RowState, which
                        // AddBatchDataTableRow set: Added rows use the insert command, Modified
                        // rows the update command and Deleted rows the delete command.
                        adapter.SetInsertCommand(this.GenerateBatchInsertCommand(connection));
                        adapter.SetUpdateCommand(this.GenerateBatchUpdateCommand(connection));
                        adapter.SetDeleteCommand(this.GenerateBatchDeleteCommand(connection));
                        // The &= means a failure here keeps success false for the rest of the
                        // method.
                        success &= Sql.ExecuteAdapter(adapter);

                        // IDs, dirty flags, logs and the cache marker are only touched when the
                        // adapter step succeeded, so after a failed save the entities keep their
                        // old IDs and their IsDirty state.
                        if (success == true)
                        {
                            //for each inserted row, update the corresponding entity object's ID and IsDirty properties...
                            if (this.RecordActivity == true)
                            {
                                // Must run before any AddActivityLogEntry call in this save,
                                // because the entries below are collected into the log it starts.
                                this.StartActivityLog();
                            }

                            // Walks the batch rows after the adapter has run. Rows without errors
                            // copy their possibly new ID back to their entity. Deleted rows that
                            // carry an error are dropped from deleteList, so the deleted-record
                            // log only covers deletions that reported no error.
                            foreach (DataRow row in batch.Rows)
                            {
                                if (row.HasErrors == false)
                                {
                                    // Reads back the position stored when the row was built; this
                                    // works even if the table's own row order changed during the
                                    // update.
                                    int rowIndex = Sql.ReadInt(row, BaseEntityPersistence.BatchTableSchema.RowIndex);
                                    if (updateDictionary.ContainsKey(rowIndex))
                                    {
                                        if (this.RecordActivity == true)
                                        {
                                            // Logs the entity with its ID before the save and its
                                            // ID after it. For an inserted entity that is 0 and,
                                            // say, 41; for an update the two values are the same.
                                            this.AddActivityLogEntry(updateDictionary[rowIndex], "PortalInformation", updateDictionary[rowIndex].ID, Sql.ReadInt(row, PortalInformationSchema.ID));
                                        }

                                        // For inserted rows, this column holds the identity value
                                        // returned through the insert command's @id output
                                        // parameter. For updated rows it is the ID the entity
                                        // already had.
                                        updateDictionary[rowIndex].ID = Sql.ReadInt(row, PortalInformationSchema.ID);
                                        // Marks the entity as saved, so a later Save skips it
                                        // unless the caller changes it again.
                                        updateDictionary[rowIndex].IsDirty = false;
                                    }
                                    else
                                    {
                                        // Every batch row was registered in updateDictionary when
                                        // it was built, so reaching this point means the RowIndex
                                        // values no longer match the rows.
                                        ArgumentValidation.Fail("The dictionary [updateDictionary] does not contain a key for rowIndex [{0}].", rowIndex);
                                    }
                                }
                                else if (row.RowState == DataRowState.Deleted)
                                {
                                    // Current values of a deleted DataRow cannot be read, so the
                                    // ID is taken from the row's original version.
                                    int id = Sql.ReadInt(row, PortalInformationSchema.ID, DataRowVersion.Original);
                                    if (deleteList.Contains(id) == true)
                                    {
                                        // Removing the ID keeps this deletion out of the
                                        // deleted-record log written below.
                                        deleteList.Remove(id);
                                    }
                                }
                            }

                            // Deletions are logged in a second pass over the input list, with the
                            // entity's ID as both old and new value. This pass covers every entity
                            // marked for deletion, whether or not it received a batch row.
                            if (this.RecordActivity == true)
                            {
                                foreach (PortalInformation entity in entities)
                                {
                                    if (entity.MarkedForDeletion == true)
                                    {
                                        this.AddActivityLogEntry(entity, "PortalInformation", entity.ID, entity.ID);
                                    }
                                }

                                // Writes the entries collected since StartActivityLog; a failure
                                // here turns the whole save's result false.
                                success &= this.SaveActivityLog(connection);
                            }

                            // deleteList now holds the IDs queued for deletion minus those whose
                            // deleted rows reported an error. Those IDs are passed to the
                            // inherited deleted-record logging.
                            success &= this.CreateDeletedDatabaseUpdatedLogRecords(connection, "PortalInformation", deleteList);

                            if (this.UseDictionary == true)
                            {
                                // Resets the inherited refresh marker after writing. GetDictionary
                                // consults CheckIfDictionaryNeedsRefreshing before reusing the
                                // cache, so this thread's next read goes through that check again.
                                this.ResetDictionaryLastRefreshed();
                            }
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Inserts new entities with SqlBulkCopy, which returns no identity values. New IDs are
        /// therefore derived from the table's maximum ID: the method reads it before and after the
        /// copy, checks that it grew by exactly the number of entities, and gives the entities
        /// consecutive IDs in list order. For example, with a maximum of 120 before and 60
        /// entities, the maximum after must be 180; the first entity gets 121 and the last gets
        /// 180.
        /// </summary>
        private bool BulkInsert(ConnectionWrapper connection, List<PortalInformation> entities)
        {
            bool success = true;

            // Must be read before the copy starts; every new ID is computed from this value.
            int maxIDBefore = this.GetMaxID(connection, "PortalInformation");

            if (success == true)
            {
                // The same batch-table layout as the adapter path is reused, so both paths stay in
                // step when columns change.
                DataTable batch = this.CreateBatchDataTable();
                foreach (PortalInformation entity in entities)
                {
                    // The returned row index is ignored here; IDs are matched by list position
                    // instead. Every row is marked Added, because IsBulkInsertable only lets
                    // through entities with ID 0 that are not marked for deletion.
                    this.AddBatchDataTableRow(batch, entity);
                }

                // RowIndex is a client-side helper column for matching rows to entities and is not
                // part of the destination table, so it is dropped before the copy.
                batch.Columns.Remove("RowIndex");
                // The copy uses the wrapper's underlying connection and the transaction returned
                // by TransactionWrapper, so it runs in the same transaction context as the other
                // commands sent over this connection.
                using (SqlBulkCopy copy = new SqlBulkCopy(connection.Connection, SqlBulkCopyOptions.Default, TransactionWrapper.GetTransaction()))
                {
                    // BulkCopyTimeout is in seconds, so a copy that runs longer than three minutes
                    // fails.
                    copy.BulkCopyTimeout = 180;
                    copy.DestinationTableName = "PortalInformation";
                    // The insert command reads SCOPE_IDENTITY, which shows that ID is an identity
                    // column. Without KeepIdentity in the options, the server ignores the 0 values
                    // mapped here and generates its own IDs.
                    copy.ColumnMappings.Add(PortalInformationSchema.ID.Name, PortalInformationSchema.ID.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.CompanyCode.Name, PortalInformationSchema.CompanyCode.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.CompanyResource.Name, PortalInformationSchema.CompanyResource.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.CompanyPassword.Name, PortalInformationSchema.CompanyPassword.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowScheduleView.Name, PortalInformationSchema.AllowScheduleView.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowEmployeeDirectoryView.Name, PortalInformationSchema.AllowEmployeeDirectoryView.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowOpenShiftRequest.Name, PortalInformationSchema.AllowOpenShiftRequest.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowShiftTrade.Name, PortalInformationSchema.AllowShiftTrade.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowTimeOffRequest.Name, PortalInformationSchema.AllowTimeOffRequest.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowPunchRequest.Name, PortalInformationSchema.AllowPunchRequest.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowTimeCard.Name, PortalInformationSchema.AllowTimeCard.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowUpdateAvailability.Name, PortalInformationSchema.AllowUpdateAvailability.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowUpdateEmployee.Name, PortalInformationSchema.AllowUpdateEmployee.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowChangePassword.Name, PortalInformationSchema.AllowChangePassword.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowSeeShiftNotes.Name, PortalInformationSchema.AllowSeeShiftNotes.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowSeeShiftAssignmentNotes.Name, PortalInformationSchema.AllowSeeShiftAssignmentNotes.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowSeeTimeOffScheduleNotes.Name, PortalInformationSchema.AllowSeeTimeOffScheduleNotes.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AllowSeeTimeOffRequestNotes.Name, PortalInformationSchema.AllowSeeTimeOffRequestNotes.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ScheduleViewPeriodLookAhead.Name, PortalInformationSchema.ScheduleViewPeriodLookAhead.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ScheduleViewPeriodLookBack.Name, PortalInformationSchema.ScheduleViewPeriodLookBack.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ScheduleViewCoworkerMask.Name, PortalInformationSchema.ScheduleViewCoworkerMask.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ShiftAssignmentViewCoworkerMask.Name, PortalInformationSchema.ShiftAssignmentViewCoworkerMask.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.TimeOffScheduleViewCoworkerMask.Name, PortalInformationSchema.TimeOffScheduleViewCoworkerMask.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.TimeOffRequestViewCoworkerMask.Name, PortalInformationSchema.TimeOffRequestViewCoworkerMask.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.TimeOffRequestPeriodLookAhead.Name, PortalInformationSchema.TimeOffRequestPeriodLookAhead.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.TimeOffRequestPeriodLookBack.Name, PortalInformationSchema.TimeOffRequestPeriodLookBack.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.TimeOffRequestNotifyAppUser.Name, PortalInformationSchema.TimeOffRequestNotifyAppUser.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.OpenShiftRequestPeriodLookAhead.Name, PortalInformationSchema.OpenShiftRequestPeriodLookAhead.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.OpenShiftRequestPeriodLookBack.Name, PortalInformationSchema.OpenShiftRequestPeriodLookBack.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.OpenShiftAutomaticApproval.Name, PortalInformationSchema.OpenShiftAutomaticApproval.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.OpenShiftBidNotifyAppUser.Name, PortalInformationSchema.OpenShiftBidNotifyAppUser.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.OpenShiftNotifyEmployee.Name, PortalInformationSchema.OpenShiftNotifyEmployee.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ShiftTradePeriodLookAhead.Name, PortalInformationSchema.ShiftTradePeriodLookAhead.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ShiftTradePeriodLookBack.Name, PortalInformationSchema.ShiftTradePeriodLookBack.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.MinShiftTradeExpirationDuration.Name, PortalInformationSchema.MinShiftTradeExpirationDuration.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ShiftTradeRequireApproval.Name, PortalInformationSchema.ShiftTradeRequireApproval.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ShiftTradeQualifiedCoworkerMask.Name, PortalInformationSchema.ShiftTradeQualifiedCoworkerMask.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ShiftTradeAcceptNotifyAppUser.Name, PortalInformationSchema.ShiftTradeAcceptNotifyAppUser.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.MaxEarlyPunchInDuration.Name, PortalInformationSchema.MaxEarlyPunchInDuration.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.MaxLatePunchInDuration.Name, PortalInformationSchema.MaxLatePunchInDuration.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.MaxEarlyPunchOutDuration.Name, PortalInformationSchema.MaxEarlyPunchOutDuration.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.MaxLatePunchOutDuration.Name, PortalInformationSchema.MaxLatePunchOutDuration.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ClampEarlyPunchInToShiftStartTime.Name, PortalInformationSchema.ClampEarlyPunchInToShiftStartTime.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ClampLatePunchOutToShiftEndTime.Name, PortalInformationSchema.ClampLatePunchOutToShiftEndTime.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.LimitPunchToLocationIPAddress.Name, PortalInformationSchema.LimitPunchToLocationIPAddress.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.LimitPunchToLocationGeoFence.Name, PortalInformationSchema.LimitPunchToLocationGeoFence.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.PunchNotifyAppUser.Name, PortalInformationSchema.PunchNotifyAppUser.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.NotifyEmployeeViaEmail.Name, PortalInformationSchema.NotifyEmployeeViaEmail.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.NotifyEmployeeViaInApp.Name, PortalInformationSchema.NotifyEmployeeViaInApp.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.NotifyEmployeeViaSMS.Name, PortalInformationSchema.NotifyEmployeeViaSMS.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.NotifyAppUserViaEmail.Name, PortalInformationSchema.NotifyAppUserViaEmail.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.NotifyAppUserViaInApp.Name, PortalInformationSchema.NotifyAppUserViaInApp.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.NotifyAppUserViaSMS.Name, PortalInformationSchema.NotifyAppUserViaSMS.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.RecordScheduleUpdates.Name, PortalInformationSchema.RecordScheduleUpdates.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ScheduleUpdatePeriodLookAhead.Name, PortalInformationSchema.ScheduleUpdatePeriodLookAhead.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.ScheduleUpdatePeriodLookBack.Name, PortalInformationSchema.ScheduleUpdatePeriodLookBack.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AvailabilityPeriodLookAhead.Name, PortalInformationSchema.AvailabilityPeriodLookAhead.Name);
                    copy.ColumnMappings.Add(PortalInformationSchema.AvailabilityPeriodLookBack.Name, PortalInformationSchema.AvailabilityPeriodLookBack.Name);
                    // DateCreated, LastUpdated and DBRowVersion are neither in the batch table nor
                    // mapped, so the copy supplies no values for them.
                    copy.WriteToServer(batch);
                    // Closing here ends the copy before the maximum ID is queried again; the using
                    // block also disposes the object afterwards.
                    copy.Close();
                }

                int maxIDAfter = this.GetMaxID(connection, "PortalInformation");
                // With a maximum of 120 before and 60 entities, success requires a maximum of
                // exactly 180 afterwards. Any other value, for example from rows inserted
                // concurrently, makes the method return false and leaves the entities' IDs and
                // IsDirty unchanged.
                success = maxIDAfter == (maxIDBefore + entities.Count);
            }

            // Runs only if the count check passed, so entities never receive IDs derived from an
            // inconsistent maximum.
            if (success == true)
            {
                //Update the entity ID fields and IsDirty flag...
                if (this.RecordActivity == true)
                {
                    this.StartActivityLog();
                }

                for (int index = 0; index < entities.Count; index++)
                {
                    // The first entity, at index 0, gets maxIDBefore + 1, which is why one is
                    // added to the 0-based index. The mapping relies on the server having numbered
                    // the rows in list order.
                    int newID = maxIDBefore + (index + 1); //compensate for the 0-based array
                    if (this.RecordActivity == true)
                    {
                        // Logged before the ID is overwritten, so the entry records 0 as the old
                        // ID and the derived value as the new one.
                        this.AddActivityLogEntry(entities[index], "PortalInformation", entities[index].ID, newID);
                    }

                    entities[index].ID = newID;
                    entities[index].IsDirty = false;
                }

                if (this.RecordActivity == true)
                {
                    // A failure writing the activity log turns the result false even though the
                    // rows are already in the table.
                    success &= this.SaveActivityLog(connection);
                }
            }

            // Unlike the adapter path, the marker is reset even when the count check failed,
            // because rows may have been written in either case.
            if (this.UseDictionary == true)
            {
                this.ResetDictionaryLastRefreshed();
            }

            return success;
        }

        /// <summary>
        /// Bulk insert needs at least 50 entities and accepts only new ones. Examples: 49 new
        /// entities give false; 50 entities with one having ID 7, or one marked for deletion, give
        /// false; 50 new unmarked entities give true. An empty list gives false, because 0 is below
        /// 50.
        /// </summary>
        private bool IsBulkInsertable(List<PortalInformation> entities)
        {
            if (entities.Count < 50)
            {
                return false;
            }
            else
            {
                foreach (PortalInformation entity in entities)
                {
                    // A single existing or deleted entity sends the whole list down the adapter
                    // path, since SqlBulkCopy can only insert.
                    if (entity.ID != 0 || entity.MarkedForDeletion == true)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// A fixed true here, so both save paths write activity-log entries and save the log.
        /// </summary>
        private bool RecordActivity
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the adapter's update command. Every data column is copied from a Modified batch
        /// row, and the row is matched on ID. DateCreated and DBRowVersion are not written, and
        /// LastUpdated is stamped with the server's getdate(), which changes the column
        /// GetDictionary passes to its staleness check.
        /// </summary>
        private CommandWrapper GenerateBatchUpdateCommand(ConnectionWrapper connection)
        {
            string sql =
            @"UPDATE [PortalInformation] SET
            CompanyCode = @companyCode,
            CompanyResource = @companyResource,
            CompanyPassword = @companyPassword,
            AllowScheduleView = @allowScheduleView,
            AllowEmployeeDirectoryView = @allowEmployeeDirectoryView,
            AllowOpenShiftRequest = @allowOpenShiftRequest,
            AllowShiftTrade = @allowShiftTrade,
            AllowTimeOffRequest = @allowTimeOffRequest,
            AllowPunchRequest = @allowPunchRequest,
            AllowTimeCard = @allowTimeCard,
            AllowUpdateAvailability = @allowUpdateAvailability,
            AllowUpdateEmployee = @allowUpdateEmployee,
            AllowChangePassword = @allowChangePassword,
            AllowSeeShiftNotes = @allowSeeShiftNotes,
            AllowSeeShiftAssignmentNotes = @allowSeeShiftAssignmentNotes,
            AllowSeeTimeOffScheduleNotes = @allowSeeTimeOffScheduleNotes,
            AllowSeeTimeOffRequestNotes = @allowSeeTimeOffRequestNotes,
            ScheduleViewPeriodLookAhead = @scheduleViewPeriodLookAhead,
            ScheduleViewPeriodLookBack = @scheduleViewPeriodLookBack,
            ScheduleViewCoworkerMask = @scheduleViewCoworkerMask,
            ShiftAssignmentViewCoworkerMask = @shiftAssignmentViewCoworkerMask,
            TimeOffScheduleViewCoworkerMask = @timeOffScheduleViewCoworkerMask,
            TimeOffRequestViewCoworkerMask = @timeOffRequestViewCoworkerMask,
            TimeOffRequestPeriodLookAhead = @timeOffRequestPeriodLookAhead,
            TimeOffRequestPeriodLookBack = @timeOffRequestPeriodLookBack,
            TimeOffRequestNotifyAppUser = @timeOffRequestNotifyAppUser,
            OpenShiftRequestPeriodLookAhead = @openShiftRequestPeriodLookAhead,
            OpenShiftRequestPeriodLookBack = @openShiftRequestPeriodLookBack,
            OpenShiftAutomaticApproval = @openShiftAutomaticApproval,
            OpenShiftBidNotifyAppUser = @openShiftBidNotifyAppUser,
            OpenShiftNotifyEmployee = @openShiftNotifyEmployee,
            ShiftTradePeriodLookAhead = @shiftTradePeriodLookAhead,
            ShiftTradePeriodLookBack = @shiftTradePeriodLookBack,
            MinShiftTradeExpirationDuration = @minShiftTradeExpirationDuration,
            ShiftTradeRequireApproval = @shiftTradeRequireApproval,
            ShiftTradeQualifiedCoworkerMask = @shiftTradeQualifiedCoworkerMask,
            ShiftTradeAcceptNotifyAppUser = @shiftTradeAcceptNotifyAppUser,
            MaxEarlyPunchInDuration = @maxEarlyPunchInDuration,
            MaxLatePunchInDuration = @maxLatePunchInDuration,
            MaxEarlyPunchOutDuration = @maxEarlyPunchOutDuration,
            MaxLatePunchOutDuration = @maxLatePunchOutDuration,
            ClampEarlyPunchInToShiftStartTime = @clampEarlyPunchInToShiftStartTime,
            ClampLatePunchOutToShiftEndTime = @clampLatePunchOutToShiftEndTime,
            LimitPunchToLocationIPAddress = @limitPunchToLocationIPAddress,
            LimitPunchToLocationGeoFence = @limitPunchToLocationGeoFence,
            PunchNotifyAppUser = @punchNotifyAppUser,
            NotifyEmployeeViaEmail = @notifyEmployeeViaEmail,
            NotifyEmployeeViaInApp = @notifyEmployeeViaInApp,
            NotifyEmployeeViaSMS = @notifyEmployeeViaSMS,
            NotifyAppUserViaEmail = @notifyAppUserViaEmail,
            NotifyAppUserViaInApp = @notifyAppUserViaInApp,
            NotifyAppUserViaSMS = @notifyAppUserViaSMS,
            RecordScheduleUpdates = @recordScheduleUpdates,
            ScheduleUpdatePeriodLookAhead = @scheduleUpdatePeriodLookAhead,
            ScheduleUpdatePeriodLookBack = @scheduleUpdatePeriodLookBack,
            AvailabilityPeriodLookAhead = @availabilityPeriodLookAhead,
            AvailabilityPeriodLookBack = @availabilityPeriodLookBack,
            LastUpdated = getdate()
            WHERE ID = @id";

            // The command is bound to the same connection as the adapter's other commands.
            CommandWrapper command = Sql.CreateCommand(sql, connection);

            // Each parameter is bound to a batch-table column, so the adapter fills it from every
            // Modified row it processes. The parameter names must match the placeholders in the
            // SQL text exactly.
            Sql.SetParameterSourceColumn(command, "@companyCode", PortalInformationSchema.CompanyCode);
            Sql.SetParameterSourceColumn(command, "@companyResource", PortalInformationSchema.CompanyResource);
            Sql.SetParameterSourceColumn(command, "@companyPassword", PortalInformationSchema.CompanyPassword);
            Sql.SetParameterSourceColumn(command, "@allowScheduleView", PortalInformationSchema.AllowScheduleView);
            Sql.SetParameterSourceColumn(command, "@allowEmployeeDirectoryView", PortalInformationSchema.AllowEmployeeDirectoryView);
            Sql.SetParameterSourceColumn(command, "@allowOpenShiftRequest", PortalInformationSchema.AllowOpenShiftRequest);
            Sql.SetParameterSourceColumn(command, "@allowShiftTrade", PortalInformationSchema.AllowShiftTrade);
            Sql.SetParameterSourceColumn(command, "@allowTimeOffRequest", PortalInformationSchema.AllowTimeOffRequest);
            Sql.SetParameterSourceColumn(command, "@allowPunchRequest", PortalInformationSchema.AllowPunchRequest);
            Sql.SetParameterSourceColumn(command, "@allowTimeCard", PortalInformationSchema.AllowTimeCard);
            Sql.SetParameterSourceColumn(command, "@allowUpdateAvailability", PortalInformationSchema.AllowUpdateAvailability);
            Sql.SetParameterSourceColumn(command, "@allowUpdateEmployee", PortalInformationSchema.AllowUpdateEmployee);
            Sql.SetParameterSourceColumn(command, "@allowChangePassword", PortalInformationSchema.AllowChangePassword);
            Sql.SetParameterSourceColumn(command, "@allowSeeShiftNotes", PortalInformationSchema.AllowSeeShiftNotes);
            Sql.SetParameterSourceColumn(command, "@allowSeeShiftAssignmentNotes", PortalInformationSchema.AllowSeeShiftAssignmentNotes);
            Sql.SetParameterSourceColumn(command, "@allowSeeTimeOffScheduleNotes", PortalInformationSchema.AllowSeeTimeOffScheduleNotes);
            Sql.SetParameterSourceColumn(command, "@allowSeeTimeOffRequestNotes", PortalInformationSchema.AllowSeeTimeOffRequestNotes);
            Sql.SetParameterSourceColumn(command, "@scheduleViewPeriodLookAhead", PortalInformationSchema.ScheduleViewPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@scheduleViewPeriodLookBack", PortalInformationSchema.ScheduleViewPeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@scheduleViewCoworkerMask", PortalInformationSchema.ScheduleViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@shiftAssignmentViewCoworkerMask", PortalInformationSchema.ShiftAssignmentViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@timeOffScheduleViewCoworkerMask", PortalInformationSchema.TimeOffScheduleViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestViewCoworkerMask", PortalInformationSchema.TimeOffRequestViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestPeriodLookAhead", PortalInformationSchema.TimeOffRequestPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestPeriodLookBack", PortalInformationSchema.TimeOffRequestPeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestNotifyAppUser", PortalInformationSchema.TimeOffRequestNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@openShiftRequestPeriodLookAhead", PortalInformationSchema.OpenShiftRequestPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@openShiftRequestPeriodLookBack", PortalInformationSchema.OpenShiftRequestPeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@openShiftAutomaticApproval", PortalInformationSchema.OpenShiftAutomaticApproval);
            Sql.SetParameterSourceColumn(command, "@openShiftBidNotifyAppUser", PortalInformationSchema.OpenShiftBidNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@openShiftNotifyEmployee", PortalInformationSchema.OpenShiftNotifyEmployee);
            Sql.SetParameterSourceColumn(command, "@shiftTradePeriodLookAhead", PortalInformationSchema.ShiftTradePeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@shiftTradePeriodLookBack", PortalInformationSchema.ShiftTradePeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@minShiftTradeExpirationDuration", PortalInformationSchema.MinShiftTradeExpirationDuration);
            Sql.SetParameterSourceColumn(command, "@shiftTradeRequireApproval", PortalInformationSchema.ShiftTradeRequireApproval);
            Sql.SetParameterSourceColumn(command, "@shiftTradeQualifiedCoworkerMask", PortalInformationSchema.ShiftTradeQualifiedCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@shiftTradeAcceptNotifyAppUser", PortalInformationSchema.ShiftTradeAcceptNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@maxEarlyPunchInDuration", PortalInformationSchema.MaxEarlyPunchInDuration);
            Sql.SetParameterSourceColumn(command, "@maxLatePunchInDuration", PortalInformationSchema.MaxLatePunchInDuration);
            Sql.SetParameterSourceColumn(command, "@maxEarlyPunchOutDuration", PortalInformationSchema.MaxEarlyPunchOutDuration);
            Sql.SetParameterSourceColumn(command, "@maxLatePunchOutDuration", PortalInformationSchema.MaxLatePunchOutDuration);
            Sql.SetParameterSourceColumn(command, "@clampEarlyPunchInToShiftStartTime", PortalInformationSchema.ClampEarlyPunchInToShiftStartTime);
            Sql.SetParameterSourceColumn(command, "@clampLatePunchOutToShiftEndTime", PortalInformationSchema.ClampLatePunchOutToShiftEndTime);
            Sql.SetParameterSourceColumn(command, "@limitPunchToLocationIPAddress", PortalInformationSchema.LimitPunchToLocationIPAddress);
            Sql.SetParameterSourceColumn(command, "@limitPunchToLocationGeoFence", PortalInformationSchema.LimitPunchToLocationGeoFence);
            Sql.SetParameterSourceColumn(command, "@punchNotifyAppUser", PortalInformationSchema.PunchNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@notifyEmployeeViaEmail", PortalInformationSchema.NotifyEmployeeViaEmail);
            Sql.SetParameterSourceColumn(command, "@notifyEmployeeViaInApp", PortalInformationSchema.NotifyEmployeeViaInApp);
            Sql.SetParameterSourceColumn(command, "@notifyEmployeeViaSMS", PortalInformationSchema.NotifyEmployeeViaSMS);
            Sql.SetParameterSourceColumn(command, "@notifyAppUserViaEmail", PortalInformationSchema.NotifyAppUserViaEmail);
            Sql.SetParameterSourceColumn(command, "@notifyAppUserViaInApp", PortalInformationSchema.NotifyAppUserViaInApp);
            Sql.SetParameterSourceColumn(command, "@notifyAppUserViaSMS", PortalInformationSchema.NotifyAppUserViaSMS);
            Sql.SetParameterSourceColumn(command, "@recordScheduleUpdates", PortalInformationSchema.RecordScheduleUpdates);
            Sql.SetParameterSourceColumn(command, "@scheduleUpdatePeriodLookAhead", PortalInformationSchema.ScheduleUpdatePeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@scheduleUpdatePeriodLookBack", PortalInformationSchema.ScheduleUpdatePeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@availabilityPeriodLookAhead", PortalInformationSchema.AvailabilityPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@availabilityPeriodLookBack", PortalInformationSchema.AvailabilityPeriodLookBack);
            // ID feeds only the WHERE clause, and its value is the entity's existing, non-zero ID.
            Sql.SetParameterSourceColumn(command, "@id", PortalInformationSchema.ID);
            // Nothing from an update flows back into the row, since ID does not change and the
            // timestamps are not carried in the batch table.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        private CommandWrapper GenerateBatchInsertCommand(ConnectionWrapper connection)
        {
            string sql =
            @"INSERT INTO [PortalInformation] (
			CompanyCode,
            CompanyResource,
            CompanyPassword,
            AllowScheduleView,
            AllowEmployeeDirectoryView,
            AllowOpenShiftRequest,
            AllowShiftTrade,
            AllowTimeOffRequest,
            AllowPunchRequest,
            AllowTimeCard,
            AllowUpdateAvailability,
            AllowUpdateEmployee,
            AllowChangePassword,
            AllowSeeShiftNotes,
            AllowSeeShiftAssignmentNotes,
            AllowSeeTimeOffScheduleNotes,
            AllowSeeTimeOffRequestNotes,
            ScheduleViewPeriodLookAhead,
            ScheduleViewPeriodLookBack,
            ScheduleViewCoworkerMask,
            ShiftAssignmentViewCoworkerMask,
            TimeOffScheduleViewCoworkerMask,
            TimeOffRequestViewCoworkerMask,
            TimeOffRequestPeriodLookAhead,
            TimeOffRequestPeriodLookBack,
            TimeOffRequestNotifyAppUser,
            OpenShiftRequestPeriodLookAhead,
            OpenShiftRequestPeriodLookBack,
            OpenShiftAutomaticApproval,
            OpenShiftBidNotifyAppUser,
            OpenShiftNotifyEmployee,
            ShiftTradePeriodLookAhead,
            ShiftTradePeriodLookBack,
            MinShiftTradeExpirationDuration,
            ShiftTradeRequireApproval,
            ShiftTradeQualifiedCoworkerMask,
            ShiftTradeAcceptNotifyAppUser,
            MaxEarlyPunchInDuration,
            MaxLatePunchInDuration,
            MaxEarlyPunchOutDuration,
            MaxLatePunchOutDuration,
            ClampEarlyPunchInToShiftStartTime,
            ClampLatePunchOutToShiftEndTime,
            LimitPunchToLocationIPAddress,
            LimitPunchToLocationGeoFence,
            PunchNotifyAppUser,
            NotifyEmployeeViaEmail,
            NotifyEmployeeViaInApp,
            NotifyEmployeeViaSMS,
            NotifyAppUserViaEmail,
            NotifyAppUserViaInApp,
            NotifyAppUserViaSMS,
            RecordScheduleUpdates,
            ScheduleUpdatePeriodLookAhead,
            ScheduleUpdatePeriodLookBack,
            AvailabilityPeriodLookAhead,
            AvailabilityPeriodLookBack,
            LastUpdated,
            DateCreated
			) VALUES
			(
			@companyCode,
            @companyResource,
            @companyPassword,
            @allowScheduleView,
            @allowEmployeeDirectoryView,
            @allowOpenShiftRequest,
            @allowShiftTrade,
            @allowTimeOffRequest,
            @allowPunchRequest,
            @allowTimeCard,
            @allowUpdateAvailability,
            @allowUpdateEmployee,
            @allowChangePassword,
            @allowSeeShiftNotes,
            @allowSeeShiftAssignmentNotes,
            @allowSeeTimeOffScheduleNotes,
            @allowSeeTimeOffRequestNotes,
            @scheduleViewPeriodLookAhead,
            @scheduleViewPeriodLookBack,
            @scheduleViewCoworkerMask,
            @shiftAssignmentViewCoworkerMask,
            @timeOffScheduleViewCoworkerMask,
            @timeOffRequestViewCoworkerMask,
            @timeOffRequestPeriodLookAhead,
            @timeOffRequestPeriodLookBack,
            @timeOffRequestNotifyAppUser,
            @openShiftRequestPeriodLookAhead,
            @openShiftRequestPeriodLookBack,
            @openShiftAutomaticApproval,
            @openShiftBidNotifyAppUser,
            @openShiftNotifyEmployee,
            @shiftTradePeriodLookAhead,
            @shiftTradePeriodLookBack,
            @minShiftTradeExpirationDuration,
            @shiftTradeRequireApproval,
            @shiftTradeQualifiedCoworkerMask,
            @shiftTradeAcceptNotifyAppUser,
            @maxEarlyPunchInDuration,
            @maxLatePunchInDuration,
            @maxEarlyPunchOutDuration,
            @maxLatePunchOutDuration,
            @clampEarlyPunchInToShiftStartTime,
            @clampLatePunchOutToShiftEndTime,
            @limitPunchToLocationIPAddress,
            @limitPunchToLocationGeoFence,
            @punchNotifyAppUser,
            @notifyEmployeeViaEmail,
            @notifyEmployeeViaInApp,
            @notifyEmployeeViaSMS,
            @notifyAppUserViaEmail,
            @notifyAppUserViaInApp,
            @notifyAppUserViaSMS,
            @recordScheduleUpdates,
            @scheduleUpdatePeriodLookAhead,
            @scheduleUpdatePeriodLookBack,
            @availabilityPeriodLookAhead,
            @availabilityPeriodLookBack,
            getdate(),
            getdate()
            )" +
            " SET @id = SCOPE_IDENTITY() ";

            // Created on the same connection that the adapter uses for the update and delete
            // commands.
            CommandWrapper command = Sql.CreateCommand(sql, connection);

            // The bindings mirror those of the update command except for @id, whose direction
            // differs; the two lists must change together when a column is added.
            Sql.SetParameterSourceColumn(command, "@companyCode", PortalInformationSchema.CompanyCode);
            Sql.SetParameterSourceColumn(command, "@companyResource", PortalInformationSchema.CompanyResource);
            Sql.SetParameterSourceColumn(command, "@companyPassword", PortalInformationSchema.CompanyPassword);
            Sql.SetParameterSourceColumn(command, "@allowScheduleView", PortalInformationSchema.AllowScheduleView);
            Sql.SetParameterSourceColumn(command, "@allowEmployeeDirectoryView", PortalInformationSchema.AllowEmployeeDirectoryView);
            Sql.SetParameterSourceColumn(command, "@allowOpenShiftRequest", PortalInformationSchema.AllowOpenShiftRequest);
            Sql.SetParameterSourceColumn(command, "@allowShiftTrade", PortalInformationSchema.AllowShiftTrade);
            Sql.SetParameterSourceColumn(command, "@allowTimeOffRequest", PortalInformationSchema.AllowTimeOffRequest);
            Sql.SetParameterSourceColumn(command, "@allowPunchRequest", PortalInformationSchema.AllowPunchRequest);
            Sql.SetParameterSourceColumn(command, "@allowTimeCard", PortalInformationSchema.AllowTimeCard);
            Sql.SetParameterSourceColumn(command, "@allowUpdateAvailability", PortalInformationSchema.AllowUpdateAvailability);
            Sql.SetParameterSourceColumn(command, "@allowUpdateEmployee", PortalInformationSchema.AllowUpdateEmployee);
            Sql.SetParameterSourceColumn(command, "@allowChangePassword", PortalInformationSchema.AllowChangePassword);
            Sql.SetParameterSourceColumn(command, "@allowSeeShiftNotes", PortalInformationSchema.AllowSeeShiftNotes);
            Sql.SetParameterSourceColumn(command, "@allowSeeShiftAssignmentNotes", PortalInformationSchema.AllowSeeShiftAssignmentNotes);
            Sql.SetParameterSourceColumn(command, "@allowSeeTimeOffScheduleNotes", PortalInformationSchema.AllowSeeTimeOffScheduleNotes);
            Sql.SetParameterSourceColumn(command, "@allowSeeTimeOffRequestNotes", PortalInformationSchema.AllowSeeTimeOffRequestNotes);
            Sql.SetParameterSourceColumn(command, "@scheduleViewPeriodLookAhead", PortalInformationSchema.ScheduleViewPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@scheduleViewPeriodLookBack", PortalInformationSchema.ScheduleViewPeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@scheduleViewCoworkerMask", PortalInformationSchema.ScheduleViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@shiftAssignmentViewCoworkerMask", PortalInformationSchema.ShiftAssignmentViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@timeOffScheduleViewCoworkerMask", PortalInformationSchema.TimeOffScheduleViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestViewCoworkerMask", PortalInformationSchema.TimeOffRequestViewCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestPeriodLookAhead", PortalInformationSchema.TimeOffRequestPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestPeriodLookBack", PortalInformationSchema.TimeOffRequestPeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@timeOffRequestNotifyAppUser", PortalInformationSchema.TimeOffRequestNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@openShiftRequestPeriodLookAhead", PortalInformationSchema.OpenShiftRequestPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@openShiftRequestPeriodLookBack", PortalInformationSchema.OpenShiftRequestPeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@openShiftAutomaticApproval", PortalInformationSchema.OpenShiftAutomaticApproval);
            Sql.SetParameterSourceColumn(command, "@openShiftBidNotifyAppUser", PortalInformationSchema.OpenShiftBidNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@openShiftNotifyEmployee", PortalInformationSchema.OpenShiftNotifyEmployee);
            Sql.SetParameterSourceColumn(command, "@shiftTradePeriodLookAhead", PortalInformationSchema.ShiftTradePeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@shiftTradePeriodLookBack", PortalInformationSchema.ShiftTradePeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@minShiftTradeExpirationDuration", PortalInformationSchema.MinShiftTradeExpirationDuration);
            Sql.SetParameterSourceColumn(command, "@shiftTradeRequireApproval", PortalInformationSchema.ShiftTradeRequireApproval);
            Sql.SetParameterSourceColumn(command, "@shiftTradeQualifiedCoworkerMask", PortalInformationSchema.ShiftTradeQualifiedCoworkerMask);
            Sql.SetParameterSourceColumn(command, "@shiftTradeAcceptNotifyAppUser", PortalInformationSchema.ShiftTradeAcceptNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@maxEarlyPunchInDuration", PortalInformationSchema.MaxEarlyPunchInDuration);
            Sql.SetParameterSourceColumn(command, "@maxLatePunchInDuration", PortalInformationSchema.MaxLatePunchInDuration);
            Sql.SetParameterSourceColumn(command, "@maxEarlyPunchOutDuration", PortalInformationSchema.MaxEarlyPunchOutDuration);
            Sql.SetParameterSourceColumn(command, "@maxLatePunchOutDuration", PortalInformationSchema.MaxLatePunchOutDuration);
            Sql.SetParameterSourceColumn(command, "@clampEarlyPunchInToShiftStartTime", PortalInformationSchema.ClampEarlyPunchInToShiftStartTime);
            Sql.SetParameterSourceColumn(command, "@clampLatePunchOutToShiftEndTime", PortalInformationSchema.ClampLatePunchOutToShiftEndTime);
            Sql.SetParameterSourceColumn(command, "@limitPunchToLocationIPAddress", PortalInformationSchema.LimitPunchToLocationIPAddress);
            Sql.SetParameterSourceColumn(command, "@limitPunchToLocationGeoFence", PortalInformationSchema.LimitPunchToLocationGeoFence);
            Sql.SetParameterSourceColumn(command, "@punchNotifyAppUser", PortalInformationSchema.PunchNotifyAppUser);
            Sql.SetParameterSourceColumn(command, "@notifyEmployeeViaEmail", PortalInformationSchema.NotifyEmployeeViaEmail);
            Sql.SetParameterSourceColumn(command, "@notifyEmployeeViaInApp", PortalInformationSchema.NotifyEmployeeViaInApp);
            Sql.SetParameterSourceColumn(command, "@notifyEmployeeViaSMS", PortalInformationSchema.NotifyEmployeeViaSMS);
            Sql.SetParameterSourceColumn(command, "@notifyAppUserViaEmail", PortalInformationSchema.NotifyAppUserViaEmail);
            Sql.SetParameterSourceColumn(command, "@notifyAppUserViaInApp", PortalInformationSchema.NotifyAppUserViaInApp);
            Sql.SetParameterSourceColumn(command, "@notifyAppUserViaSMS", PortalInformationSchema.NotifyAppUserViaSMS);
            Sql.SetParameterSourceColumn(command, "@recordScheduleUpdates", PortalInformationSchema.RecordScheduleUpdates);
            Sql.SetParameterSourceColumn(command, "@scheduleUpdatePeriodLookAhead", PortalInformationSchema.ScheduleUpdatePeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@scheduleUpdatePeriodLookBack", PortalInformationSchema.ScheduleUpdatePeriodLookBack);
            Sql.SetParameterSourceColumn(command, "@availabilityPeriodLookAhead", PortalInformationSchema.AvailabilityPeriodLookAhead);
            Sql.SetParameterSourceColumn(command, "@availabilityPeriodLookBack", PortalInformationSchema.AvailabilityPeriodLookBack);
            // @id is an output parameter bound to the ID column. After each insert, SCOPE_IDENTITY
            // gives the identity generated by this statement's scope, so identities created inside
            // triggers do not leak into it.
            Sql.SetParameterSourceColumn(command, "@id", PortalInformationSchema.ID, ParameterDirection.Output);
            // OutputParameters makes the adapter copy @id into the row's ID column after each
            // insert. BulkSave then reads that value and assigns it to the entity.
            command.Command.UpdatedRowSource = UpdateRowSource.OutputParameters;

            return command;
        }

        #endregion

        #region DELETE

        /// <summary>
        /// Builds the adapter's delete command, which removes one row per Deleted batch row,
        /// matched on ID.
        /// </summary>
        private CommandWrapper GenerateBatchDeleteCommand(ConnectionWrapper connection)
        {
            string sql = "DELETE FROM [PortalInformation] WHERE ID = @id ";

            CommandWrapper command = Sql.CreateCommand(sql, connection);

            // ID is the only value a delete needs; the row was built from an entity with a
            // non-zero ID.
            Sql.SetParameterSourceColumn(command, "@id", PortalInformationSchema.ID);
            // A delete returns nothing to copy back into the row.
            command.Command.UpdatedRowSource = UpdateRowSource.None;

            return command;
        }

        #endregion

        #region Batch Table

        /// <summary>
        /// Builds an empty table shaped like the PortalInformation data columns, plus a leading
        /// RowIndex helper column. DateCreated, LastUpdated and DBRowVersion are left out, so the
        /// server alone sets them. The column names here must match the SqlBulkCopy mappings and
        /// the parameter source columns of the three commands.
        /// </summary>
        private DataTable CreateBatchDataTable()
        {
            DataTable batchTable = new DataTable();

            // Comes first and exists only on the client. BulkSave uses it to match rows to
            // entities, and BulkInsert removes it before the copy.
            Sql.AddColumn(batchTable, BaseEntityPersistence.BatchTableSchema.RowIndex);
            // ID is 0 for new entities. The insert command fills it through its output parameter;
            // the update and delete commands use it to find the row.
            Sql.AddColumn(batchTable, PortalInformationSchema.ID);
            Sql.AddColumn(batchTable, PortalInformationSchema.CompanyCode);
            Sql.AddColumn(batchTable, PortalInformationSchema.CompanyResource);
            Sql.AddColumn(batchTable, PortalInformationSchema.CompanyPassword);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowScheduleView);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowEmployeeDirectoryView);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowOpenShiftRequest);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowShiftTrade);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowTimeOffRequest);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowPunchRequest);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowTimeCard);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowUpdateAvailability);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowUpdateEmployee);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowChangePassword);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowSeeShiftNotes);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowSeeShiftAssignmentNotes);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowSeeTimeOffScheduleNotes);
            Sql.AddColumn(batchTable, PortalInformationSchema.AllowSeeTimeOffRequestNotes);
            Sql.AddColumn(batchTable, PortalInformationSchema.ScheduleViewPeriodLookAhead);
            Sql.AddColumn(batchTable, PortalInformationSchema.ScheduleViewPeriodLookBack);
            Sql.AddColumn(batchTable, PortalInformationSchema.ScheduleViewCoworkerMask);
            Sql.AddColumn(batchTable, PortalInformationSchema.ShiftAssignmentViewCoworkerMask);
            Sql.AddColumn(batchTable, PortalInformationSchema.TimeOffScheduleViewCoworkerMask);
            Sql.AddColumn(batchTable, PortalInformationSchema.TimeOffRequestViewCoworkerMask);
            Sql.AddColumn(batchTable, PortalInformationSchema.TimeOffRequestPeriodLookAhead);
            Sql.AddColumn(batchTable, PortalInformationSchema.TimeOffRequestPeriodLookBack);
            Sql.AddColumn(batchTable, PortalInformationSchema.TimeOffRequestNotifyAppUser);
            Sql.AddColumn(batchTable, PortalInformationSchema.OpenShiftRequestPeriodLookAhead);
            Sql.AddColumn(batchTable, PortalInformationSchema.OpenShiftRequestPeriodLookBack);
            Sql.AddColumn(batchTable, PortalInformationSchema.OpenShiftAutomaticApproval);
            Sql.AddColumn(batchTable, PortalInformationSchema.OpenShiftBidNotifyAppUser);
            Sql.AddColumn(batchTable, PortalInformationSchema.OpenShiftNotifyEmployee);
            Sql.AddColumn(batchTable, PortalInformationSchema.ShiftTradePeriodLookAhead);
            Sql.AddColumn(batchTable, PortalInformationSchema.ShiftTradePeriodLookBack);
            Sql.AddColumn(batchTable, PortalInformationSchema.MinShiftTradeExpirationDuration);
            Sql.AddColumn(batchTable, PortalInformationSchema.ShiftTradeRequireApproval);
            Sql.AddColumn(batchTable, PortalInformationSchema.ShiftTradeQualifiedCoworkerMask);
            Sql.AddColumn(batchTable, PortalInformationSchema.ShiftTradeAcceptNotifyAppUser);
            Sql.AddColumn(batchTable, PortalInformationSchema.MaxEarlyPunchInDuration);
            Sql.AddColumn(batchTable, PortalInformationSchema.MaxLatePunchInDuration);
            Sql.AddColumn(batchTable, PortalInformationSchema.MaxEarlyPunchOutDuration);
            Sql.AddColumn(batchTable, PortalInformationSchema.MaxLatePunchOutDuration);
            Sql.AddColumn(batchTable, PortalInformationSchema.ClampEarlyPunchInToShiftStartTime);
            Sql.AddColumn(batchTable, PortalInformationSchema.ClampLatePunchOutToShiftEndTime);
            Sql.AddColumn(batchTable, PortalInformationSchema.LimitPunchToLocationIPAddress);
            Sql.AddColumn(batchTable, PortalInformationSchema.LimitPunchToLocationGeoFence);
            Sql.AddColumn(batchTable, PortalInformationSchema.PunchNotifyAppUser);
            Sql.AddColumn(batchTable, PortalInformationSchema.NotifyEmployeeViaEmail);
            Sql.AddColumn(batchTable, PortalInformationSchema.NotifyEmployeeViaInApp);
            Sql.AddColumn(batchTable, PortalInformationSchema.NotifyEmployeeViaSMS);
            Sql.AddColumn(batchTable, PortalInformationSchema.NotifyAppUserViaEmail);
            Sql.AddColumn(batchTable, PortalInformationSchema.NotifyAppUserViaInApp);
            Sql.AddColumn(batchTable, PortalInformationSchema.NotifyAppUserViaSMS);
            Sql.AddColumn(batchTable, PortalInformationSchema.RecordScheduleUpdates);
            Sql.AddColumn(batchTable, PortalInformationSchema.ScheduleUpdatePeriodLookAhead);
            Sql.AddColumn(batchTable, PortalInformationSchema.ScheduleUpdatePeriodLookBack);
            Sql.AddColumn(batchTable, PortalInformationSchema.AvailabilityPeriodLookAhead);
            Sql.AddColumn(batchTable, PortalInformationSchema.AvailabilityPeriodLookBack);
            return batchTable;
        }

        /// <summary>
        /// Appends one row for an entity and sets its RowState, which tells the data adapter which
        /// command to run. It returns the row's position, which is also stored in its RowIndex
        /// column.
        /// </summary>
        private int AddBatchDataTableRow(DataTable batchDataTable, PortalInformation entity)
        {
            // Taken before the add, so the first row gets 0 and the third gets 2; the indexes stay
            // unique within one table.
            int rowIndex = batchDataTable.Rows.Count;

            DataRow row = batchDataTable.NewRow();
            // Stored in the row so the index survives the adapter's processing, which BulkSave
            // relies on when it reads the index back.
            Sql.Write(row, BaseEntityPersistence.BatchTableSchema.RowIndex, rowIndex);
            Sql.Write(row, PortalInformationSchema.ID, entity.ID);
            Sql.Write(row, PortalInformationSchema.CompanyCode, entity.CompanyCode);
            Sql.Write(row, PortalInformationSchema.CompanyResource, entity.CompanyResource);
            Sql.Write(row, PortalInformationSchema.CompanyPassword, entity.CompanyPassword);
            Sql.Write(row, PortalInformationSchema.AllowScheduleView, entity.AllowScheduleView);
            Sql.Write(row, PortalInformationSchema.AllowEmployeeDirectoryView, entity.AllowEmployeeDirectoryView);
            Sql.Write(row, PortalInformationSchema.AllowOpenShiftRequest, entity.AllowOpenShiftRequest);
            Sql.Write(row, PortalInformationSchema.AllowShiftTrade, entity.AllowShiftTrade);
            Sql.Write(row, PortalInformationSchema.AllowTimeOffRequest, entity.AllowTimeOffRequest);
            Sql.Write(row, PortalInformationSchema.AllowPunchRequest, entity.AllowPunchRequest);
            Sql.Write(row, PortalInformationSchema.AllowTimeCard, entity.AllowTimeCard);
            Sql.Write(row, PortalInformationSchema.AllowUpdateAvailability, entity.AllowUpdateAvailability);
            Sql.Write(row, PortalInformationSchema.AllowUpdateEmployee, entity.AllowUpdateEmployee);
            Sql.Write(row, PortalInformationSchema.AllowChangePassword, entity.AllowChangePassword);
            Sql.Write(row, PortalInformationSchema.AllowSeeShiftNotes, entity.AllowSeeShiftNotes);
            Sql.Write(row, PortalInformationSchema.AllowSeeShiftAssignmentNotes, entity.AllowSeeShiftAssignmentNotes);
            Sql.Write(row, PortalInformationSchema.AllowSeeTimeOffScheduleNotes, entity.AllowSeeTimeOffScheduleNotes);
            Sql.Write(row, PortalInformationSchema.AllowSeeTimeOffRequestNotes, entity.AllowSeeTimeOffRequestNotes);
            Sql.Write(row, PortalInformationSchema.ScheduleViewPeriodLookAhead, entity.ScheduleViewPeriodLookAhead);
            Sql.Write(row, PortalInformationSchema.ScheduleViewPeriodLookBack, entity.ScheduleViewPeriodLookBack);
            Sql.Write(row, PortalInformationSchema.ScheduleViewCoworkerMask, entity.ScheduleViewCoworkerMask);
            Sql.Write(row, PortalInformationSchema.ShiftAssignmentViewCoworkerMask, entity.ShiftAssignmentViewCoworkerMask);
            Sql.Write(row, PortalInformationSchema.TimeOffScheduleViewCoworkerMask, entity.TimeOffScheduleViewCoworkerMask);
            Sql.Write(row, PortalInformationSchema.TimeOffRequestViewCoworkerMask, entity.TimeOffRequestViewCoworkerMask);
            Sql.Write(row, PortalInformationSchema.TimeOffRequestPeriodLookAhead, entity.TimeOffRequestPeriodLookAhead);
            Sql.Write(row, PortalInformationSchema.TimeOffRequestPeriodLookBack, entity.TimeOffRequestPeriodLookBack);
            Sql.Write(row, PortalInformationSchema.TimeOffRequestNotifyAppUser, entity.TimeOffRequestNotifyAppUser);
            Sql.Write(row, PortalInformationSchema.OpenShiftRequestPeriodLookAhead, entity.OpenShiftRequestPeriodLookAhead);
            Sql.Write(row, PortalInformationSchema.OpenShiftRequestPeriodLookBack, entity.OpenShiftRequestPeriodLookBack);
            Sql.Write(row, PortalInformationSchema.OpenShiftAutomaticApproval, entity.OpenShiftAutomaticApproval);
            Sql.Write(row, PortalInformationSchema.OpenShiftBidNotifyAppUser, entity.OpenShiftBidNotifyAppUser);
            Sql.Write(row, PortalInformationSchema.OpenShiftNotifyEmployee, entity.OpenShiftNotifyEmployee);
            Sql.Write(row, PortalInformationSchema.ShiftTradePeriodLookAhead, entity.ShiftTradePeriodLookAhead);
            Sql.Write(row, PortalInformationSchema.ShiftTradePeriodLookBack, entity.ShiftTradePeriodLookBack);
            Sql.Write(row, PortalInformationSchema.MinShiftTradeExpirationDuration, entity.MinShiftTradeExpirationDuration);
            Sql.Write(row, PortalInformationSchema.ShiftTradeRequireApproval, entity.ShiftTradeRequireApproval);
            Sql.Write(row, PortalInformationSchema.ShiftTradeQualifiedCoworkerMask, entity.ShiftTradeQualifiedCoworkerMask);
            Sql.Write(row, PortalInformationSchema.ShiftTradeAcceptNotifyAppUser, entity.ShiftTradeAcceptNotifyAppUser);
            Sql.Write(row, PortalInformationSchema.MaxEarlyPunchInDuration, entity.MaxEarlyPunchInDuration);
            Sql.Write(row, PortalInformationSchema.MaxLatePunchInDuration, entity.MaxLatePunchInDuration);
            Sql.Write(row, PortalInformationSchema.MaxEarlyPunchOutDuration, entity.MaxEarlyPunchOutDuration);
            Sql.Write(row, PortalInformationSchema.MaxLatePunchOutDuration, entity.MaxLatePunchOutDuration);
            Sql.Write(row, PortalInformationSchema.ClampEarlyPunchInToShiftStartTime, entity.ClampEarlyPunchInToShiftStartTime);
            Sql.Write(row, PortalInformationSchema.ClampLatePunchOutToShiftEndTime, entity.ClampLatePunchOutToShiftEndTime);
            Sql.Write(row, PortalInformationSchema.LimitPunchToLocationIPAddress, entity.LimitPunchToLocationIPAddress);
            Sql.Write(row, PortalInformationSchema.LimitPunchToLocationGeoFence, entity.LimitPunchToLocationGeoFence);
            Sql.Write(row, PortalInformationSchema.PunchNotifyAppUser, entity.PunchNotifyAppUser);
            Sql.Write(row, PortalInformationSchema.NotifyEmployeeViaEmail, entity.NotifyEmployeeViaEmail);
            Sql.Write(row, PortalInformationSchema.NotifyEmployeeViaInApp, entity.NotifyEmployeeViaInApp);
            Sql.Write(row, PortalInformationSchema.NotifyEmployeeViaSMS, entity.NotifyEmployeeViaSMS);
            Sql.Write(row, PortalInformationSchema.NotifyAppUserViaEmail, entity.NotifyAppUserViaEmail);
            Sql.Write(row, PortalInformationSchema.NotifyAppUserViaInApp, entity.NotifyAppUserViaInApp);
            Sql.Write(row, PortalInformationSchema.NotifyAppUserViaSMS, entity.NotifyAppUserViaSMS);
            Sql.Write(row, PortalInformationSchema.RecordScheduleUpdates, entity.RecordScheduleUpdates);
            Sql.Write(row, PortalInformationSchema.ScheduleUpdatePeriodLookAhead, entity.ScheduleUpdatePeriodLookAhead);
            Sql.Write(row, PortalInformationSchema.ScheduleUpdatePeriodLookBack, entity.ScheduleUpdatePeriodLookBack);
            Sql.Write(row, PortalInformationSchema.AvailabilityPeriodLookAhead, entity.AvailabilityPeriodLookAhead);
            Sql.Write(row, PortalInformationSchema.AvailabilityPeriodLookBack, entity.AvailabilityPeriodLookBack);

            // The row has to be in the table before its state can be set below.
            batchDataTable.Rows.Add(row);
            // Makes the row Unchanged. SetAdded and SetModified only work on an Unchanged row, and
            // Delete on an Unchanged row leaves it in the table marked Deleted instead of removing
            // it.
            row.AcceptChanges();

            // Deletion is tested first, so an entity marked for deletion becomes a Deleted row
            // whatever its ID; BulkSave only sends marked entities here when their ID is non-zero.
            if (entity.MarkedForDeletion)
            {
                // The row stays in the table as Deleted with its original values, which is where
                // BulkSave reads the ID from for its deleted-row checks.
                row.Delete();
            }
            else if (entity.ID == 0)
            {
                // Added makes the adapter run the insert command, which returns the new ID into
                // this row.
                row.SetAdded();
            }
            else
            {
                // Modified makes the adapter run the update command, matched on the entity's
                // existing ID.
                row.SetModified();
            }

            // BulkSave uses this index as the key that links the row back to its entity;
            // BulkInsert ignores it.
            return rowIndex;
        }

        #endregion
    }
}
