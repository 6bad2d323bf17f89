/*
 * Keeps one PortalInformation record available. Reading looks up the stored record IDs and loads
 * the first one found; when the table is empty, it saves a freshly built default record instead.
 * Saving runs the persistence call on its own connection inside a transaction, which is completed
 * only when the save reports success.
 */
using System.Data;

using TORSATRA.Framework.SDK;

using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	//****************************************************************************
	/// <summary>
	/// Responsible for managing persistent data for PortalInformation.
	/// </summary>
	//****************************************************************************
	public class PortalInformationDataManager : BaseDataManager
	{
		#region Constructors

		//------------------------------------------------------------------------
		/// <summary>
		/// Default constructor. Internal instances only.
		/// </summary>
		//------------------------------------------------------------------------
		internal PortalInformationDataManager() : base()
		{
		}

		#endregion Constructors

		/// <summary>
		/// Loads only the first portal info record.
		/// </summary>
		/// <returns></returns>
		//------------------------------------------------------------------------
		public PortalInformation ReadPortalInformation()
		{
			// Starts as a default instance. When no row exists, this same instance is saved and
			// then returned.
			PortalInformation		returnObject					= new PortalInformation();

			using( ConnectionWrapper myConnection = Sql.GetConnection() )
			{
				string					sqlText					=
					"SELECT ID FROM PortalInformation";

				CommandWrapper			myCommand				= Sql.CreateCommand( sqlText, myConnection );

				DataTable				serverIds				= Sql.GetSingleTable( Sql.ExecuteDataSet( myCommand ) );

				// More than one row takes the same path as exactly one row. With rows for IDs 3
				// and 7, only the row the query returned first is loaded.
				if( serverIds.Rows.Count > 1 )
				{
					returnObject = PortalInformationPersistence.Instance.Read( myConnection, Sql.ReadInt( serverIds.Rows[0], Schema.PortalInformation.ID ) );
				}
				else if( serverIds.Rows.Count == 0 )
				{
					// There is nothing so lets create a PortalInformation instance and save it.
					SavePortalInformation( returnObject );
				}
				else
				{
					returnObject = PortalInformationPersistence.Instance.Read( myConnection, Sql.ReadInt( serverIds.Rows[0], Schema.PortalInformation.ID ) );
				}
			}

			return returnObject;
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// Saves the passed PortalInformation.
		/// </summary>
		/// <param name="portalInformation"></param>
		/// <returns></returns>
		//------------------------------------------------------------------------
		public bool SavePortalInformation( PortalInformation portalInformation )
		{
			// Be optimistic
			bool						allSavesSuccessful				= true;

			// A null argument is rejected here, before any transaction or connection is opened.
			ArgumentValidation.CheckNull( portalInformation, "portalInformation" );

			using( TransactionWrapper myTransaction = Sql.GetTransaction() )
			{
				using( ConnectionWrapper myConnection = Sql.GetConnection() )
				{
					allSavesSuccessful	&= PortalInformationPersistence.Instance.Save( myConnection, portalInformation );
				}

				// Complete is reached only when the save returned true. Otherwise the transaction
				// is disposed without it.
				if( allSavesSuccessful == true )
				{
					myTransaction.Complete();
				}
			}

			// The caller gets the persistence result. ReadPortalInformation ignores this result
			// when it creates the default record.
			return allSavesSuccessful;
		}
	}
}
