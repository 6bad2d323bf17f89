CREATE TABLE [ActivityLogEntry] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ActivityValue] int NOT NULL,
    [AppUserID] int NOT NULL,
    [MachineName] nvarchar(25) NULL,
    [EntityIdentifier] int NOT NULL,
    [EntityName] nvarchar(50) NULL,
    [Description] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [AppUser] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsActive] bit NOT NULL,
    [UseWindowsAuthentication] bit NOT NULL,
    [AppUserRoleID] int NOT NULL,
    [EmployeeID] int NULL,
    [Name] nvarchar(60) NOT NULL,
    [Password] nvarchar(60) NOT NULL,
    [ContactInfoID] int NOT NULL,
    [Notes] ntext NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [AppUserLocation] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppUserID] int NOT NULL,
    [LocationID] int NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [AppUserLogin] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsLoggedIn] bit NOT NULL,
    [AppUserID] int NOT NULL,
    [MachineName] nvarchar(60) NULL,
    [MachineHash] nvarchar(128) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [AppUserPreference] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppUserPreferenceCategoryID] int NOT NULL,
    [Description] nvarchar(60) NULL,
    [ShortDescription] nvarchar(12) NULL,
    [Value1] ntext NULL,
    [Value2] nvarchar(60) NULL,
    [Value3] nvarchar(60) NULL,
    [Value4] nvarchar(60) NULL,
    [AppUserID] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [AppUserPreferenceCategory] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Category] nvarchar(40) NOT NULL,
    [Description] nvarchar(50) NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [AppUserRole] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Description] nvarchar(50) NULL,
    [Privileges1] int NOT NULL,
    [Privileges2] int NOT NULL,
    [Privileges3] int NOT NULL,
    [Privileges4] int NOT NULL,
    [Privileges5] int NOT NULL,
    [Notes] ntext NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [AvailabilitySchedule] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeID] int NOT NULL,
    [ExceptionDate] datetime NULL,
    [DayValue] int NULL,
    [StartTime] datetime NULL,
    [EndTime] datetime NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [BusinessInformation] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(60) NOT NULL,
    [ContactInfoID] int NOT NULL,
    [OvertimePayPolicyID] int NULL,
    [FederalTaxIDNumber] nvarchar(15) NULL,
    [WorkWeekStartDay] int NOT NULL,
    [CalendarWeekStartDay] int NOT NULL,
    [VisibleDayMask] int NOT NULL,
    [MinimumRestDuration] int NOT NULL,
    [NotesColorValue] int NULL,
    [ShiftRequirementSkillCalculationMethodValue] int NOT NULL,
    [ScheduleValidationOptionsXML] ntext NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Configuration] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [LastEmployeeCode] nvarchar(20) NOT NULL,
    [FromName] nvarchar(50) NULL,
    [FromEmailAddress] nvarchar(80) NULL,
    [SmtpHost] nvarchar(80) NULL,
    [SmtpPort] int NOT NULL,
    [SmtpUseCredentials] bit NOT NULL,
    [SmtpUseSsl] bit NOT NULL,
    [SmtpUserName] nvarchar(50) NULL,
    [SmtpPassword] nvarchar(50) NULL,
    [EmailScheduleTemplate_DefID] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ContactInfo] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [LastName] nvarchar(35) NOT NULL,
    [FirstName] nvarchar(25) NOT NULL,
    [MiddleName] nvarchar(25) NULL,
    [Salutation] nvarchar(10) NULL,
    [NameSuffix] nvarchar(10) NULL,
    [BusinessName] nvarchar(60) NULL,
    [Address] nvarchar(128) NULL,
    [City] nvarchar(30) NULL,
    [State] nvarchar(20) NULL,
    [PostalCode] nvarchar(15) NULL,
    [CountryCode] nvarchar(3) NULL,
    [MailingAddress] nvarchar(256) NULL,
    [HomePhone] nvarchar(20) NULL,
    [WorkPhone] nvarchar(20) NULL,
    [MobilePhone] nvarchar(20) NULL,
    [OtherPhone] nvarchar(20) NULL,
    [Fax] nvarchar(20) NULL,
    [EmailAddress] nvarchar(256) NULL,
    [Website] nvarchar(256) NULL,
    [DoNotFax] bit NOT NULL,
    [DoNotPhone] bit NOT NULL,
    [DoNotEmail] bit NOT NULL,
    [DoNotBulkEmail] bit NOT NULL,
    [DoNotPostalMail] bit NOT NULL,
    [DoNotBulkPostalMail] bit NOT NULL,
    [CommunicationType_DefID] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [CustomInfo] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CustomText1] nvarchar(256) NULL,
    [CustomText2] nvarchar(256) NULL,
    [CustomText3] nvarchar(256) NULL,
    [CustomText4] nvarchar(256) NULL,
    [CustomText5] nvarchar(256) NULL,
    [CustomText6] nvarchar(256) NULL,
    [CustomText7] nvarchar(256) NULL,
    [CustomText8] nvarchar(256) NULL,
    [CustomText9] nvarchar(256) NULL,
    [CustomText10] nvarchar(256) NULL,
    [CustomDate1] datetime NULL,
    [CustomDate2] datetime NULL,
    [CustomDate3] datetime NULL,
    [CustomDate4] datetime NULL,
    [CustomDate5] datetime NULL,
    [CustomNumber1] float NULL,
    [CustomNumber2] float NULL,
    [CustomNumber3] float NULL,
    [CustomNumber4] float NULL,
    [CustomNumber5] float NULL,
    [CustomCheckBox1] bit NOT NULL,
    [CustomCheckBox2] bit NOT NULL,
    [CustomCheckBox3] bit NOT NULL,
    [CustomCheckBox4] bit NOT NULL,
    [CustomCheckBox5] bit NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [DatabaseUpdateLog] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TableName] nvarchar(128) NOT NULL,
    [PrimaryKey] int NOT NULL,
    [DateUpdated] datetime NOT NULL,
    [IsDeleteAction] bit NOT NULL,
    [OldRecordData] nvarchar(max) NULL,
    [NewRecordData] nvarchar(max) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Definition] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DefinitionCategoryID] int NOT NULL,
    [IsActive] bit NOT NULL,
    [DisplayOrder] int NOT NULL,
    [Description] nvarchar(60) NULL,
    [ShortDescription] nvarchar(12) NULL,
    [Value1] ntext NULL,
    [Value2] nvarchar(60) NULL,
    [Value3] nvarchar(60) NULL,
    [Value4] nvarchar(60) NULL,
    [ColorValue] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [DefinitionCategory] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Category] nvarchar(40) NOT NULL,
    [CategoryType] nvarchar(1) NOT NULL,
    [Description] nvarchar(50) NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Employee] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(20) NULL,
    [Name] nvarchar(60) NOT NULL,
    [IsActive] bit NOT NULL,
    [IsPortalAllowed] bit NOT NULL,
    [IsInPortalDirectory] bit NOT NULL,
    [PortalPassword] nvarchar(250) NULL,
    [PortalPasswordConfirmationToken] nvarchar(250) NULL,
    [PortalPasswordConfirmationTokenExpirationDate] datetime NULL,
    [Position_DefID] int NULL,
    [HourlyCost] money NOT NULL,
    [ContactInfoID] int NULL,
    [CustomInfoID] int NULL,
    [DesiredWorkWeekDuration] int NULL,
    [MaxWorkDurationPerDay] int NOT NULL,
    [MinWorkDurationPerDay] int NOT NULL,
    [MaxWorkDurationPerWeek] int NOT NULL,
    [MinWorkDurationPerWeek] int NOT NULL,
    [MaxOvertimeDurationPerDay] int NOT NULL,
    [MaxOvertimeDurationPerWeek] int NOT NULL,
    [MaxConsecutiveWorkDays] int NOT NULL,
    [IsOvertimeExempt] bit NOT NULL,
    [DateStarted] datetime NULL,
    [DateTerminated] datetime NULL,
    [Gender_DefID] int NULL,
    [Team_DefID] int NULL,
    [PictureInfoID] int NULL,
    [Notes] nvarchar(1024) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [EmployeeAssignmentReason] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeID] int NOT NULL,
    [AssignmentReason_DefID] int NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [EmployeeLocation] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeID] int NOT NULL,
    [LocationID] int NOT NULL,
    [IsHome] bit NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [EmployeeSkill] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeID] int NOT NULL,
    [Skill_DefID] int NOT NULL,
    [AcquisitionDate] datetime NULL,
    [ExpirationDate] datetime NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [EmployeeTask] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeID] int NOT NULL,
    [TaskID] int NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Filter] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(60) NULL,
    [FilterType_DefID] int NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [FilterEntry] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FilterID] int NOT NULL,
    [ShiftID] int NULL,
    [ShiftLocationID] int NULL,
    [ShiftCategory_DefID] int NULL,
    [ApplyShiftIsActive] bit NOT NULL,
    [ShiftIsActive] bit NOT NULL,
    [EmployeeID] int NULL,
    [Position_DefID] int NULL,
    [Team_DefID] int NULL,
    [EmployeeLocationID] int NULL,
    [EmployeeHomeLocationID] int NULL,
    [Skill_DefID] int NULL,
    [ApplyEmployeeIsActive] bit NOT NULL,
    [EmployeeIsActive] bit NOT NULL,
    [TaskID] int NULL,
    [TaskCategory_DefID] int NULL,
    [ApplyTaskIsActive] bit NOT NULL,
    [TaskIsActive] bit NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Location] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsActive] bit NOT NULL,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(60) NULL,
    [IPAddresses] nvarchar(256) NULL,
    [GeoFenceLatitude] float NOT NULL,
    [GeoFenceLongitude] float NOT NULL,
    [GeoFenceRadius] float NOT NULL,
    [ContactInfoID] int NOT NULL,
    [CustomInfoID] int NULL,
    [Notes] nvarchar(1024) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [NonWorkingDay] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [BusinessInformationID] int NOT NULL,
    [Description] nvarchar(30) NULL,
    [Date] datetime NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [OpenShiftAssignment] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsActive] bit NOT NULL,
    [ShiftID] int NOT NULL,
    [Position_DefID] int NOT NULL,
    [Skill_DefID] int NULL,
    [AssignmentReason_DefID] int NULL,
    [RequiredCount] float NOT NULL,
    [Date] datetime NOT NULL,
    [IsOnCall] bit NOT NULL,
    [IsShiftAdjusted] bit NOT NULL,
    [AdjustedStartTime] datetime NULL,
    [AdjustedDuration] int NULL,
    [AdjustedUnpaidDuration] int NULL,
    [Notes] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [OpenShiftAssignmentBid] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [OpenShiftAssignmentID] int NOT NULL,
    [StatusValue] int NOT NULL,
    [EmployeeID] int NOT NULL,
    [DateOffset] int NULL,
    [Notes] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [OvertimePayPolicy] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(60) NULL,
    [DailyDurationBeforeOvertime1] int NOT NULL,
    [DailyDurationBeforeOvertime2] int NOT NULL,
    [DailyDurationBeforeOvertime3] int NOT NULL,
    [DailyOvertimePayMultiplier1] float NOT NULL,
    [DailyOvertimePayMultiplier2] float NOT NULL,
    [DailyOvertimePayMultiplier3] float NOT NULL,
    [OvertimeResetFrequency] int NOT NULL,
    [ReferenceOvertimePeriodStartDate] datetime NULL,
    [PeriodDurationBeforeOvertime1] int NOT NULL,
    [PeriodDurationBeforeOvertime2] int NOT NULL,
    [PeriodDurationBeforeOvertime3] int NOT NULL,
    [PeriodOvertimePayMultiplier1] float NOT NULL,
    [PeriodOvertimePayMultiplier2] float NOT NULL,
    [PeriodOvertimePayMultiplier3] float NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [PictureInfo] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Picture] image NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [PortalInformation] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CompanyCode] nvarchar(60) NULL,
    [CompanyResource] nvarchar(60) NULL,
    [CompanyPassword] nvarchar(60) NULL,
    [AllowScheduleView] bit NOT NULL,
    [AllowEmployeeDirectoryView] bit NOT NULL,
    [AllowOpenShiftRequest] bit NOT NULL,
    [AllowShiftTrade] bit NOT NULL,
    [AllowTimeOffRequest] bit NOT NULL,
    [AllowPunchRequest] bit NOT NULL,
    [AllowTimeCard] bit NOT NULL,
    [AllowUpdateAvailability] bit NOT NULL,
    [AllowUpdateEmployee] bit NOT NULL,
    [AllowChangePassword] bit NOT NULL,
    [AllowSeeShiftNotes] bit NOT NULL,
    [AllowSeeShiftAssignmentNotes] bit NOT NULL,
    [AllowSeeTimeOffScheduleNotes] bit NOT NULL,
    [AllowSeeTimeOffRequestNotes] bit NOT NULL,
    [ScheduleViewPeriodLookAhead] int NOT NULL,
    [ScheduleViewPeriodLookBack] int NOT NULL,
    [ScheduleViewCoworkerMask] int NOT NULL,
    [ShiftAssignmentViewCoworkerMask] int NOT NULL,
    [TimeOffScheduleViewCoworkerMask] int NOT NULL,
    [TimeOffRequestViewCoworkerMask] int NOT NULL,
    [TimeOffRequestPeriodLookAhead] int NOT NULL,
    [TimeOffRequestPeriodLookBack] int NOT NULL,
    [TimeOffRequestNotifyAppUser] bit NOT NULL,
    [OpenShiftRequestPeriodLookAhead] int NOT NULL,
    [OpenShiftRequestPeriodLookBack] int NOT NULL,
    [OpenShiftAutomaticApproval] bit NOT NULL,
    [OpenShiftBidNotifyAppUser] bit NOT NULL,
    [OpenShiftNotifyEmployee] bit NOT NULL,
    [ShiftTradePeriodLookAhead] int NOT NULL,
    [ShiftTradePeriodLookBack] int NOT NULL,
    [MinShiftTradeExpirationDuration] int NOT NULL,
    [ShiftTradeRequireApproval] bit NOT NULL,
    [ShiftTradeQualifiedCoworkerMask] int NOT NULL,
    [ShiftTradeAcceptNotifyAppUser] bit NOT NULL,
    [MaxEarlyPunchInDuration] int NOT NULL,
    [MaxLatePunchInDuration] int NOT NULL,
    [MaxEarlyPunchOutDuration] int NOT NULL,
    [MaxLatePunchOutDuration] int NOT NULL,
    [ClampEarlyPunchInToShiftStartTime] bit NOT NULL,
    [ClampLatePunchOutToShiftEndTime] bit NOT NULL,
    [LimitPunchToLocationIPAddress] bit NOT NULL,
    [LimitPunchToLocationGeoFence] bit NOT NULL,
    [PunchNotifyAppUser] bit NOT NULL,
    [NotifyEmployeeViaEmail] bit NOT NULL,
    [NotifyEmployeeViaInApp] bit NOT NULL,
    [NotifyEmployeeViaSMS] bit NOT NULL,
    [NotifyAppUserViaEmail] bit NOT NULL,
    [NotifyAppUserViaInApp] bit NOT NULL,
    [NotifyAppUserViaSMS] bit NOT NULL,
    [RecordScheduleUpdates] bit NOT NULL,
    [ScheduleUpdatePeriodLookAhead] int NOT NULL,
    [ScheduleUpdatePeriodLookBack] int NOT NULL,
    [AvailabilityPeriodLookAhead] int NOT NULL,
    [AvailabilityPeriodLookBack] int NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Punch] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ShiftID] int NOT NULL,
    [EmployeeID] int NOT NULL,
    [SnapshotAssignmentDate] datetime NOT NULL,
    [SnapshotAssignmentStartTime] datetime NULL,
    [SnapshotAssignmentDuration] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [PunchEntry] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PunchID] int NOT NULL,
    [PunchTypeValue] int NOT NULL,
    [PunchDate] datetime NULL,
    [DeviceIdentifier] nvarchar(20) NULL,
    [DeviceLatitude] float NULL,
    [DeviceLongitude] float NULL,
    [PunchReason_DefID] int NULL,
    [Notes] nvarchar(80) NULL,
    [IsAdjusted] bit NOT NULL,
    [DateOffset] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ReportShiftCoverageByPosition] (
    [ID] int NOT NULL,
    [ShiftLocationID] int NULL,
    [ShiftLocationCode] nvarchar(20) NULL,
    [ShiftLocation] nvarchar(60) NULL,
    [Date] datetime NOT NULL,
    [DayOfWeek] nvarchar(20) NULL,
    [ShiftCode] nvarchar(20) NULL,
    [ShiftDescription] nvarchar(60) NULL,
    [DefaultShiftStartTime] datetime NULL,
    [DefaultShiftEndTime] datetime NOT NULL,
    [PositionID] int NULL,
    [PositionDescription] nvarchar(60) NULL,
    [PositionDisplayOrder] int NULL,
    [ShiftCategoryID] int NULL,
    [ShiftCategory] nvarchar(60) NULL,
    [RequiredCount] float NULL,
    [AssignedCount] float NULL,
    [OnCallCount] float NULL
)
GO
CREATE TABLE [ReportTemplate] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(50) NOT NULL,
    [Description] nvarchar(80) NOT NULL,
    [TemplateType_DefID] int NOT NULL,
    [IsActive] bit NOT NULL,
    [IsDefault] bit NOT NULL,
    [FileData] ntext NULL,
    [DefaultFileData] ntext NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Shift] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(60) NULL,
    [LocationID] int NOT NULL,
    [ShiftCategory_DefID] int NULL,
    [StartTime] datetime NULL,
    [Duration] int NULL,
    [ApplicableDayMask] int NOT NULL,
    [ApplicableStartDate] datetime NULL,
    [ApplicableEndDate] datetime NULL,
    [UnpaidDuration] int NULL,
    [ShortcutKey] nvarchar(1) NULL,
    [ForegroundColorValue] int NULL,
    [BackgroundColorValue] int NULL,
    [Notes] nvarchar(1024) NULL,
    [AssociationDateOffset] int NULL,
    [IsActive] bit NOT NULL,
    [IPAddresses] nvarchar(256) NULL,
    [GeoFenceLatitude] float NOT NULL,
    [GeoFenceLongitude] float NOT NULL,
    [GeoFenceRadius] float NOT NULL,
    [ContactInfoID] int NULL,
    [CustomInfoID] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ShiftAssignment] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ShiftID] int NOT NULL,
    [EmployeeID] int NOT NULL,
    [Date] datetime NOT NULL,
    [IsOnCall] bit NOT NULL,
    [AssignmentReason_DefID] int NULL,
    [Skill_DefID] int NULL,
    [IsShiftAdjusted] bit NOT NULL,
    [AdjustedStartTime] datetime NULL,
    [AdjustedDuration] int NULL,
    [AdjustedUnpaidDuration] int NULL,
    [Notes] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ShiftAssignmentSummary] (
    [Date] datetime NOT NULL,
    [ShiftID] int NOT NULL,
    [ID] int NOT NULL,
    [Definition_DefID] int NULL,
    [TotalCount] int NULL,
    [TotalDuration] int NULL
)
GO
CREATE TABLE [ShiftPattern] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Description] nvarchar(60) NOT NULL,
    [DayCount] int NOT NULL,
    [PatternCount] int NOT NULL,
    [Notes] nvarchar(1024) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ShiftPatternEntry] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ShiftPatternID] int NOT NULL,
    [PatternNumber] int NOT NULL,
    [DayNumber] int NOT NULL,
    [ShiftID] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ShiftPremiumPolicy] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(60) NULL,
    [IsShiftRate] bit NOT NULL,
    [ShiftRate] money NOT NULL,
    [IsHourlyRate] bit NOT NULL,
    [HourlyRate] money NOT NULL,
    [IsRateMulitiplier] bit NOT NULL,
    [RateMultiplier] float NOT NULL,
    [ApplicableDayMask] int NOT NULL,
    [ApplicableStartTime] datetime NULL,
    [ApplicableDuration] int NOT NULL,
    [IncludeOvertimeExempt] bit NOT NULL,
    [IncludeInOvertimeCalculation] bit NOT NULL,
    [IsOnCallShiftRate] bit NOT NULL,
    [OnCallShiftRate] money NOT NULL,
    [IsOnCallHourlyRate] bit NOT NULL,
    [OnCallHourlyRate] money NOT NULL,
    [IsOnCallRateMulitiplier] bit NOT NULL,
    [OnCallRateMultiplier] float NOT NULL,
    [IncludeOnCallInOvertimeCalculation] bit NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ShiftPremiumPolicyDate] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ShiftPremiumPolicyID] int NOT NULL,
    [Date] datetime NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ShiftPremiumPolicyShift] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ShiftPremiumPolicyID] int NOT NULL,
    [ShiftID] int NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ShiftRequirement] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ShiftID] int NOT NULL,
    [Position_DefID] int NULL,
    [Skill_DefID] int NULL,
    [AssignmentReason_DefID] int NULL,
    [Date] datetime NOT NULL,
    [RequiredCount] float NOT NULL,
    [Notes] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [SoftwareVersionHistory] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Version] nvarchar(12) NOT NULL,
    [Description] nvarchar(255) NOT NULL,
    [ReleaseDate] datetime NOT NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [SynchronizationLog] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Description] nvarchar(80) NOT NULL,
    [CPUIdHash] nvarchar(80) NOT NULL,
    [AutoSynchMinutes] int NOT NULL,
    [ExternalSourceType_DefID] int NOT NULL,
    [ExternalOptions] ntext NULL,
    [LastSynchronized] datetime NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [SynchronizationLogEntry] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SynchronizationLogID] int NOT NULL,
    [SynchronizationEntityType_DefID] int NOT NULL,
    [SynchronizationAction_DefID] int NOT NULL,
    [LocalKey] int NULL,
    [LocalDescription] nvarchar(60) NULL,
    [LocalLastUpdatedTicks] bigint NULL,
    [RemoteKey] int NULL,
    [RemoteGuid] nvarchar(256) NULL,
    [RemoteDescription] nvarchar(60) NULL,
    [RemoteLastUpdatedTicks] bigint NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [Task] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(60) NULL,
    [TaskCategory_DefID] int NULL,
    [WindowStartTime] datetime NULL,
    [WindowDuration] int NULL,
    [Duration] int NOT NULL,
    [AllowMultipleAssignments] bit NOT NULL,
    [ForegroundColorValue] int NULL,
    [BackgroundColorValue] int NULL,
    [Notes] nvarchar(1024) NULL,
    [IsActive] bit NOT NULL,
    [ContactInfoID] int NULL,
    [CustomInfoID] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [TaskAssignment] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ShiftAssignmentID] int NOT NULL,
    [TaskID] int NULL,
    [StartTime] datetime NULL,
    [Duration] int NULL,
    [DateOffset] int NULL,
    [Notes] nvarchar(128) NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [TeamRotation] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Description] nvarchar(60) NOT NULL,
    [ShiftPatternID] int NOT NULL,
    [WeekStartDay] int NOT NULL,
    [RotationCount] int NOT NULL,
    [Notes] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [TeamRotationEntry] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TeamRotationID] int NOT NULL,
    [Team_DefID] int NOT NULL,
    [RotationNumber] int NULL,
    [PatternNumber] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [TimeOffReason] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(60) NULL,
    [IsActive] bit NOT NULL,
    [DisplayOrder] int NOT NULL,
    [IsPaid] bit NOT NULL,
    [AllDayDuration] int NOT NULL,
    [ForegroundColorValue] int NULL,
    [BackgroundColorValue] int NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [TimeOffRequest] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeID] int NOT NULL,
    [StatusValue] int NOT NULL,
    [Date] datetime NOT NULL,
    [StartTime] datetime NULL,
    [TimeOffReasonID] int NOT NULL,
    [Duration] int NOT NULL,
    [Notes] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [TimeOffSchedule] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeID] int NOT NULL,
    [Date] datetime NOT NULL,
    [StartTime] datetime NULL,
    [TimeOffReasonID] int NOT NULL,
    [Duration] int NOT NULL,
    [Notes] nvarchar(256) NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
CREATE TABLE [ToDo] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ToDoType_DefID] int NULL,
    [ToDoStatus_DefID] int NULL,
    [EmployeeID] int NULL,
    [Description] nvarchar(60) NULL,
    [Notes] nvarchar(1024) NULL,
    [DateDue] datetime NULL,
    [IsActive] bit NOT NULL,
    [DateCompleted] datetime NULL,
    [DateCreated] datetime NOT NULL DEFAULT getdate(),
    [LastUpdated] datetime NULL,
    [DBRowVersion] rowversion NOT NULL
)
GO
INSERT INTO [SoftwareVersionHistory] ([Version], [Description], [ReleaseDate]) VALUES (N'5.903', N'Version 5.903', getdate())
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'None', N'S', N'None')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'AssignmentReason', N'S', N'AssignmentReason')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'Position', N'S', N'Position')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'Skill', N'S', N'Skill')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ListGridView', N'S', N'ListGridView')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ToDoType', N'S', N'ToDoType')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ToDoStatus', N'S', N'ToDoStatus')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ShiftCategory', N'S', N'ShiftCategory')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'TaskCategory', N'S', N'TaskCategory')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'Team', N'S', N'Team')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'PunchReason', N'S', N'PunchReason')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ValueFormat', N'S', N'ValueFormat')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ComputedFunction', N'S', N'ComputedFunction')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'AggregateVariable', N'S', N'AggregateVariable')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'Gender', N'S', N'Gender')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'TemplateType', N'S', N'TemplateType')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ExternalSourceType', N'S', N'ExternalSourceType')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'SynchronizationEntityType', N'S', N'SynchronizationEntityType')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'SynchronizationAction', N'S', N'SynchronizationAction')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'CommunicationType', N'S', N'CommunicationType')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'FilterType', N'S', N'FilterType')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'EmailTemplate', N'S', N'EmailTemplate')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'EmployeeCustomFieldTitle', N'S', N'EmployeeCustomFieldTitle')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'ShiftCustomFieldTitle', N'S', N'ShiftCustomFieldTitle')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'TaskCustomFieldTitle', N'S', N'TaskCustomFieldTitle')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'LocationCustomFieldTitle', N'S', N'LocationCustomFieldTitle')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'EmployeeCommunicationCustomFieldTitle', N'S', N'EmployeeCommunicationCustomFieldTitle')
GO
INSERT INTO [DefinitionCategory] ([Category], [CategoryType], [Description]) VALUES (N'TokenReplacement', N'S', N'TokenReplacement')
GO