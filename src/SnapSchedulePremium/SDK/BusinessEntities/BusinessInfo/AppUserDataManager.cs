using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
  /// <summary>
  /// Manages all data access for <see cref="AppUserPersistence"/>.
  /// </summary>
  public class AppUserDataManager : BaseDataManager
  {
    #region ** constructors
    /// <summary>
    /// Constructor.
    /// </summary>
    internal AppUserDataManager()
    { }
    #endregion

    #region ** public methods
    #region -- reads --
    /// <summary>
    /// Loads an object with the specified ID.
    /// </summary>
    /// <param name="appUserID">The ID of the object to load.</param>
    /// <returns>The populated object.</returns>
    public AppUser ReadAppUser(int appUserID)
    {
      using (ConnectionWrapper connection = Sql.GetConnection())
      {
        // Wrapped in a one-item list to reuse the batch population helpers.
        AppUser appUser = AppUserPersistence.Instance.Read(connection, appUserID);

        List<AppUser> appUsers = new List<AppUser>();
        appUsers.Add(appUser);
        PopulateAppUserRoles(appUsers);
        PopulateAppUserLocations(appUsers);

        return appUser;
      }
    }

    /// <summary>
    /// Reads all users in the <see cref="AppUser"/> table.
    /// </summary>
    /// <returns>The read users.</returns>
    public List<AppUser> ReadAppUserList()
    {
      using (ConnectionWrapper connection = Sql.GetConnection())
      {
        List<AppUser> appUsers = AppUserPersistence.Instance.ReadAll(connection);
        appUsers.Sort(new Comparison<AppUser>(SortByName));
        PopulateAppUserRoles(appUsers);
        PopulateAppUserLocations(appUsers);

        return appUsers;
      }
    }

    /// <summary>
    /// Sorts ascending by name.
    /// </summary>
    /// <param name="left">Compare from this object.</param>
    /// <param name="right">Compare to this object.</param>
    /// <returns>Comparison result.</returns>
    private static int SortByName(AppUser left, AppUser right)
    {
      // Throws when left.Name is null; ordering follows string.CompareTo, which is
      // culture-sensitive.
      return left.Name.CompareTo(right.Name);
    }

    /// <summary>
    /// Given a list of <see cref="AppUser"/> objects, this method will populate their
    /// <see cref="AppUserRole"/>.
    /// </summary>
    /// <param name="appUsers">The appUsers whose roles should be populated.</param>
    private void PopulateAppUserRoles(List<AppUser> appUsers)
    {
      using (ConnectionWrapper connection = Sql.GetConnection())
      {
        Dictionary<int, AppUserRole> appUserRolesDictionary = new Dictionary<int, AppUserRole>();
        
        List<AppUserRole> appUserRoles = AppUserRolePersistence.Instance.ReadAll(connection);
        foreach (AppUserRole role in appUserRoles)
        {
          // Add throws on a duplicate role ID.
          appUserRolesDictionary.Add(role.ID, role);
        }

        foreach (AppUser appUser in appUsers)
        {
          // Users whose role ID is absent from the role table keep the role object they were read
          // with.
          if (appUserRolesDictionary.ContainsKey(appUser.AppUserRole.ID))
          {
            appUser.AppUserRole = appUserRolesDictionary[appUser.AppUserRole.ID];
          }
        }
      }
    }

    /// <summary>
    /// Given a list of <see cref="AppUser"/> objects, this method will populate their
    /// <see cref="AppUserLocation"/>.
    /// </summary>
    /// <param name="appUsers">The appUsers whose locations should be populated.</param>
    private void PopulateAppUserLocations(List<AppUser> appUsers)
    {
      using (ConnectionWrapper connection = Sql.GetConnection())
      {
        List<AppUserLocation> appUserLocations = AppUserLocationPersistence.Instance.ReadAll(connection, appUsers);

        Dictionary<int, List<AppUserLocation>> appUserLocationDictionary = new Dictionary<int, List<AppUserLocation>>();
        foreach (AppUserLocation appUserLocation in appUserLocations)
        {
          List<AppUserLocation> locationsInDictionary = null;
          if (appUserLocationDictionary.ContainsKey(appUserLocation.AppUserID))
          {
            locationsInDictionary = appUserLocationDictionary[appUserLocation.AppUserID];
          }
          else
          {
            locationsInDictionary = new List<AppUserLocation>();
            appUserLocationDictionary.Add(appUserLocation.AppUserID, locationsInDictionary);
          }
          // Each location is read separately on the same connection, one query per assignment.
          appUserLocation.Location = LocationPersistence.Instance.Read(connection, appUserLocation.Location.ID);
          // Freshly loaded rows are marked clean so a later save does not rewrite them unchanged.
          appUserLocation.IsDirty = false;
          locationsInDictionary.Add(appUserLocation);
        }

        foreach (AppUser appUser in appUsers)
        {
          // Cleared first so reloading a user does not duplicate locations; users with no rows end
          // up with an empty list.
          appUser.AppUserLocations.Clear();
          if (appUserLocationDictionary.ContainsKey(appUser.ID))
          {
            appUser.AppUserLocations.AddRange(appUserLocationDictionary[appUser.ID]);
          }
        }
      }
    }
    #endregion

    #region -- writes --
    /// <summary>
    /// Runs in one transaction that is completed only when every step succeeded; a false from any
    /// save leaves it uncompleted.
    /// </summary>
    public bool SaveAppUser(AppUser appUser)
    {
      bool wasSuccessful = true;
      ArgumentValidation.CheckNull(appUser, "appUser");

      using (TransactionWrapper transaction = Sql.GetTransaction())
      {
        using (ConnectionWrapper connection = Sql.GetConnection())
        {
          // Must run before BulkSave so stored IDs are copied onto the in-memory locations and
          // dropped rows are appended for deletion.
          UpdateChildRecords(connection, appUser);
          // A user being deleted is saved last, after its locations are removed, so child rows
          // never outlive the user row.
          if (!appUser.MarkedForDeletion)
          {
            //save the AppUser.
            wasSuccessful &= AppUserPersistence.Instance.Save(connection, appUser);
          }

          //save the AppUserLocations.
          foreach (AppUserLocation appUserLocation in appUser.AppUserLocations)
          {
            // Deleting the user deletes every assignment; the OR keeps individual deletions
            // already requested.
            appUserLocation.MarkedForDeletion |= appUser.MarkedForDeletion;
            // A newly inserted user only gets its ID from the save above, so the foreign key is
            // assigned afterwards.
            appUserLocation.AppUserID = appUser.ID;
          }
          wasSuccessful &= AppUserLocationPersistence.Instance.BulkSave(connection, appUser.AppUserLocations);

          //finally, delete the AppUser if it needs it.
          if (appUser.MarkedForDeletion)
          {
            wasSuccessful &= AppUserPersistence.Instance.Save(connection, appUser);
          }
        }
        if (wasSuccessful)
        {
          transaction.Complete();
        }
      }

      return wasSuccessful;
    }

    /// <summary>
    /// Reconciles the in-memory AppUserLocations with the rows stored for this user before anything
    /// is written. A new user (ID 0) has no stored rows, so nothing is read and true is returned;
    /// SaveAppUser ignores the result.
    /// </summary>
    private bool UpdateChildRecords(ConnectionWrapper connection, AppUser appUser)
    {
      bool wasSuccessful = true;

      //appUser.ID != 0 when the record is sitting in the database. if so, load all AppUserLocations
      //directly from the database and update the related child collection.
      if (appUser.ID != 0)
      {
        string commandText = string.Empty;
        commandText += "SELECT * FROM AppUserLocation WHERE AppUserID = @appUserID; ";

        CommandWrapper command = Sql.CreateCommand(commandText, connection);
        Sql.SetParameter(command, "@appUserID", TORSATRA.SnapSchedulePremium.SDK.Schema.AppUserLocation.AppUserID, appUser.ID);
        System.Data.DataSet results = Sql.ExecuteDataSet(command);

        if (results.Tables.Count == 1)
        {
          UpdateAppUserLocations(connection, appUser, results.Tables[0]);
        }
        else
        {
          wasSuccessful = false;
        }
      }

      return wasSuccessful;
    }

    /// <summary>
    /// After this runs, every stored row either matches an in-memory location by ID or has been
    /// appended to appUser.AppUserLocations marked for deletion, so BulkSave removes assignments
    /// the caller dropped.
    /// </summary>
    private void UpdateAppUserLocations(ConnectionWrapper connection, AppUser appUser, System.Data.DataTable table)
    {
      Dictionary<int, AppUserLocation> appUserLocationsInDB = new Dictionary<int, AppUserLocation>();
      AppUserLocationPersistence.Instance.PopulateDictionary(appUserLocationsInDB, connection, table);

      foreach (AppUserLocation appUserLocationInMemory in appUser.AppUserLocations)
      {
        //if a user willfully sets an ID, let it happen.
        if (appUserLocationInMemory.ID == 0 && !appUserLocationInMemory.MarkedForDeletion)
        {
          //see if we can find this AppUserLocation in the database.
          foreach (AppUserLocation appUserLocationInDB in appUserLocationsInDB.Values)
          {
            // Matching is by Location.ID; when several stored rows share a location, the last one
            // enumerated wins, since the loop does not break.
            if (appUserLocationInDB.Location.ID == appUserLocationInMemory.Location.ID)
            {
              appUserLocationInMemory.ID = appUserLocationInDB.ID;
            }
          }
        }

        //if we have a valid ID do primary key things.
        if (appUserLocationInMemory.ID != 0)
        {
          // Removing the matched row keeps it from being treated as deleted by the final loop. Two
          // in-memory entries with the same ID remove it once; the second finds it absent and has
          // its ID cleared.
          if (appUserLocationsInDB.ContainsKey(appUserLocationInMemory.ID))
          {
            //at this point in the loop, we know we have an appUserLocation in memory which is
            //also in the database. so, get rid of the record from the database dictionary
            //and "leave well enough alone."
            appUserLocationsInDB.Remove(appUserLocationInMemory.ID);
          }
          else
          {
            //at this point in the loop we know that the in memory instance of the appUserLocation
            //isn't in the database, so if it is marked for deletion, leave things well enough
            //alone as well. if not, then clear the ID and let the INSERT happen naturally.
            if (!appUserLocationInMemory.MarkedForDeletion)
            {
              // An ID with no stored row for this user is reset to 0 so the save inserts a new row
              // rather than updating a missing or foreign one.
              appUserLocationInMemory.ID = 0;
            }
          }
        }
      }

      // Whatever is left was stored but not kept in memory, so it is queued for deletion in the
      // same BulkSave.
      foreach (AppUserLocation deletedAppUserLocation in appUserLocationsInDB.Values)
      {
        deletedAppUserLocation.MarkedForDeletion = true;
        appUser.AppUserLocations.Add(deletedAppUserLocation);
      }
    }
    #endregion
    #endregion
  }
}
