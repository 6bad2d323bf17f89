/*
 * Holds one employee record for scheduling: identity, portal access settings, work-duration
 * limits, related definitions, and five child lists for skills, locations, availability,
 * assignment reasons and tasks. Every property setter marks the entity dirty only when the value
 * actually changes. The IsDirty getter also folds in the dirty flags of the referenced child
 * objects. Constructors build empty lists and then call SetDefaults, which seeds one weekly
 * availability entry per weekday. FindAvailabilityDateRanges turns those entries into concrete
 * time spans for a date, joining spans that cross midnight with the neighbouring day, and
 * IsAvailable tests a requested span against them; Clone keeps the ID while CopyNew resets it to
 * 0.
 */
using System;
using System.Collections.Generic;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo
{
	public class Employee : BaseEntity
	{
		public static int MaxPictureWidth = 240;
		public static int MaxPictureHeight = 320;

		private int id;
		private string code = string.Empty;
		private string name = string.Empty;
		private bool isActive = true;
		private bool isPortalAllowed = true;
		private bool isInPortalDirectory = true;
		private string portalPassword = string.Empty;
		private string portalPasswordConfirmationToken = string.Empty;
		private DateTime portalPasswordConfirmationTokenExpirationDate = DateTime.Today;
		/// <summary>
		/// This and the other child objects (contactInfo, customInfo, gender, team, pictureInfo)
		/// are read by the IsDirty getter, which skips nulls; Clone and CopyNew call methods on
		/// them and so need them non-null.
		/// </summary>
		private Definition position;
		private decimal hourlyCost;
		private ContactInfo contactInfo;
		private CustomInfo customInfo;
		private int desiredWorkWeekDuration;
		private int maxWorkDurationPerDay;
		private int minWorkDurationPerDay;
		private int maxWorkDurationPerWeek;
		private int minWorkDurationPerWeek;
		private int maxOvertimeDurationPerDay;
		private int maxOvertimeDurationPerWeek;
		private int maxConsecutiveWorkDays;
		private bool isOvertimeExempt;
		private DateTime dateStarted = DateTime.Today;
		private DateTime dateTerminated = DateTime.Today;
		private Definition gender;
		private Definition team;
		private PictureInfo pictureInfo;
		private string notes = string.Empty;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		/// <summary>
		/// Null until set through the full constructor or the DBRowVersion setter.
		/// </summary>
		private byte[] dBRowVersion;

		/// <summary>
		/// Created in every constructor, directly or through this(). The Remove methods flag items
		/// with MarkedForDeletion instead of taking them out, so flagged items stay here.
		/// </summary>
		private List<EmployeeSkill> employeeSkills;
		private List<EmployeeLocation> employeeLocations;
		private List<AvailabilitySchedule> availabilitySchedules;
		private List<EmployeeAssignmentReason> employeeAssignmentReasons;
		private List<EmployeeTask> employeeTasks;

		/// <summary>
		/// Called by the constructors only after availabilitySchedules has been created;
		/// AddAvailability would fail on a missing list. Adds seven weekly entries in
		/// Sunday-to-Saturday order, each prepared by AvailabilitySchedule.SetDefaults for its day.
		/// </summary>
		protected override void SetDefaults()
		{
			AddAvailability(DayOfWeek.Sunday);
			AddAvailability(DayOfWeek.Monday);
			AddAvailability(DayOfWeek.Tuesday);
			AddAvailability(DayOfWeek.Wednesday);
			AddAvailability(DayOfWeek.Thursday);
			AddAvailability(DayOfWeek.Friday);
			AddAvailability(DayOfWeek.Saturday);
		}

		private void AddAvailability(DayOfWeek dayOfWeek)
		{
			AvailabilitySchedule availability = new AvailabilitySchedule();
			availability.SetDefaults(dayOfWeek);
			availabilitySchedules.Add(availability);
		}

		/// <summary>
		/// Linear scan returning the first entry whose Skill ID matches, or null when none does.
		/// Entries flagged by RemoveSkill are still in the list and still match.
		/// </summary>
		public EmployeeSkill FindEmployeeSkill(int skillDefinitionID)
		{
			foreach (EmployeeSkill employeeSkill in employeeSkills)
				if (employeeSkill.Skill.ID == skillDefinitionID)
					return employeeSkill;
			return null;
		}

		/// <summary>
		/// True exactly when FindEmployeeSkill finds an entry, including one already flagged for
		/// deletion.
		/// </summary>
		public bool PosessSkill(int skillDefinitionID)
		{
			return FindEmployeeSkill(skillDefinitionID) != null;
		}

		/// <summary>
		/// Sets MarkedForDeletion on every matching entry and leaves them all in the list; with no
		/// match nothing changes.
		/// </summary>
		public void RemoveSkill(int skillDefinitionID)
		{
			foreach (EmployeeSkill employeeSkill in employeeSkills)
				if (employeeSkill.Skill.ID == skillDefinitionID)
					employeeSkill.MarkedForDeletion = true;
		}

		/// <summary>
		/// True when any location entry, flagged or not, carries this location ID.
		/// </summary>
		public bool WorkAtLocation(int locationID)
		{
			foreach (EmployeeLocation employeeLocation in employeeLocations)
				if (employeeLocation.Location.ID == locationID)
					return true;

			return false;
		}

		/// <summary>
		/// Returns true at the first location entry whose ID appears in locationIDs; an empty
		/// locationIDs or an employee with no locations gives false.
		/// </summary>
		public bool WorkAtAnyOneLocation(List<int> locationIDs)
		{
			foreach (EmployeeLocation employeeLocation in employeeLocations)
				if (locationIDs.Contains(employeeLocation.Location.ID))
					return true;

			return false;
		}

		/// <summary>
		/// The first location entry with IsHome set wins; null when none is marked home, in which
		/// case the two properties below return an empty string.
		/// </summary>
		public Location HomeLocation
		{
			get
			{
				foreach (EmployeeLocation employeeLocation in employeeLocations)
					if (employeeLocation.IsHome)
						return employeeLocation.Location;
				return null;
			}
		}

		public string HomeLocationDescription
		{
			get
			{
				Location location = HomeLocation;
				if (location != null)
					return location.Description;
				return string.Empty;
			}
		}

		public string HomeLocationCode
		{
			get
			{
				Location location = HomeLocation;
				if (location != null)
					return location.Code;
				return string.Empty;
			}
		}

		/// <summary>
		/// Allows one level of lookup into the previous and next day; the private overload calls
		/// itself with recursion off, so it never reaches more than one day either side. The date
		/// should be a midnight value, as IsAvailable passes, because schedule times are added to
		/// it as offsets.
		/// </summary>
		public List<DateRange> FindAvailabilityDateRanges(DateTime date)
		{
			return FindAvailabilityDateRanges(date, true);
		}

		private List<DateRange> FindAvailabilityDateRanges(DateTime date, bool allowRecursion)
		{
			List<DateRange> dateRanges = new List<DateRange>();

			// Exception entries for this exact date win: when any available exception matches, the
			// weekly entries for the weekday are ignored for this date.
			if (dateRanges.Count == 0)
				foreach (AvailabilitySchedule availability in availabilitySchedules)
					if (availability.IsAvailable && availability.IsException && availability.ExceptionDate == date)
					{
						// Start and end times are offsets added to the date. If an end time lies
						// beyond one day, for example an offset of 30 hours on a Monday, the range
						// ends on the following date (Tuesday 06:00).
						TimeRange timeRange = availability.TimeRange;
						dateRanges.Add(new DateRange(date.Add(timeRange.StartTime), date.Add(timeRange.EndTime)));
					}

			// Reached with an empty list only when no exception matched. Unavailable entries, and
			// exceptions for other dates, are skipped here.
			if (dateRanges.Count == 0)
				foreach (AvailabilitySchedule availability in availabilitySchedules)
					if (availability.IsAvailable && !availability.IsException && availability.DayOfWeek == date.DayOfWeek)
					{
						TimeRange timeRange = availability.TimeRange;
						dateRanges.Add(new DateRange(date.Add(timeRange.StartTime), date.Add(timeRange.EndTime)));
					}

			// Ordered with DateRange.CompareTo; the merging below treats index 0 as the day's
			// first range and the last index as its last.
			dateRanges.Sort(DateRange.CompareTo);

			if (allowRecursion)
			{
				// The previous day is computed with recursion off, so only its own exception or
				// weekly entries count, and only its last range is used below.
				List<DateRange> dateRangesFromPreviousDay = FindAvailabilityDateRanges(date.AddDays(-1), false);
				if (dateRangesFromPreviousDay.Count > 0)
				{
					// If today's first range starts before the previous day's last range ends,
					// the two are joined: today's start is moved back to that range's start.
					// Otherwise the whole previous-day range is put in front, even when it ends
					// before this date begins.
					if (dateRanges.Count > 0 && dateRanges[0].StartDate <= dateRangesFromPreviousDay[dateRangesFromPreviousDay.Count - 1].EndDate)
						dateRanges[0].StartDate = dateRangesFromPreviousDay[dateRangesFromPreviousDay.Count - 1].StartDate;
					else
						dateRanges.Insert(0, dateRangesFromPreviousDay[dateRangesFromPreviousDay.Count - 1]);
				}
			}

			if (allowRecursion && dateRanges.Count > 0)
			{
				// The next day is consulted only when the last range ends on a later date.
				// Example: Monday's last range ends Tuesday 02:00 and Tuesday's first range runs
				// 00:00–08:00. Tuesday's range starts before 02:00, so Monday's last range is
				// stretched to end Tuesday 08:00 while keeping its own start. A range ending
				// exactly at midnight also triggers the check, since its end date is already the
				// next day.
				if (dateRanges[dateRanges.Count - 1].EndDate.Date != date)
				{
					List<DateRange> dateRangesFromNextDay = FindAvailabilityDateRanges(date.AddDays(1), false);
					if (dateRangesFromNextDay.Count > 0 && dateRangesFromNextDay[0].StartDate <= dateRanges[dateRanges.Count - 1].EndDate)
						dateRanges[dateRanges.Count - 1].EndDate = dateRangesFromNextDay[0].EndDate;
				}
			}

			return dateRanges;
		}

		/// <summary>
		/// Looks up ranges for the day the requested span starts on. Those already include a
		/// carry-over from the previous day and a join with the next, so a span crossing midnight
		/// can still fit. The result is true when any single range contains the whole span by
		/// DateRange.Contains. The loop checks every range and does not stop at the first match,
		/// and an empty list gives false.
		/// </summary>
		public bool IsAvailable(DateRange dateRange)
		{
			bool isAvailable = false;

			List<DateRange> dateRanges = FindAvailabilityDateRanges(dateRange.StartDate.Date);
			foreach (DateRange dr in dateRanges)
				isAvailable |= dr.Contains(dateRange);

			return isAvailable;
		}

		/// <summary>
		/// Membership test by assignment reason ID; entries flagged by RemoveAssignmentReason still
		/// count.
		/// </summary>
		public bool IsAssignmentReasonAllowed(int assignmentReasonID)
		{
			foreach (EmployeeAssignmentReason employeeAssignmentReasonInfo in employeeAssignmentReasons)
				if (employeeAssignmentReasonInfo.AssignmentReason.ID == assignmentReasonID)
					return true;

			return false;
		}

		/// <summary>
		/// Membership test by task ID; entries flagged by RemoveTask still count.
		/// </summary>
		public bool IsTaskAllowed(int taskID)
		{
			foreach (EmployeeTask employeeTaskInfo in employeeTasks)
				if (employeeTaskInfo.Task.ID == taskID)
					return true;

			return false;
		}

		/// <summary>
		/// Returns null whenever id is 0, as it is for a fresh instance or one made by CopyNew,
		/// even when a matching location entry exists. Otherwise it returns the first entry with
		/// this location ID.
		/// </summary>
		public EmployeeLocation FindEmployeeLocationByLocation(int locationID)
		{
			if (id != 0)
				foreach (EmployeeLocation employeeLocation in employeeLocations)
					if (employeeLocation.Location.ID == locationID)
						return employeeLocation;

			return null;
		}

		/// <summary>
		/// Flags every matching entry with MarkedForDeletion and leaves it in the list, the same
		/// way RemoveSkill does.
		/// </summary>
		public void RemoveAssignmentReason(int assignmentReasonID)
		{
			foreach (EmployeeAssignmentReason employeeAssignmentReason in employeeAssignmentReasons)
				if (employeeAssignmentReason.AssignmentReason.ID == assignmentReasonID)
					employeeAssignmentReason.MarkedForDeletion = true;
		}

		/// <summary>
		/// Flags matching task entries for deletion and leaves them in place.
		/// </summary>
		public void RemoveTask(int taskID)
		{
			foreach (EmployeeTask employeeTask in employeeTasks)
				if (employeeTask.Task.ID == taskID)
					employeeTask.MarkedForDeletion = true;
		}

		/// <summary>
		/// Flags matching location entries for deletion and leaves them in place; WorkAtLocation
		/// and HomeLocation still see them.
		/// </summary>
		public void RemoveLocation(int locationID)
		{
			foreach (EmployeeLocation employeeLocationInfo in employeeLocations)
				if (employeeLocationInfo.Location.ID == locationID)
					employeeLocationInfo.MarkedForDeletion = true;
		}

		/// <summary>
		/// Creates fresh child objects and all five lists before SetDefaults, which needs
		/// availabilitySchedules. Resetting IsDirty last clears the base flag. The getter also
		/// reads the new child objects, so the instance reads clean only if they start clean.
		/// </summary>
		public Employee()
		{
			id = 0;
			code = string.Empty;
			name = string.Empty;
			isActive = true;
			isPortalAllowed = true;
			isInPortalDirectory = true;
			portalPassword = string.Empty;
			portalPasswordConfirmationToken = string.Empty;
			portalPasswordConfirmationTokenExpirationDate = DateTime.Today;
			position = new Definition();
			hourlyCost = 0;
			contactInfo = new ContactInfo();
			customInfo = new CustomInfo();
			desiredWorkWeekDuration = 0;
			maxWorkDurationPerDay = 0;
			minWorkDurationPerDay = 0;
			maxWorkDurationPerWeek = 0;
			minWorkDurationPerWeek = 0;
			maxOvertimeDurationPerDay = 0;
			maxOvertimeDurationPerWeek = 0;
			maxConsecutiveWorkDays = 0;
			isOvertimeExempt = false;
			dateStarted = DateTime.Today;
			dateTerminated = DateTime.Today;
			gender = new Definition();
			team = new Definition();
			pictureInfo = new PictureInfo();
			notes = string.Empty;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;

			employeeSkills = new List<EmployeeSkill>();
			employeeLocations = new List<EmployeeLocation>();
			availabilitySchedules = new List<AvailabilitySchedule>();
			employeeAssignmentReasons = new List<EmployeeAssignmentReason>();
			employeeTasks = new List<EmployeeTask>();

			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Stores the given child objects by reference, not as copies. Clone and CopyNew use this
		/// constructor and then swap in copies through the setters.
		/// </summary>
		public Employee(Definition position, ContactInfo contactInfo, CustomInfo customInfo, Definition gender, Definition team, PictureInfo pictureInfo)
		{
			id = 0;
			code = string.Empty;
			name = string.Empty;
			isActive = true;
			isPortalAllowed = true;
			isInPortalDirectory = true;
			portalPassword = string.Empty;
			portalPasswordConfirmationToken = string.Empty;
			portalPasswordConfirmationTokenExpirationDate = DateTime.Today;
			this.position = position;
			hourlyCost = 0;
			this.contactInfo = contactInfo;
			this.customInfo = customInfo;
			desiredWorkWeekDuration = 0;
			maxWorkDurationPerDay = 0;
			minWorkDurationPerDay = 0;
			maxWorkDurationPerWeek = 0;
			minWorkDurationPerWeek = 0;
			maxOvertimeDurationPerDay = 0;
			maxOvertimeDurationPerWeek = 0;
			maxConsecutiveWorkDays = 0;
			isOvertimeExempt = false;
			dateStarted = DateTime.Today;
			dateTerminated = DateTime.Today;
			this.gender = gender;
			this.team = team;
			this.pictureInfo = pictureInfo;
			notes = string.Empty;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;

			employeeSkills = new List<EmployeeSkill>();
			employeeLocations = new List<EmployeeLocation>();
			availabilitySchedules = new List<AvailabilitySchedule>();
			employeeAssignmentReasons = new List<EmployeeAssignmentReason>();
			employeeTasks = new List<EmployeeTask>();

			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Chains to the default constructor, so the seven default availability entries are
		/// present. It then sets the field directly and bypasses the ID setter.
		/// </summary>
		public Employee(int id) : this()
		{
			this.id = id;
			IsDirty = false;
		}

		/// <summary>
		/// Chains to this(), so default child objects and seven default availability entries exist
		/// first. It then overwrites every scalar and child-object field directly, without the
		/// setters. The lists are not parameters: skills, locations, reasons and tasks stay empty,
		/// and availability keeps its seven defaults.
		/// </summary>
		public Employee(int id, string code, string name, bool isActive, bool isPortalAllowed, bool isInPortalDirectory, string portalPassword, string portalPasswordConfirmationToken, DateTime portalPasswordConfirmationTokenExpirationDate, Definition position, decimal hourlyCost, ContactInfo contactInfo, CustomInfo customInfo, int desiredWorkWeekDuration, int maxWorkDurationPerDay, int minWorkDurationPerDay, int maxWorkDurationPerWeek, int minWorkDurationPerWeek, int maxOvertimeDurationPerDay, int maxOvertimeDurationPerWeek, int maxConsecutiveWorkDays, bool isOvertimeExempt, DateTime dateStarted, DateTime dateTerminated, Definition gender, Definition team, PictureInfo pictureInfo, string notes, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion)
			: this()
		{
			this.id = id;
			this.code = code;
			this.name = name;
			this.isActive = isActive;
			this.isPortalAllowed = isPortalAllowed;
			this.isInPortalDirectory = isInPortalDirectory;
			this.portalPassword = portalPassword;
			this.portalPasswordConfirmationToken = portalPasswordConfirmationToken;
			this.portalPasswordConfirmationTokenExpirationDate = portalPasswordConfirmationTokenExpirationDate;
			this.position = position;
			this.hourlyCost = hourlyCost;
			this.contactInfo = contactInfo;
			this.customInfo = customInfo;
			this.desiredWorkWeekDuration = desiredWorkWeekDuration;
			this.maxWorkDurationPerDay = maxWorkDurationPerDay;
			this.minWorkDurationPerDay = minWorkDurationPerDay;
			this.maxWorkDurationPerWeek = maxWorkDurationPerWeek;
			this.minWorkDurationPerWeek = minWorkDurationPerWeek;
			this.maxOvertimeDurationPerDay = maxOvertimeDurationPerDay;
			this.maxOvertimeDurationPerWeek = maxOvertimeDurationPerWeek;
			this.maxConsecutiveWorkDays = maxConsecutiveWorkDays;
			this.isOvertimeExempt = isOvertimeExempt;
			this.dateStarted = dateStarted;
			this.dateTerminated = dateTerminated;
			this.gender = gender;
			this.team = team;
			this.pictureInfo = pictureInfo;
			this.notes = notes;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			IsDirty = false;
		}

		/// <summary>
		/// Makes a copy that keeps ID and DBRowVersion; the row-version array is shared, not
		/// copied. The new instance first receives this instance's child objects, then the setters
		/// replace them with clones, which marks it dirty. IsDirty is reset at the end.
		/// </summary>
		public Employee Clone()
		{
			Employee employee =
				new Employee
				(
					position,
					contactInfo,
					customInfo,
					gender,
					team,
					pictureInfo
				);

			employee.ID = id;
			employee.Code = code;
			employee.Name = name;
			employee.IsActive = isActive;
			employee.IsPortalAllowed = isPortalAllowed;
			employee.IsInPortalDirectory = isInPortalDirectory;
			employee.PortalPassword = portalPassword;
			employee.PortalPasswordConfirmationToken = portalPasswordConfirmationToken;
			employee.PortalPasswordConfirmationTokenExpirationDate = portalPasswordConfirmationTokenExpirationDate;
			employee.Position = position.Clone();
			employee.HourlyCost = hourlyCost;
			employee.ContactInfo = contactInfo.Clone();
			employee.CustomInfo = customInfo.Clone();
			employee.DesiredWorkWeekDuration = desiredWorkWeekDuration;
			employee.MaxWorkDurationPerDay = maxWorkDurationPerDay;
			employee.MinWorkDurationPerDay = minWorkDurationPerDay;
			employee.MaxWorkDurationPerWeek = maxWorkDurationPerWeek;
			employee.MinWorkDurationPerWeek = minWorkDurationPerWeek;
			employee.MaxOvertimeDurationPerDay = maxOvertimeDurationPerDay;
			employee.MaxOvertimeDurationPerWeek = maxOvertimeDurationPerWeek;
			employee.MaxConsecutiveWorkDays = maxConsecutiveWorkDays;
			employee.IsOvertimeExempt = isOvertimeExempt;
			employee.DateStarted = dateStarted;
			employee.DateTerminated = dateTerminated;
			employee.Gender = gender.Clone();
			employee.Team = team.Clone();
			employee.PictureInfo = pictureInfo.Clone();
			employee.Notes = notes;
			employee.DateCreated = dateCreated;
			employee.LastUpdated = lastUpdated;
			employee.DBRowVersion = dBRowVersion;

			// Each list is cleared before copying. At this point only availability holds anything,
			// namely the seven defaults from the constructor, so clearing matters there.
			employee.EmployeeSkills.Clear();
			foreach (EmployeeSkill employeeSkill in this.EmployeeSkills)
				employee.EmployeeSkills.Add(employeeSkill.Clone());

			employee.EmployeeLocations.Clear();
			foreach (EmployeeLocation employeeLocation in this.EmployeeLocations)
				employee.EmployeeLocations.Add(employeeLocation.Clone());

			employee.AvailabilitySchedules.Clear();
			foreach (AvailabilitySchedule availabilitySchedule in this.AvailabilitySchedules)
				employee.AvailabilitySchedules.Add(availabilitySchedule.Clone());

			employee.EmployeeAssignmentReasons.Clear();
			foreach (EmployeeAssignmentReason employeeAssignmentReason in this.EmployeeAssignmentReasons)
				employee.EmployeeAssignmentReasons.Add(employeeAssignmentReason.Clone());

			employee.EmployeeTasks.Clear();
			foreach (EmployeeTask employeeTask in this.EmployeeTasks)
				employee.EmployeeTasks.Add(employeeTask.Clone());

			employee.IsDirty = false;
			return employee;
		}

		/// <summary>
		/// Makes a copy with ID 0 whose list items are built with CopyNew. ContactInfo and
		/// CustomInfo also use CopyNew, while Position, Gender, Team and PictureInfo use Clone.
		/// DateCreated, LastUpdated and the DBRowVersion array reference are carried over
		/// unchanged.
		/// </summary>
		public Employee CopyNew()
		{
			Employee employee =
				new Employee
				(
					position,
					contactInfo,
					customInfo,
					gender,
					team,
					pictureInfo
				);

			employee.ID = 0;
			employee.Code = code;
			employee.Name = name;
			employee.IsActive = isActive;
			employee.IsPortalAllowed = isPortalAllowed;
			employee.IsInPortalDirectory = isInPortalDirectory;
			employee.PortalPassword = portalPassword;
			employee.PortalPasswordConfirmationToken = portalPasswordConfirmationToken;
			employee.PortalPasswordConfirmationTokenExpirationDate = portalPasswordConfirmationTokenExpirationDate;
			employee.Position = position.Clone();
			employee.HourlyCost = hourlyCost;
			employee.ContactInfo = contactInfo.CopyNew();
			employee.CustomInfo = customInfo.CopyNew();
			employee.DesiredWorkWeekDuration = desiredWorkWeekDuration;
			employee.MaxWorkDurationPerDay = maxWorkDurationPerDay;
			employee.MinWorkDurationPerDay = minWorkDurationPerDay;
			employee.MaxWorkDurationPerWeek = maxWorkDurationPerWeek;
			employee.MinWorkDurationPerWeek = minWorkDurationPerWeek;
			employee.MaxOvertimeDurationPerDay = maxOvertimeDurationPerDay;
			employee.MaxOvertimeDurationPerWeek = maxOvertimeDurationPerWeek;
			employee.MaxConsecutiveWorkDays = maxConsecutiveWorkDays;
			employee.IsOvertimeExempt = isOvertimeExempt;
			employee.DateStarted = dateStarted;
			employee.DateTerminated = dateTerminated;
			employee.Gender = gender.Clone();
			employee.Team = team.Clone();
			employee.PictureInfo = pictureInfo.Clone();
			employee.Notes = notes;
			employee.DateCreated = dateCreated;
			employee.LastUpdated = lastUpdated;
			employee.DBRowVersion = dBRowVersion;
			
			// The skill, location, reason and task lists start empty on the new instance. Only
			// availability is cleared before copying, to drop its seven defaults.
			foreach (EmployeeSkill employeeSkill in this.EmployeeSkills)
				employee.EmployeeSkills.Add(employeeSkill.CopyNew());

			foreach (EmployeeLocation employeeLocation in this.EmployeeLocations)
				employee.EmployeeLocations.Add(employeeLocation.CopyNew());

			employee.AvailabilitySchedules.Clear();
			foreach (AvailabilitySchedule availabilitySchedule in this.AvailabilitySchedules)
				employee.AvailabilitySchedules.Add(availabilitySchedule.CopyNew());

			foreach (EmployeeAssignmentReason employeeAssignmentReason in this.EmployeeAssignmentReasons)
				employee.EmployeeAssignmentReasons.Add(employeeAssignmentReason.CopyNew());

			foreach (EmployeeTask employeeTask in this.EmployeeTasks)
				employee.EmployeeTasks.Add(employeeTask.CopyNew());

			employee.IsDirty = false;
			return employee;
		}

		#region Public Properties

		/// <summary>
		/// Each setter below assigns and marks the entity dirty only when the new value differs.
		/// Strings compare by content; reference types compare with their own != operator, or by
		/// reference if they define none.
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}

			set
			{
				if (id != value)
				{
					id = value;
					IsDirty = true;
				}
			}
		}

		public string Code
		{
			get
			{
				return code;
			}

			set
			{
				if (code != value)
				{
					code = value;
					IsDirty = true;
				}
			}
		}

		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				if (name != value)
				{
					name = value;
					IsDirty = true;
				}
			}
		}

		public bool IsActive
		{
			get
			{
				return isActive;
			}

			set
			{
				if (isActive != value)
				{
					isActive = value;
					IsDirty = true;
				}
			}
		}

		public bool IsPortalAllowed
		{
			get
			{
				return isPortalAllowed;
			}

			set
			{
				if (isPortalAllowed != value)
				{
					isPortalAllowed = value;
					IsDirty = true;
				}
			}
		}

		public bool IsInPortalDirectory
		{
			get
			{
				return isInPortalDirectory;
			}

			set
			{
				if (isInPortalDirectory != value)
				{
					isInPortalDirectory = value;
					IsDirty = true;
				}
			}
		}

		public string PortalPassword
		{
			get
			{
				return portalPassword;
			}

			set
			{
				if (portalPassword != value)
				{
					portalPassword = value;
					IsDirty = true;
				}
			}
		}

		public string PortalPasswordConfirmationToken
		{
			get
			{
				return portalPasswordConfirmationToken;
			}

			set
			{
				if (portalPasswordConfirmationToken != value)
				{
					portalPasswordConfirmationToken = value;
					IsDirty = true;
				}
			}
		}

		public DateTime PortalPasswordConfirmationTokenExpirationDate
		{
			get
			{
				return portalPasswordConfirmationTokenExpirationDate;
			}

			set
			{
				if (portalPasswordConfirmationTokenExpirationDate != value)
				{
					portalPasswordConfirmationTokenExpirationDate = value;
					IsDirty = true;
				}
			}
		}

		public Definition Position
		{
			get
			{
				return position;
			}

			set
			{
				if (position != value)
				{
					position = value;
					IsDirty = true;
				}
			}
		}

		public decimal HourlyCost
		{
			get
			{
				return hourlyCost;
			}

			set
			{
				if (hourlyCost != value)
				{
					hourlyCost = value;
					IsDirty = true;
				}
			}
		}

		public ContactInfo ContactInfo
		{
			get
			{
				return contactInfo;
			}

			set
			{
				if (contactInfo != value)
				{
					contactInfo = value;
					IsDirty = true;
				}
			}
		}

		public CustomInfo CustomInfo
		{
			get
			{
				return customInfo;
			}

			set
			{
				if (customInfo != value)
				{
					customInfo = value;
					IsDirty = true;
				}
			}
		}

		public int DesiredWorkWeekDuration
		{
			get
			{
				return desiredWorkWeekDuration;
			}

			set
			{
				if (desiredWorkWeekDuration != value)
				{
					desiredWorkWeekDuration = value;
					IsDirty = true;
				}
			}
		}

		public int MaxWorkDurationPerDay
		{
			get
			{
				return maxWorkDurationPerDay;
			}

			set
			{
				if (maxWorkDurationPerDay != value)
				{
					maxWorkDurationPerDay = value;
					IsDirty = true;
				}
			}
		}

		public int MinWorkDurationPerDay
		{
			get
			{
				return minWorkDurationPerDay;
			}

			set
			{
				if (minWorkDurationPerDay != value)
				{
					minWorkDurationPerDay = value;
					IsDirty = true;
				}
			}
		}

		public int MaxWorkDurationPerWeek
		{
			get
			{
				return maxWorkDurationPerWeek;
			}

			set
			{
				if (maxWorkDurationPerWeek != value)
				{
					maxWorkDurationPerWeek = value;
					IsDirty = true;
				}
			}
		}

		public int MinWorkDurationPerWeek
		{
			get
			{
				return minWorkDurationPerWeek;
			}

			set
			{
				if (minWorkDurationPerWeek != value)
				{
					minWorkDurationPerWeek = value;
					IsDirty = true;
				}
			}
		}

		public int MaxOvertimeDurationPerDay
		{
			get
			{
				return maxOvertimeDurationPerDay;
			}

			set
			{
				if (maxOvertimeDurationPerDay != value)
				{
					maxOvertimeDurationPerDay = value;
					IsDirty = true;
				}
			}
		}

		public int MaxOvertimeDurationPerWeek
		{
			get
			{
				return maxOvertimeDurationPerWeek;
			}

			set
			{
				if (maxOvertimeDurationPerWeek != value)
				{
					maxOvertimeDurationPerWeek = value;
					IsDirty = true;
				}
			}
		}

		public int MaxConsecutiveWorkDays
		{
			get
			{
				return maxConsecutiveWorkDays;
			}

			set
			{
				if (maxConsecutiveWorkDays != value)
				{
					maxConsecutiveWorkDays = value;
					IsDirty = true;
				}
			}
		}

		public bool IsOvertimeExempt
		{
			get
			{
				return isOvertimeExempt;
			}

			set
			{
				if (isOvertimeExempt != value)
				{
					isOvertimeExempt = value;
					IsDirty = true;
				}
			}
		}

		public DateTime DateStarted
		{
			get
			{
				return dateStarted;
			}

			set
			{
				if (dateStarted != value)
				{
					dateStarted = value;
					IsDirty = true;
				}
			}
		}

		public DateTime DateTerminated
		{
			get
			{
				return dateTerminated;
			}

			set
			{
				if (dateTerminated != value)
				{
					dateTerminated = value;
					IsDirty = true;
				}
			}
		}

		public Definition Gender
		{
			get
			{
				return gender;
			}

			set
			{
				if (gender != value)
				{
					gender = value;
					IsDirty = true;
				}
			}
		}

		public Definition Team
		{
			get
			{
				return team;
			}

			set
			{
				if (team != value)
				{
					team = value;
					IsDirty = true;
				}
			}
		}

		public PictureInfo PictureInfo
		{
			get
			{
				return pictureInfo;
			}

			set
			{
				if (pictureInfo != value)
				{
					pictureInfo = value;
					IsDirty = true;
				}
			}
		}

		public string Notes
		{
			get
			{
				return notes;
			}

			set
			{
				if (notes != value)
				{
					notes = value;
					IsDirty = true;
				}
			}
		}

		public DateTime DateCreated
		{
			get
			{
				return dateCreated;
			}

			set
			{
				if (dateCreated != value)
				{
					dateCreated = value;
					IsDirty = true;
				}
			}
		}

		public DateTime LastUpdated
		{
			get
			{
				return lastUpdated;
			}

			set
			{
				if (lastUpdated != value)
				{
					lastUpdated = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Arrays compare by reference, so assigning a new array with the same bytes still marks
		/// the entity dirty.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}

			set
			{
				if (dBRowVersion != value)
				{
					dBRowVersion = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Getter only. Callers edit the list in place, and such edits do not set the dirty flag
		/// because IsDirty never inspects the lists.
		/// </summary>
		public List<EmployeeSkill> EmployeeSkills
		{
			get
			{
				return employeeSkills;
			}
		}

		public List<EmployeeLocation> EmployeeLocations
		{
			get
			{
				return employeeLocations;
			}
		}

		public List<AvailabilitySchedule> AvailabilitySchedules
		{
			get
			{
				return availabilitySchedules;
			}
		}

		public List<EmployeeAssignmentReason> EmployeeAssignmentReasons
		{
			get
			{
				return employeeAssignmentReasons;
			}
		}

		public List<EmployeeTask> EmployeeTasks
		{
			get
			{
				return employeeTasks;
			}
		}

		/// <summary>
		/// Only the getter is overridden; assigning IsDirty goes to the base class. True when the
		/// base flag is set or any non-null position, contact, custom, gender, team or picture
		/// object reports dirty; the five lists are not checked.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				isDirty |= position != null && position.IsDirty;
				isDirty |= contactInfo != null && contactInfo.IsDirty;
				isDirty |= customInfo != null && customInfo.IsDirty;
				isDirty |= gender != null && gender.IsDirty;
				isDirty |= team != null && team.IsDirty;
				isDirty |= pictureInfo != null && pictureInfo.IsDirty;

				return isDirty;
			}
		}

		#endregion

		/// <summary>
		/// Returns the name alone; a null name formats to an empty string.
		/// </summary>
		public override string ToString()
		{
			string str = string.Empty;
			str += string.Format("{0}", name);
			return str;
		}
	}
}
