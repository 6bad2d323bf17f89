using System;
using System.Drawing;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// An individual Task that is assigned to shifts.
	/// Tasks are originated as part of employee demand, but are assigned to open 
	/// shifts in the opportunity phase of scheduling.
	/// </summary>
	public class Task : BaseEntity
	{
		#region Constructors

		/// <summary>
		/// Constructs a new Task.
		/// </summary>
		public Task()
		{
			// Every field is set before SetDefaults() runs so that it has a known value to work
			// from. IsDirty is reset last because property setters used along the way may have
			// raised the flag.
			id = 0;
			code = string.Empty;
			description = string.Empty;
			taskCategory = new Definition();
			windowStartTime = TimeSpan.Zero;
			windowDuration = 0;
			duration = 30;
			allowMultipleAssignments = false;
			foregroundColorValue = 0;
			backgroundColorValue = 0;
			notes = string.Empty;
			isActive = true;
			contactInfo = new ContactInfo();
			customInfo = new CustomInfo();
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			// SetDefaults() must run before the dirty reset on the next line, so a new Task starts
			// clean.
			SetDefaults();
			IsDirty = false;
		}


		/// <summary>
		/// Constructs a new Task.
		/// </summary>
		/// <param name="taskCategory">A reference to the task category.</param>
		/// <param name="contactInfo">A reference to the contact info.</param>
		/// <param name="customInfo">A reference to the custom info.</param>
		public Task(Definition taskCategory, ContactInfo contactInfo, CustomInfo customInfo)
		{
			id = 0;
			code = string.Empty;
			description = string.Empty;
			// The caller's objects are stored as given, not copied. Changes made through them are
			// seen here, and their dirty state feeds IsDirty.
			this.taskCategory = taskCategory;
			windowStartTime = TimeSpan.Zero;
			windowDuration = 0;
			duration = 30;
			allowMultipleAssignments = false;
			foregroundColorValue = 0;
			backgroundColorValue = 0;
			notes = string.Empty;
			isActive = true;
			this.contactInfo = contactInfo;
			this.customInfo = customInfo;
			dateCreated = DateTime.Now;
			lastUpdated = DateTime.Now;
			dBRowVersion = null;
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
		/// Constructs a new Task.
		/// </summary>
		/// <param name="id">The ID of the task.</param>
		public Task(int id)
			: this()
		{
			// The field is written directly so the ID setter does not mark the entity dirty.
			// IsDirty is still reset in case the chained constructor left it raised.
			this.id = id;
			IsDirty = false;
		}


		/// <summary>
		/// Constructs a new Task.
		/// </summary>
		/// <param name="id">The ID of the task.</param>
		/// <param name="code">The code of the task.</param>
		/// <param name="description">The description of the task.</param>
		/// <param name="taskCategory">The task category.</param>
		/// <param name="windowStartTime">The start time of the task window.</param>
		/// <param name="windowDuration">The duration of the task window in minutes.</param>
		/// <param name="duration">The duration of the task in minutes.</param>
		/// <param name="allowMultipleAssignments">True if multiple employees can be assigned to this task at the same time; False otherise.</param>
		/// <param name="foregroundColorValue">The forground color value of the task.</param>
		/// <param name="backgroundColorValue">The background color value of the task.</param>
		/// <param name="notes">The notes associated with this task.</param>
		/// <param name="isActive">True if this task is active; False otherwise.</param>
		/// <param name="contactInfo">The contact info of the task.</param>
		/// <param name="customInfo">The custom info of the task.</param>
		/// <param name="dateCreated">The system information indicating when this task was created.</param>
		/// <param name="lastUpdated">The system information indicating when this task was last updated.</param>
		/// <param name="dBRowVersion">The row version of the task as defined in the database (used for concurrency).</param>
		public Task
			(
				int id, string code, string description, Definition taskCategory,
				TimeSpan windowStartTime, int windowDuration, int duration,
				bool allowMultipleAssignments, int foregroundColorValue, int backgroundColorValue,
				string notes, bool isActive,
				ContactInfo contactInfo, CustomInfo customInfo,
				DateTime dateCreated, DateTime lastUpdated,
				byte[] dBRowVersion
			)
			: this()
		{
			// Chains to the parameterless constructor first. That builds throwaway category,
			// contact and custom objects and a defaults pass, which the values below then replace.
			this.id = id;
			this.code = code;
			this.description = description;
			this.taskCategory = taskCategory;
			this.windowStartTime = windowStartTime;
			this.windowDuration = windowDuration;
			this.duration = duration;
			this.allowMultipleAssignments = allowMultipleAssignments;
			this.foregroundColorValue = foregroundColorValue;
			this.backgroundColorValue = backgroundColorValue;
			this.notes = notes;
			this.isActive = isActive;
			this.contactInfo = contactInfo;
			this.customInfo = customInfo;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.dBRowVersion = dBRowVersion;
			IsDirty = false;
		}


		#endregion


		#region Methods

		/// <summary>
		/// Clones the task.
		/// </summary>
		/// <returns>The cloned task.</returns>
		public Task Clone()
		{
			// The constructor only seeds shared references. The initializer then swaps in
			// independent clones, so edits to the clone never reach this task. Replacing those
			// references raises the dirty flag, which is why the initializer ends by resetting it.
			return new Task
				(
					taskCategory, contactInfo, customInfo
				)
				{
					// IsDirty must stay last in the initializer because every setter before it may
					// raise the flag. The reset clears only this object's own flag; a child that
					// reports dirty still makes the clone dirty through the override.
					ID = id,
					Code = code,
					Description = description,
					TaskCategory = taskCategory.Clone(),
					WindowStartTime = windowStartTime,
					WindowDuration = windowDuration,
					Duration = duration,
					AllowMultipleAssignments = allowMultipleAssignments,
					ForegroundColorValue = foregroundColorValue,
					BackgroundColorValue = backgroundColorValue,
					Notes = notes,
					IsActive = isActive,
					ContactInfo = contactInfo.Clone(),
					CustomInfo = customInfo.Clone(),
					DateCreated = dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
		}


		/// <summary>
		/// Copies the task as a new task.  The new task will not exist in the data store until saved.
		/// </summary>
		/// <returns>The copied (new) task.</returns>
		public Task CopyNew()
		{
			// Same as Clone, except the ID is 0, which marks the copy as not yet stored. Contact
			// and custom info are copied as new as well. Dates and DBRowVersion are carried over
			// unchanged.
			return new Task
				(
					taskCategory, contactInfo, customInfo
				)
				{
					ID = 0,
					Code = code,
					Description = description,
					TaskCategory = taskCategory.Clone(),
					WindowStartTime = windowStartTime,
					WindowDuration = windowDuration,
					Duration = duration,
					AllowMultipleAssignments = allowMultipleAssignments,
					ForegroundColorValue = foregroundColorValue,
					BackgroundColorValue = backgroundColorValue,
					Notes = notes,
					IsActive = isActive,
					ContactInfo = contactInfo.CopyNew(),
					CustomInfo = customInfo.CopyNew(),
					DateCreated = dateCreated,
					LastUpdated = lastUpdated,
					DBRowVersion = dBRowVersion,
					IsDirty = false
				};
		}


		/// <summary>
		/// Gets the end time of the window.
		/// </summary>
		public TimeSpan WindowEndTime
		{
			get
			{
				// Adds windowDuration minutes to the start time. For example, 08:00 plus 90 gives
				// 09:30. TimeSpan does not wrap at midnight, so 23:00 plus 120 gives 1.01:00.
				return windowStartTime.Add(new TimeSpan(0, windowDuration, 0));
			}
		}


		/// <summary>
		/// Gets or sets the window duration as a time span.
		/// </summary>
		public TimeSpan WindowDurationTimeSpan
		{
			get
			{
				// The minutes-to-TimeSpan conversion is left to Formatter. Assigning through the
				// WindowDuration property keeps dirty tracking in effect.
				return Formatter.DurationToTimeSpan(windowDuration);
			}
			set
			{
				WindowDuration = Formatter.TimeSpanToDuration(value);
			}
		}

		/// <summary>
		/// Gets or sets the duration as a time span.
		/// </summary>
		public TimeSpan DurationTimeSpan
		{
			get
			{
				return Formatter.DurationToTimeSpan(duration);
			}
			set
			{
				Duration = Formatter.TimeSpanToDuration(value);
			}
		}


		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				// Goes through the packed ARGB integer. The default value 0 yields an alpha of 0,
				// meaning fully transparent black, not opaque black.
				return Color.FromArgb(backgroundColorValue);
			}
			set
			{
				BackgroundColorValue = value.ToArgb();
			}
		}

		/// <summary>
		/// Gets or sets the foreground color.
		/// </summary>
		public Color ForegroundColor
		{
			get
			{
				return Color.FromArgb(foregroundColorValue);
			}
			set
			{
				// ToArgb keeps the alpha byte, so Color values convert to the stored integer and
				// back without loss.
				ForegroundColorValue = value.ToArgb();
			}
		}

		#endregion


		#region Properties


		/// <summary>
		/// Gets or sets the ID.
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

		/// <summary>
		/// Gets or sets the code.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if (description != value)
				{
					description = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the task category.
		/// </summary>
		public Definition TaskCategory
		{
			get
			{
				return taskCategory;
			}
			set
			{
				if (taskCategory != value)
				{
					taskCategory = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the window start time.
		/// </summary>
		public TimeSpan WindowStartTime
		{
			get
			{
				return windowStartTime;
			}
			set
			{
				if (windowStartTime != value)
				{
					windowStartTime = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the window duration in minutes.
		/// </summary>
		public int WindowDuration
		{
			get
			{
				return windowDuration;
			}
			set
			{
				if (windowDuration != value)
				{
					windowDuration = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the task duration in minutes.
		/// </summary>
		public int Duration
		{
			get
			{
				return duration;
			}
			set
			{
				if (duration != value)
				{
					duration = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating whether or not multiple assignments of this task
		/// can exist at the same time.  If True, multiple employees can perform the same 
		/// task at the same time.  If False, only one employee can perform the task at 
		/// any one time.
		/// </summary>
		public bool AllowMultipleAssignments
		{
			get
			{
				return allowMultipleAssignments;
			}
			set
			{
				if (allowMultipleAssignments != value)
				{
					allowMultipleAssignments = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color value.
		/// </summary>
		public int ForegroundColorValue
		{
			get
			{
				return foregroundColorValue;
			}
			set
			{
				if (foregroundColorValue != value)
				{
					foregroundColorValue = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color value.
		/// </summary>
		public int BackgroundColorValue
		{
			get
			{
				return backgroundColorValue;
			}
			set
			{
				if (backgroundColorValue != value)
				{
					backgroundColorValue = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the notes associated with this task.
		/// </summary>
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

		/// <summary>
		/// Gets or sets a flag indicating whether or not this task is active.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the contact information for this task.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the custom information for this task.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the date this task was created.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the last date this task was updated.
		/// </summary>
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
		/// Gets or sets the database row version for the task.
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				// Arrays compare by reference here. A new array with the same bytes still counts
				// as a change and marks the task dirty.
				if (dBRowVersion != value)
				{
					dBRowVersion = value;
					IsDirty = true;
				}
			}
		}
		#endregion


		#region overrides
		/// <summary>
		/// Determines whether or not the entity is dirty.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				// The task reports dirty if its own flag is set or any child object reports dirty.
				// A null child counts as clean. Resetting IsDirty clears only the task's own flag,
				// not the children's.
				bool isDirty = base.IsDirty;
				isDirty |= taskCategory != null && taskCategory.IsDirty;
				isDirty |= contactInfo != null && contactInfo.IsDirty;
				isDirty |= customInfo != null && customInfo.IsDirty;
				return isDirty;
			}
		}

	
		/// <summary>
		/// Default ToString() method.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string represent = string.Empty;
			// A null description formats as an empty string, not as an exception.
			represent += string.Format("{0}", description);
			return represent;
		}
		#endregion


		#region Private Members

		private int id;
		private string code = string.Empty;
		private string description = string.Empty;
		private Definition taskCategory;
		private TimeSpan windowStartTime = TimeSpan.Zero;
		private int windowDuration;
		private int duration = 30;
		private bool allowMultipleAssignments;
		private int foregroundColorValue;
		private int backgroundColorValue;
		private string notes = string.Empty;
		private bool isActive = true;
		private ContactInfo contactInfo;
		private CustomInfo customInfo;
		private DateTime dateCreated = DateTime.Now;
		private DateTime lastUpdated = DateTime.Now;
		private byte[] dBRowVersion;

		#endregion
	}
}
