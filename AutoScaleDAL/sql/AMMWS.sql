-- AMMWS: the objects of the program's local production database that the data access (003)
-- and the program use. Run once on SQL Server 2012 or later, on a new database:
--     sqlcmd -S .\SQLEXPRESS -E -i AMMWS.sql
-- The collation must be case-insensitive (the code writes [Guid] and [GUID], sn and SN alike).
--
-- Not created here (they live on other servers or databases and are only named by the code):
--   linked server Tanks  -> LineInventory (t_BAS_MaterialBarcode, t_BAS_BucketStock,
--                           t_BAS_BucketStockAdjustment, t_BAS_Buckets, t_BAS_Parts,
--                           t_BAS_MachineChannels, t_BAS_MachineChannelsTemp)
--   linked server Tanks2 -> the central AMMWS (t_BAS_BasicDataChange, t_BAS_Parts, t_BAS_Buckets)
--   linked server MES    -> PY_SFIS (t_SYS_ZAlarmLog); database PMS (t_SYS_ZAlarmLog)
--   the language database named by the LanguageDB setting (t_SYS_MultiLanguageWords)

IF DB_ID(N'AMMWS') IS NULL CREATE DATABASE [AMMWS] COLLATE Chinese_PRC_CI_AS;
GO
USE [AMMWS];
GO

-- Master data ---------------------------------------------------------------------------------
CREATE TABLE dbo.t_BAS_BasicDataChange (
    id int IDENTITY(1,1) PRIMARY KEY,
    DataChangeGUID varchar(32) NOT NULL DEFAULT ('')
);
CREATE TABLE dbo.t_BAS_Parts (
    id int IDENTITY(1,1) PRIMARY KEY,
    PartNo nvarchar(50) NOT NULL UNIQUE,
    PartName nvarchar(100) NULL,
    PartClass nvarchar(50) NULL,
    Units nvarchar(20) NULL,
    UnitBagWeight decimal(18,3) NULL,
    UnitBarcodeWeight decimal(18,3) NULL,
    BarcodeFormat nvarchar(100) NULL,
    UsefulLife int NULL,
    Notes nvarchar(200) NULL,
    ValidFlag bit NOT NULL DEFAULT (1),
    SafeStock decimal(18,3) NULL,
    Creator nvarchar(50) NULL,
    Editor nvarchar(50) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate()),
    EditTime datetime NULL
);
CREATE TABLE dbo.t_BAS_Buckets (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(10) NULL,
    AreaNo int NOT NULL,
    BucketGroup nvarchar(50) NULL,
    BucketNo nvarchar(50) NOT NULL,
    PlcBucketNo int NOT NULL DEFAULT (0),
    MaterialNo nvarchar(50) NULL,
    EditTime datetime NULL,
    MaterialEditTime datetime NULL,
    SharedPipeline bit NOT NULL DEFAULT (0),
    BucketChannel nvarchar(50) NULL,
    CONSTRAINT UQ_t_BAS_Buckets UNIQUE (AreaNo, BucketNo)
);
CREATE TABLE dbo.t_BAS_MachineChannels (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(10) NULL,
    MachineID int NOT NULL,
    ChannelType int NOT NULL,
    ChannelNo int NOT NULL,
    BucketID int NOT NULL DEFAULT (0),
    EditTime datetime NULL,
    SmallFlag bit NOT NULL DEFAULT (0),
    IsEnabled bit NOT NULL DEFAULT (1)
);
CREATE TABLE dbo.t_BAS_MachineChannelsTemp (
    ChannelType int NOT NULL,
    ChannelNo int NOT NULL
);
CREATE TABLE dbo.t_BAS_MachineParameter (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(10) NULL,
    MachineID int NOT NULL DEFAULT (1),
    ScaleNo nvarchar(20) NOT NULL,
    Speed1 decimal(18,3) NULL,
    Speed2 decimal(18,3) NULL,
    DropDiff decimal(18,3) NULL,
    Tolerance decimal(18,3) NULL,
    Inch decimal(18,3) NULL
);
CREATE TABLE dbo.t_BAS_Groups (
    id int IDENTITY(1,1) PRIMARY KEY,
    GroupNo nvarchar(50) NOT NULL,
    Notes nvarchar(200) NULL,
    Corp nvarchar(10) NULL,
    MachineID int NULL
);
CREATE TABLE dbo.t_BAS_Shifts (
    id int IDENTITY(1,1) PRIMARY KEY,
    [Guid] varchar(32) NOT NULL,
    ShiftNo nvarchar(50) NOT NULL,
    IsDefault bit NOT NULL DEFAULT (0),
    Notes nvarchar(200) NULL,
    IsEffect bit NOT NULL DEFAULT (0),
    CreateTime datetime NOT NULL DEFAULT (getdate()),
    UpdateTime datetime NULL,
    Corp nvarchar(10) NULL,
    MachineID int NULL
);
CREATE TABLE dbo.t_BAS_ShiftsEntry (
    id int IDENTITY(1,1) PRIMARY KEY,
    ShiftGuid varchar(32) NOT NULL,
    ShiftName nvarchar(50) NOT NULL,
    StartTime nvarchar(10) NULL,
    EndTime nvarchar(10) NULL,
    StartTimeMinutes int NULL,
    EndTimeMinutes int NULL,
    IsMorrow bit NOT NULL DEFAULT (0),
    GroupNo nvarchar(50) NULL
);
CREATE TABLE dbo.t_BAS_ShiftsHistory (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(10) NULL,
    MachineID int NULL,
    [Guid] varchar(32) NOT NULL,
    ShiftNo nvarchar(50) NULL,
    IsDefault bit NULL,
    Notes nvarchar(200) NULL,
    IsEffect bit NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
CREATE TABLE dbo.t_BAS_ShiftsEntryHistory (
    id int IDENTITY(1,1) PRIMARY KEY,
    ShiftGuid varchar(32) NOT NULL,
    ShiftName nvarchar(50) NULL,
    StartTime nvarchar(10) NULL,
    EndTime nvarchar(10) NULL,
    StartTimeMinutes int NULL,
    EndTimeMinutes int NULL,
    IsMorrow bit NOT NULL DEFAULT (0),
    GroupNo nvarchar(50) NULL
);

-- System ---------------------------------------------------------------------------------------
CREATE TABLE dbo.t_SYS_User (
    id int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NOT NULL UNIQUE,
    -- SHA-256 of the password, as hex
    Password varchar(64) NOT NULL DEFAULT (''),
    IsValid char(1) NOT NULL DEFAULT ('1'),
    FingerTemplate varbinary(max) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
-- User groups, who is in them, and which menu entries (and role numbers) a group may use.
CREATE TABLE dbo.t_SYS_UserGroup (
    id int IDENTITY(1,1) PRIMARY KEY,
    GroupNo nvarchar(50) NOT NULL UNIQUE,
    GroupName nvarchar(100) NULL
);
CREATE TABLE dbo.t_SYS_UserGroupMapping (
    id int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NOT NULL,
    GroupNo nvarchar(50) NOT NULL,
    CONSTRAINT UQ_t_SYS_UserGroupMapping UNIQUE (UserName, GroupNo)
);
CREATE TABLE dbo.t_SYS_GroupAuth (
    id int IDENTITY(1,1) PRIMARY KEY,
    GroupNo nvarchar(50) NOT NULL,
    MenuNo nvarchar(50) NOT NULL,
    RoleNo nvarchar(50) NOT NULL DEFAULT ('')
);
CREATE TABLE dbo.t_SYS_AlarmLog (
    id int IDENTITY(1,1) PRIMARY KEY,
    AlarmGroup nvarchar(50) NULL,
    AlarmTime datetime NOT NULL DEFAULT (getdate()),
    AlarmCode nvarchar(50) NULL,
    AlarmMsg nvarchar(500) NULL,
    Notes nvarchar(500) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NULL,
    Batch int NULL
);
CREATE TABLE dbo.t_SYS_AppConfig (
    id int IDENTITY(1,1) PRIMARY KEY,
    GroupCode nvarchar(50) NOT NULL,
    ConfigItem nvarchar(50) NOT NULL,
    ConfigValue nvarchar(200) NULL,
    ConfigTitle nvarchar(100) NULL,
    SerialNumber int NULL,
    LanguageWordCode nvarchar(50) NULL
);
CREATE TABLE dbo.t_SYS_OperationLog (
    id int IDENTITY(1,1) PRIMARY KEY,
    OperatingForm nvarchar(100) NULL,
    OperatingType nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    OperatingObject nvarchar(200) NULL,
    Field nvarchar(100) NULL,
    OldValve nvarchar(200) NULL,
    NewValue nvarchar(200) NULL,
    OperatingTime datetime NOT NULL DEFAULT (getdate())
);
CREATE TABLE dbo.t_SYS_MenuLevel (
    id int IDENTITY(1,1) PRIMARY KEY,
    MenuName nvarchar(100) NOT NULL,
    LevelID int NOT NULL DEFAULT (0)
);
CREATE TABLE dbo.t_SYS_FormulaGroup (
    id int IDENTITY(1,1) PRIMARY KEY,
    GroupNo nvarchar(50) NOT NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate()),
    UpdateTime datetime NULL,
    Corp nvarchar(10) NULL,
    MachineID int NULL
);

-- Formulas (recipes) ---------------------------------------------------------------------------
CREATE TABLE dbo.t_MFG_Formula (
    [GUID] varchar(32) NOT NULL PRIMARY KEY,
    ProductNo nvarchar(50) NULL,
    FormulaCode nvarchar(50) NOT NULL,
    FormulaName nvarchar(100) NULL,
    FormulaVersion nvarchar(20) NULL,
    MaterialTotalWeight decimal(18,3) NULL,
    MachineCode nvarchar(20) NULL,
    ProcCode nvarchar(50) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate()),
    UpdateTime datetime NULL,
    ReviewTime datetime NULL,
    ReviewState int NOT NULL DEFAULT (0),
    P decimal(18,4) NULL,
    I decimal(18,4) NULL,
    D decimal(18,4) NULL,
    MinRotatingSpeed decimal(18,3) NULL,
    MaxRotatingSpeed decimal(18,3) NULL,
    FormulaGroupNo nvarchar(50) NULL,
    ValidFlag bit NOT NULL DEFAULT (1),
    Corp nvarchar(10) NULL
);
CREATE TABLE dbo.t_MFG_FormulaEntry (
    id int IDENTITY(1,1) PRIMARY KEY,
    MFormulaGUID varchar(32) NOT NULL,
    FormulaType int NULL,
    ScaleNo int NOT NULL DEFAULT (0),
    MaterialNo nvarchar(50) NULL,
    MaterialWeight decimal(18,3) NULL,
    StepNo int NULL,
    Speed1 decimal(18,3) NULL,
    Speed2 decimal(18,3) NULL,
    DropDiff decimal(18,3) NULL,
    Tolerance decimal(18,3) NULL,
    Inch decimal(18,3) NULL,
    WeighingSequenceNo int NULL,
    ProcessID int NULL,
    ValidFlag bit NOT NULL DEFAULT (1),
    UpdateTime datetime NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
CREATE INDEX IX_t_MFG_FormulaEntry_MFormulaGUID ON dbo.t_MFG_FormulaEntry (MFormulaGUID);
CREATE TABLE dbo.t_MFG_ProcessConfig (
    id int IDENTITY(1,1) PRIMARY KEY,
    ConfigSN int NOT NULL,
    ConfigGroup nvarchar(5) NOT NULL,
    ConfigCode nvarchar(10) NULL,
    LanguageWordCode nvarchar(50) NULL,
    [zh-CN] nvarchar(100) NULL,
    [en-US] nvarchar(100) NULL
);
CREATE TABLE dbo.t_MFG_FormulaProcess (
    id int IDENTITY(1,1) PRIMARY KEY,
    MFormulaGUID varchar(32) NOT NULL,
    SN int NOT NULL,
    StepNo int NULL,
    ConfigCode nvarchar(10) NULL,
    ActionID int NULL,
    MixingTime int NULL,
    MixingTemp decimal(18,3) NULL,
    RotateSpeed decimal(18,3) NULL,
    Pressure decimal(18,3) NULL,
    PlatformID int NULL,
    ClosingConditionID int NULL,
    TurningTimes int NULL,
    RisingTime int NULL,
    FallingTime int NULL,
    HighLowSpeedID int NULL,
    IsLowMixer bit NOT NULL DEFAULT (0)
);
CREATE INDEX IX_t_MFG_FormulaProcess_MFormulaGUID ON dbo.t_MFG_FormulaProcess (MFormulaGUID);
CREATE TABLE dbo.t_MFG_FormulaBlowdownRouting (
    id int IDENTITY(1,1) PRIMARY KEY,
    MFormulaGUID varchar(32) NOT NULL,
    StepNo int NULL,
    ScaleNo int NOT NULL,
    Interval int NOT NULL DEFAULT (0)
);

-- Work orders and production records -----------------------------------------------------------
CREATE TABLE dbo.t_MFG_WorkOrder (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    FormulaGUID varchar(32) NOT NULL,
    OrderState int NOT NULL DEFAULT (1),
    SortID int NOT NULL DEFAULT (0),
    FinishBatchNum int NOT NULL DEFAULT (0),
    TargetBatchNum int NOT NULL DEFAULT (0),
    ProductNo nvarchar(50) NULL,
    StartTime datetime NULL,
    IsJump bit NOT NULL DEFAULT (0),
    UpdateTime datetime NULL,
    BU_Code nvarchar(10) NULL,
    MachineID int NULL
);
CREATE TABLE dbo.t_MFG_WorkOrderFormula (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    ScaleNo int NOT NULL DEFAULT (0),
    StepNo int NULL,
    MaterialNo nvarchar(50) NULL,
    MaterialWeight decimal(18,3) NULL,
    Speed1 decimal(18,3) NULL,
    DropDiff decimal(18,3) NULL,
    Tolerance decimal(18,3) NULL,
    Inch decimal(18,3) NULL,
    WeighingSequenceNo int NULL,
    UpdateTime datetime NULL
);
CREATE TABLE dbo.t_MFG_WorkOrderProcess (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    SN int NOT NULL,
    StepNo int NULL,
    ConfigCode nvarchar(10) NULL,
    ActionID int NULL,
    MixingTime int NULL,
    MixingTemp decimal(18,3) NULL,
    RotateSpeed decimal(18,3) NULL,
    Pressure decimal(18,3) NULL,
    ClosingConditionID int NULL,
    TurningTimes int NULL,
    FallingTime int NULL,
    RisingTime int NULL,
    PlatformID int NULL,
    HighLowSpeedID int NULL,
    IsLowMixer bit NOT NULL DEFAULT (0)
);
CREATE TABLE dbo.t_MFG_WorkOrderBlowdownRouting (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    StepNo int NULL,
    ScaleNo int NOT NULL,
    Interval int NOT NULL DEFAULT (0)
);
CREATE TABLE dbo.t_MFG_WeighingRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    Batch int NOT NULL,
    ScaleNo nvarchar(10) NULL,
    StepNo int NULL,
    ChannelNo int NULL,
    AreaNo int NULL,
    BucketNo int NULL,
    BucketGroupNo nvarchar(50) NULL,
    MaterialNo nvarchar(50) NULL,
    WeighingValue decimal(18,3) NULL,
    StartTime datetime NULL,
    HighSpeedTime int NULL,
    LowSpeedTime int NULL,
    OperatorID nvarchar(50) NULL,
    WeighTime datetime NOT NULL DEFAULT (getdate()),
    IsValid bit NOT NULL DEFAULT (1),
    IsError int NOT NULL DEFAULT (0)
);
CREATE INDEX IX_t_MFG_WeighingRecord_WorkOrderNo ON dbo.t_MFG_WeighingRecord (WorkOrderNo, Batch);
CREATE TABLE dbo.t_MFG_AutoCalibrateRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    MachineID int NOT NULL,
    ScaleNo int NOT NULL,
    CalibrateType smallint NOT NULL,
    SetCheckValue decimal(18,3) NOT NULL,
    ActualValue decimal(18,3) NOT NULL,
    Tolerance decimal(18,3) NOT NULL,
    IsPass bit NOT NULL,
    CalibrateStartTime datetime NOT NULL,
    CheckTime datetime NOT NULL DEFAULT (getdate())
);
CREATE TABLE dbo.t_MFG_WeighingRecordBarcode (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    Batch int NULL,
    Barcode nvarchar(100) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
CREATE TABLE dbo.t_MFG_WeighingRecheckRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    Batch int NULL,
    RecheckValue decimal(18,3) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
CREATE TABLE dbo.t_MFG_WorkOrderCompletionBarcode (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    Batch int NULL,
    Barcode nvarchar(100) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
CREATE TABLE dbo.t_MFG_ProcessTypeRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NOT NULL,
    Batch int NULL,
    ProcessType int NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
CREATE TABLE dbo.t_MFG_ProcessDataCollection (
    ID bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_t_MFG_ProcessDataCollection PRIMARY KEY CLUSTERED,
    WorkOrderNo nvarchar(50) NULL,
    LineID int NULL,
    Batch int NULL,
    ProcessType int NULL,
    MachineType int NULL,
    AttributeID nvarchar(50) NULL,
    AttributeName nvarchar(50) NULL,
    AttributeValue nvarchar(50) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
);
CREATE INDEX IX_t_MFG_ProcessDataCollection ON dbo.t_MFG_ProcessDataCollection (WorkOrderNo, Batch, ProcessType, AttributeID);
GO

-- The first user, so that a new database can be logged into: the administrator "admin" with the
-- initial password "admin" (SHA-256 as UserRights.Hash keeps it; change it at once under MI0501),
-- in the administrators' group Admin, which holds every entry and role of Menu.xml.
INSERT INTO dbo.t_SYS_User (UserName, Password, IsValid) VALUES (N'admin', '8c6976e5b5410415bde908bd4dee15dfb167a9c873fc4bb8a81f6f2ab448a918', '1');
INSERT INTO dbo.t_SYS_UserGroup (GroupNo, GroupName) VALUES (N'Admin', N'Administrators');
INSERT INTO dbo.t_SYS_UserGroupMapping (UserName, GroupNo) VALUES (N'admin', N'Admin');
INSERT INTO dbo.t_SYS_GroupAuth (GroupNo, MenuNo, RoleNo)
SELECT N'Admin', MenuNo, RoleNo FROM (VALUES
    (N'MI01', N''),
    (N'MI0101', N''),
    (N'MI0102', N''),
    (N'MI0103', N''),
    (N'MI0109', N''),
    (N'MI0104', N''),
    (N'MI0105', N''),
    (N'MI0106', N''),
    (N'MI0107', N''),
    (N'MI0108', N''),
    (N'MI02', N''),
    (N'MI0201', N''),
    (N'MI0202', N''),
    (N'MI0203', N''),
    (N'MI03', N''),
    (N'MI0301', N''),
    (N'MI0301', N'Add'),
    (N'MI0301', N'Edit'),
    (N'MI0301', N'Jump'),
    (N'MI0301', N'Delete'),
    (N'MI0302', N''),
    (N'MI0303', N''),
    (N'MI04', N''),
    (N'MI0401', N''),
    (N'MI0403', N''),
    (N'MI0405', N''),
    (N'MI0406', N''),
    (N'MI0407', N''),
    (N'MI0408', N''),
    (N'MI0409', N''),
    (N'MI0411', N''),
    (N'MI0412', N''),
    (N'MI0413', N''),
    (N'MI0414', N''),
    (N'MI05', N''),
    (N'MI0501', N''),
    (N'MI0502', N''),
    (N'MI050201', N''),
    (N'MI050202', N''),
    (N'MI050203', N''),
    (N'MI050204', N''),
    (N'MI050205', N''),
    (N'MI0503', N''),
    (N'MI0504', N''),
    (N'MI0505', N''),
    (N'MI0506', N''),
    (N'MI0507', N''),
    (N'MI0508', N''),
    (N'MI0509', N''),
    (N'MI0510', N''),
    (N'MI0511', N''),
    (N'MI0512', N''),
    (N'MI0513', N''),
    (N'MI051301', N''),
    (N'MI051302', N''),
    (N'MI051303', N''),
    (N'MI051304', N''),
    (N'MI051305', N''),
    (N'MI051306', N''),
    (N'MI051307', N''),
    (N'MI0514', N''),
    (N'MI0515', N''),
    (N'MI0516', N''),
    (N'MI0517', N''),
    (N'MI0518', N''),
    (N'MI0519', N''),
    (N'MI0520', N''),
    (N'MI0521', N''),
    (N'MI0522', N''),
    (N'MI10', N''),
    (N'MI1001', N''),
    (N'MI1001', N'Reset'),
    (N'MI1001', N'Switch'),
    (N'MI1001', N'Finish'),
    (N'MI1001', N'AM'),
    (N'MI1002', N''),
    (N'MI1002', N'Middle')) AS r (MenuNo, RoleNo);
GO

-- Procedures -----------------------------------------------------------------------------------
-- The blow-down routing of a formula: one row per weighing step and scale of its valid
-- automatic-scale ingredients (scale 0 is weighed by hand), blown down without delay.
CREATE PROCEDURE dbo.p_CreateFormulaBlowdownRouting @guid varchar(32)
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM dbo.t_MFG_FormulaBlowdownRouting WHERE MFormulaGUID = @guid;
    INSERT INTO dbo.t_MFG_FormulaBlowdownRouting (MFormulaGUID, StepNo, ScaleNo, Interval)
    SELECT DISTINCT @guid, StepNo, ScaleNo, 0
    FROM dbo.t_MFG_FormulaEntry
    WHERE MFormulaGUID = @guid AND ValidFlag = 1 AND ScaleNo > 0;
END
GO
-- The same for a high-speed mixer formula: only the ingredients fed in the high mixer's steps
-- (not those of its low-speed mixer).
CREATE PROCEDURE dbo.p_CreateHighFormulaBlowdownRouting @guid varchar(32)
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM dbo.t_MFG_FormulaBlowdownRouting WHERE MFormulaGUID = @guid;
    INSERT INTO dbo.t_MFG_FormulaBlowdownRouting (MFormulaGUID, StepNo, ScaleNo, Interval)
    SELECT DISTINCT @guid, e.StepNo, e.ScaleNo, 0
    FROM dbo.t_MFG_FormulaEntry e
    LEFT JOIN dbo.t_MFG_FormulaProcess p ON p.id = e.ProcessID
    WHERE e.MFormulaGUID = @guid AND e.ValidFlag = 1 AND e.ScaleNo > 0 AND ISNULL(p.IsLowMixer, 0) = 0;
END
GO
-- STAND-IN for the site's upload to its ERP/MES, which the formula screen runs after each change:
-- that upload goes over the linked servers this script does not create, so here it only answers 0.
CREATE PROCEDURE dbo.p_ExecuteUploadTasks
AS
BEGIN
    SET NOCOUNT ON;
    RETURN 0;
END
GO
