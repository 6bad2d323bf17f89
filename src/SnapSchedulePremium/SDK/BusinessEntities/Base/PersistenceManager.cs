/*
 * Provides one static entry point, KillPersistenceInstances, which first asks Sql to release the
 * connection and then calls KillInstance on each persistence class it names, in a fixed order
 * grouped by entity area. The class keeps no state of its own. Only the classes listed here are
 * reached, so a new persistence class needs its own call added.
 */
using System.Windows.Forms;

using TORSATRA.Framework.SDK;

using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.FilterInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Misc;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.PatternInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ReportInfo;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
	/// <summary>
	/// This class should be used to kill any persistence class instances that have been created for the 
	/// current thread.  This would most commonly occur in a test script because the Shell project frees up
	/// any persistence singleton objects when the application closes.
	/// </summary>
	public static class PersistenceManager
	{
		/// <summary>
		/// This method will kill ALL persistence instances in the entire project.
		/// </summary>
		public static void KillPersistenceInstances()
		{
			// The connection is handled before any KillInstance call. ConnectionWrapper keeps its
			// connection and use counter per thread, and its own ReleaseConnection disposes the
			// connection only when that counter is zero or below, calling ArgumentValidation.Fail
			// otherwise.
			SqlDriver.SDK.Sql.ReleaseConnection();

			// Business-level persistence. DefinitionDataManager reads and saves through the
			// DefinitionCategory and Definition instances, so those two are dropped here together
			// with the rest.
			ContactInfoPersistence.KillInstance();
			CustomInfoPersistence.KillInstance();
			DefinitionCategoryPersistence.KillInstance();
			DefinitionPersistence.KillInstance();
			PictureInfoPersistence.KillInstance();

			// Employee persistence, including availability and time-off schedules and reasons.
			EmployeePersistence.KillInstance();
			EmployeeSkillPersistence.KillInstance();
			EmployeeTaskPersistence.KillInstance();
			EmployeeLocationPersistence.KillInstance();
			EmployeeAssignmentReasonPersistence.KillInstance();
			AvailabilitySchedulePersistence.KillInstance();
			TimeOffSchedulePersistence.KillInstance();
			TimeOffReasonPersistence.KillInstance();

			// Shift and task persistence, including premium policies, requirements, assignments
			// and open-shift bids.
			ShiftPersistence.KillInstance();
			ShiftPremiumPolicyPersistence.KillInstance();
			ShiftPremiumPolicyShiftPersistence.KillInstance();
			ShiftPremiumPolicyDatePersistence.KillInstance();
			ShiftAssignmentPersistence.KillInstance();
			ShiftRequirementPersistence.KillInstance();
			TaskPersistence.KillInstance();
			TaskAssignmentPersistence.KillInstance();
			OpenShiftAssignmentPersistence.KillInstance();
			OpenShiftAssignmentBidPersistence.KillInstance();

			// Shift patterns and team rotations, each followed by its entry class.
			ShiftPatternPersistence.KillInstance();
			ShiftPatternEntryPersistence.KillInstance();
			TeamRotationPersistence.KillInstance();
			TeamRotationEntryPersistence.KillInstance();

			// Filters and their entries.
			FilterPersistence.KillInstance();
			FilterEntryPersistence.KillInstance();

			// Business, portal, pay policy, non-working day, application user, location and to-do
			// persistence.
			BusinessInformationPersistence.KillInstance();
			PortalInformationPersistence.KillInstance();
			OvertimePayPolicyPersistence.KillInstance();
			NonWorkingDayPersistence.KillInstance();
			AppUserPersistence.KillInstance();
			AppUserLocationPersistence.KillInstance();
			AppUserRolePersistence.KillInstance();
			AppUserPreferencePersistence.KillInstance();
			AppUserPreferenceCategoryPersistence.KillInstance();
			LocationPersistence.KillInstance();
			ToDoPersistence.KillInstance();

			// Update, version and synchronization log persistence.
			DatabaseUpdateLogPersistence.KillInstance();
			SoftwareVersionHistoryPersistence.KillInstance();
			SynchronizationLogPersistence.KillInstance();
			SynchronizationLogEntryPersistence.KillInstance();

			ConfigurationPersistence.KillInstance();
			ReportTemplatePersistence.KillInstance();

			// This is the one class in the list without a Persistence suffix, and it is killed
			// last, after the configuration and report template instances.
			DatabaseUpdatedTimeLog.KillInstance();
		}
	}
}
