-- The line's database: every table, column and view the DAL code reads or writes, and the stored
-- procedures it executes, in plainest working form. Run it in the database that the "connstring"
-- setting names. In integrated mode the same tables also stand in the PMS (records, alarms) and
-- LineInventory (parts, stock, barcodes) databases; flowrecord stands in each monthly
-- Flowrecord_yyyyMM01 database. Weights are kilograms (the screens show them x1000).

-- Base data: parts, hoppers, channels, machines
CREATE TABLE t_BAS_Parts (
    id int IDENTITY(1,1) PRIMARY KEY,
    PartNo nvarchar(50) NOT NULL,
    PartName nvarchar(100) NULL,
    PartClass nvarchar(10) NULL,
    Units nvarchar(20) NULL,
    UnitBarcodeWeight decimal(18,4) NULL,
    UnitBagWeight decimal(18,4) NULL,
    BarcodeFormat nvarchar(100) NULL,
    UsefulLife int NULL,
    Notes nvarchar(200) NULL,
    ValidFlag bit NOT NULL DEFAULT 1
)
GO
CREATE TABLE t_BAS_Machines (
    id int IDENTITY(1,1) PRIMARY KEY,
    MachineID int NOT NULL,
    MachineName nvarchar(100) NULL
)
GO
CREATE TABLE t_BAS_Buckets (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    MachineCode int NULL,
    BucketGroup nvarchar(20) NULL,
    BucketNo nvarchar(20) NOT NULL,
    PartNo nvarchar(50) NULL,
    EditTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_BAS_MachineChannels (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    MachineCode int NULL,
    ChannelNo nvarchar(20) NOT NULL,
    BucketID int NULL
)
GO
CREATE TABLE t_BAS_MachineParameter (
    id int IDENTITY(1,1) PRIMARY KEY,
    MachineID int NULL,
    MachineCode int NULL,
    ChannelNo nvarchar(20) NULL,
    Speed2 decimal(18,4) NULL,
    Speed3 decimal(18,4) NULL,
    Tolerance decimal(18,4) NULL,
    DropDiff decimal(18,4) NULL,
    Inching decimal(18,4) NULL
)
GO
CREATE TABLE t_BAS_MachineVATParameters (
    id int IDENTITY(1,1) PRIMARY KEY,
    MachineID int NULL,
    ChannelNo nvarchar(20) NULL,
    IntelligentFlag int NULL,
    BigMotorRPM decimal(18,4) NULL,
    BigMotorReductionRatio decimal(18,4) NULL,
    BigMotorHighFreouency decimal(18,4) NULL,
    BigMotorLowFreouency decimal(18,4) NULL,
    BigMotorAngle decimal(18,4) NULL,
    SmallMotorRPM decimal(18,4) NULL,
    SmallMotorReductionRatio decimal(18,4) NULL,
    SmallMotorFreouency decimal(18,4) NULL,
    FirstSpeed decimal(18,4) NULL,
    FirstAngle decimal(18,4) NULL,
    FirstInertia decimal(18,4) NULL,
    SecondSpeed decimal(18,4) NULL,
    SecondAngle decimal(18,4) NULL,
    SecondInertia decimal(18,4) NULL,
    SecondTime decimal(18,4) NULL,
    ThirdSpeed decimal(18,4) NULL,
    ThirdAngle decimal(18,4) NULL,
    ThirdInertia decimal(18,4) NULL,
    ThirdTime decimal(18,4) NULL,
    InchingSpeed decimal(18,4) NULL,
    InchingInertia decimal(18,4) NULL,
    InchingTime decimal(18,4) NULL
)
GO
CREATE VIEW v_MachineInfo AS
    SELECT m.MachineID, m.MachineName, COUNT(c.id) ChannelCount
    FROM t_BAS_Machines m LEFT JOIN t_BAS_MachineChannels c ON c.MachineID = m.MachineID
    GROUP BY m.MachineID, m.MachineName
GO
CREATE TABLE t_BAS_IOConfig1 (
    id int IDENTITY(1,1) PRIMARY KEY,
    MachineID int NULL,
    IOGroup nvarchar(50) NULL,
    IOName nvarchar(100) NULL,
    [zh-CN] nvarchar(200) NULL,
    [zh-TW] nvarchar(200) NULL,
    [en-US] nvarchar(200) NULL,
    IOAddress nvarchar(50) NULL,
    IOLength int NULL,
    IOValue nvarchar(50) NULL,
    LanguageWordCode nvarchar(50) NULL
)
GO
CREATE TABLE t_BAS_IOConfig2 (
    id int IDENTITY(1,1) PRIMARY KEY,
    MachineID int NULL,
    IOGroup nvarchar(50) NULL,
    IOName nvarchar(100) NULL,
    IOAddress nvarchar(50) NULL,
    IOLength int NULL
)
GO
CREATE TABLE BucketFrequency (
    ID int IDENTITY(1,1) PRIMARY KEY,
    TankNo int NULL,
    LowFrequency decimal(18,2) NULL,
    HighFrequency decimal(18,2) NULL,
    Interval decimal(18,2) NULL,
    Length decimal(18,2) NULL
)
GO

-- Stock and barcodes
CREATE TABLE t_BAS_MaterialBarcode (
    id int IDENTITY(1,1) PRIMARY KEY,
    Barcode nvarchar(100) NOT NULL,
    MaterialNo nvarchar(50) NULL,
    UnitBarcodeWeight decimal(18,4) NULL,
    ExpirationDate datetime NULL,
    LotNo nvarchar(50) NULL,
    WorkOrderNo nvarchar(50) NULL,
    MaterialIssueNo nvarchar(50) NULL,
    BeUsed bit NOT NULL DEFAULT 0,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_BAS_BucketStock (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    AreaNo int NULL,
    MaterialNo nvarchar(50) NULL,
    BucketNo nvarchar(20) NULL,
    Qty decimal(18,4) NULL,
    SignedQty decimal(18,4) NULL,
    Barcode nvarchar(100) NULL,
    LotNo nvarchar(50) NULL,
    op1 nvarchar(50) NULL,
    Validflag bit NOT NULL DEFAULT 1,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_BAS_BucketStockAdjustment (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    AreaNo int NULL,
    MaterialNo nvarchar(50) NULL,
    BucketNo nvarchar(20) NULL,
    Qty decimal(18,4) NULL,
    AdjustFlag int NULL,
    AdjustTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_BAS_BucketStockWorkOrder (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NULL,
    Flag int NULL,
    MaterialNo nvarchar(50) NULL,
    Qty decimal(18,4) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO

-- Shifts and groups
CREATE TABLE t_BAS_Groups (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    GroupNo nvarchar(50) NOT NULL,
    Notes nvarchar(200) NULL
)
GO
CREATE TABLE t_BAS_Shifts (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    [Guid] nvarchar(50) NOT NULL,
    ShiftNo nvarchar(50) NULL,
    IsDefault bit NOT NULL DEFAULT 0,
    IsEffect bit NOT NULL DEFAULT 0,
    Notes nvarchar(200) NULL,
    CreateTime datetime NULL DEFAULT GETDATE(),
    UpdateTime datetime NULL
)
GO
CREATE TABLE t_BAS_ShiftsHistory (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    [Guid] nvarchar(50) NULL,
    ShiftNo nvarchar(50) NULL,
    IsDefault bit NULL,
    Notes nvarchar(200) NULL,
    IsEffect bit NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
-- D_Shifts inserts entries by position: keep exactly these columns, in this order.
CREATE TABLE t_BAS_ShiftsEntry (
    id int IDENTITY(1,1) PRIMARY KEY,
    ShiftGuid nvarchar(50) NULL,
    ShiftName nvarchar(50) NULL,
    StartTime nvarchar(10) NULL,
    EndTime nvarchar(10) NULL,
    StartTimeMinutes int NULL,
    EndTimeMinutes int NULL,
    IsMorrow bit NULL,
    GroupNo nvarchar(50) NULL
)
GO
CREATE TABLE t_BAS_ShiftsEntryHistory (
    id int IDENTITY(1,1) PRIMARY KEY,
    ShiftGuid nvarchar(50) NULL,
    ShiftName nvarchar(50) NULL,
    StartTime nvarchar(10) NULL,
    EndTime nvarchar(10) NULL,
    StartTimeMinutes int NULL,
    EndTimeMinutes int NULL,
    IsMorrow bit NULL,
    GroupNo nvarchar(50) NULL
)
GO

-- Recipes
CREATE TABLE t_SYS_FormulaGroup (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    GroupNo nvarchar(50) NOT NULL,
    CreateTime datetime NULL DEFAULT GETDATE(),
    UpdateTime datetime NULL
)
GO
CREATE TABLE t_MFG_Formula (
    id int IDENTITY(1,1) PRIMARY KEY,
    [GUID] nvarchar(50) NOT NULL,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    ProductNo nvarchar(50) NULL,
    FormulaCode nvarchar(50) NULL,
    FormulaName nvarchar(100) NULL,
    FormulaVersion nvarchar(20) NULL,
    MachineCode int NULL,
    MaterialTotalWeight decimal(18,4) NULL,
    FormulaGroupNo nvarchar(50) NULL,
    ReviewState int NOT NULL DEFAULT 0,
    ReviewTime datetime NULL,
    ValidFlag bit NOT NULL DEFAULT 1,
    CreateTime datetime NULL DEFAULT GETDATE(),
    UpdateTime datetime NULL
)
GO
CREATE TABLE t_MFG_FormulaEntry (
    id int IDENTITY(1,1) PRIMARY KEY,
    MFormulaGUID nvarchar(50) NULL,
    FormulaType nvarchar(20) NULL,
    MaterialNo nvarchar(50) NULL,
    MaterialWeight decimal(18,4) NULL,
    ValidFlag bit NOT NULL DEFAULT 1,
    CreateTime datetime NULL DEFAULT GETDATE(),
    UpdateTime datetime NULL
)
GO
CREATE TABLE t_MFG_FormulaParameter (
    id int IDENTITY(1,1) PRIMARY KEY,
    FormulaCode nvarchar(50) NULL,
    FormulaVersion nvarchar(20) NULL,
    MachineID int NULL,
    MachineCode int NULL,
    MaterialNo nvarchar(50) NULL,
    Speed1 decimal(18,4) NULL,
    Speed2 decimal(18,4) NULL,
    Speed3 decimal(18,4) NULL,
    Tolerance decimal(18,4) NULL,
    DropDiff decimal(18,4) NULL,
    Inching decimal(18,4) NULL,
    UpdateTime datetime NULL
)
GO

-- Work orders and production records
CREATE TABLE t_MFG_WorkOrder (
    id int IDENTITY(1,1) PRIMARY KEY,
    BU_Code nvarchar(50) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NOT NULL,
    CusWorkOrderNo nvarchar(50) NULL,
    ProductNo nvarchar(50) NULL,
    FormulaGUID nvarchar(50) NULL,
    FormDate datetime NULL,
    OrderBatchNum int NULL,
    OrderWeight decimal(18,4) NULL,
    TargetBatchNum int NULL,
    FinishBatchNum int NULL,
    State int NULL DEFAULT 0,
    Sort int NULL,
    StartTime datetime NULL,
    FinishTime datetime NULL,
    RejectsWeight decimal(18,4) NULL,
    CreateTime datetime NULL DEFAULT GETDATE(),
    IsJump bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE t_MFG_WorkOrderFormula (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NULL,
    ChannelNo nvarchar(20) NULL,
    MaterialNo nvarchar(50) NULL,
    MaterialWeight decimal(18,4) NULL,
    Speed2 decimal(18,4) NULL,
    Speed3 decimal(18,4) NULL,
    Inching decimal(18,4) NULL,
    DropDiff decimal(18,4) NULL,
    Tolerance decimal(18,4) NULL
)
GO
CREATE TABLE t_MFG_WorkOrderCompletionBarcode (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NULL,
    Batch int NULL,
    Barcode nvarchar(100) NULL,
    BatchWeight decimal(18,4) NULL,
    ReweighingWeight decimal(18,4) NULL,
    IsCheckingError int NOT NULL DEFAULT 0,
    op1 nvarchar(50) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_MFG_WeighingRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NULL,
    Batch int NULL,
    ChannelNo nvarchar(20) NULL,
    MaterialNo nvarchar(50) NULL,
    WeighingValue decimal(18,4) NULL,
    IsError int NOT NULL DEFAULT 0,
    IsValid bit NOT NULL DEFAULT 1,
    WeighTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_MFG_WeighingRecordBarcode (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NULL,
    Batch int NULL,
    ChannelNo nvarchar(20) NULL,
    Barcode nvarchar(100) NULL,
    WeighingValue decimal(18,4) NULL,
    IsValid bit NOT NULL DEFAULT 1
)
GO
CREATE TABLE t_MFG_RealtimeWeighingRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NULL,
    Batch int NULL,
    ChannelNo nvarchar(20) NULL,
    MaterialNo nvarchar(50) NULL,
    WeighingValue decimal(18,4) NULL,
    WeighTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_MFG_WorkOrderPercent (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NULL
)
GO
CREATE TABLE t_MFG_WorkOrderAutoFlow (
    id int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NULL
)
GO
CREATE TABLE t_MFG_InchFlowHistory (
    id int IDENTITY(1,1) PRIMARY KEY,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_MFG_MaterialFlowRealTimeValue (
    id int IDENTITY(1,1) PRIMARY KEY,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_MFG_SpeedAutoFlowHistory (
    id int IDENTITY(1,1) PRIMARY KEY,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_MFG_AutoCheckScaleRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    ScaleNo int NULL,
    Tolerance decimal(18,4) NULL,
    StandardValue decimal(18,4) NULL,
    RealValue decimal(18,4) NULL,
    StartTime datetime NULL,
    EndTime datetime NULL
)
GO
CREATE TABLE t_MFG_EmptyBucketCheckScale (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    ScaleNo int NULL,
    Tolerance decimal(18,4) NULL,
    StandardValue decimal(18,4) NULL,
    RealValue decimal(18,4) NULL,
    StartTime datetime NULL,
    EndTime datetime NULL
)
GO

-- Discharge flow: on SQL Server flowrecord lives in the monthly databases Flowrecord_yyyyMM01.
CREATE TABLE flowrecord (
    ID int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NULL,
    Batch nvarchar(20) NULL,
    TankNo nvarchar(20) NULL,
    Speed int NULL,
    SpeedGUID nvarchar(50) NULL,
    SetValue decimal(18,4) NULL,
    Frequency decimal(18,4) NULL,
    BatchSecond decimal(18,4) NULL,
    RealTimeValue decimal(18,4) NULL,
    TableValueDateTime datetime NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE FrequencySlope (
    ID int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NULL,
    Batch nvarchar(20) NULL,
    TankNo nvarchar(20) NULL,
    Speed int NULL,
    Frequency decimal(18,4) NULL,
    Slope decimal(18,6) NULL,
    IsRun int NULL,
    SlopePercent decimal(18,4) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE FrequencySlopeHistory (
    ID int IDENTITY(1,1) PRIMARY KEY,
    WorkOrderNo nvarchar(50) NULL,
    Batch nvarchar(20) NULL,
    TankNo nvarchar(20) NULL,
    Speed int NULL,
    Frequency decimal(18,4) NULL,
    Slope decimal(18,6) NULL,
    IsRun int NULL,
    SlopePercent decimal(18,4) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO

-- System: words, logs, upload queue
CREATE TABLE t_SYS_WordBank (
    id int IDENTITY(1,1) PRIMARY KEY,
    WordGroup nvarchar(50) NULL,
    WordCode nvarchar(50) NULL,
    WordName nvarchar(200) NULL,
    [zh-CN] nvarchar(500) NULL,
    [zh-TW] nvarchar(500) NULL,
    [en-US] nvarchar(500) NULL,
    SortID int NULL,
    LanguageWordCode nvarchar(50) NULL
)
GO
CREATE TABLE t_SYS_AlarmLog (
    id int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    WorkOrderNo nvarchar(50) NULL,
    Batch int NULL,
    AlarmGroup nvarchar(50) NULL,
    AlarmCode nvarchar(50) NULL,
    AlarmMsg nvarchar(500) NULL,
    Notes nvarchar(500) NULL,
    AlarmTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_SYS_OperationLog (
    id int IDENTITY(1,1) PRIMARY KEY,
    OperatingForm nvarchar(100) NULL,
    OperatingType nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    OperatingObject nvarchar(200) NULL,
    Field nvarchar(100) NULL,
    OldValve nvarchar(500) NULL,
    NewValue nvarchar(500) NULL,
    OperatingTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_SYS_InterfaceLog (
    ID int IDENTITY(1,1) PRIMARY KEY,
    Corp nvarchar(50) NULL,
    MachineID int NULL,
    IFType nvarchar(50) NULL,
    IFCode nvarchar(100) NULL,
    IFParams nvarchar(max) NULL,
    IFState int NULL,
    Notes nvarchar(500) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
-- Configuration items (B_AppConfig fills Veltevex.AppConfigList), by GroupCode and ConfigItem
CREATE TABLE t_SYS_AppConfig (
    id int IDENTITY(1,1) PRIMARY KEY,
    GroupCode nvarchar(50) NULL,
    ConfigItem nvarchar(50) NULL,
    ConfigTitle nvarchar(100) NULL,
    ConfigValue nvarchar(200) NULL,
    SerialNumber nvarchar(20) NULL,
    LanguageWordCode nvarchar(50) NULL
)
GO
CREATE TABLE t_SYS_UploadTasks (
    id int IDENTITY(1,1) PRIMARY KEY,
    TaskCode nvarchar(50) NULL,
    TaskParams nvarchar(max) NULL,
    State int NOT NULL DEFAULT 0,
    CreateTime datetime NULL DEFAULT GETDATE(),
    ExecuteTime datetime NULL
)
GO
CREATE TABLE t_SYS_ProcErrorLog (
    id int IDENTITY(1,1) PRIMARY KEY,
    ProcName nvarchar(100) NULL,
    ErrorMsg nvarchar(max) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO

-- Users, groups and rights (014)
CREATE TABLE t_SYS_User (
    id int IDENTITY(1,1) PRIMARY KEY,
    UserNo nvarchar(50) NULL,
    UserName nvarchar(50) NOT NULL,
    UserNickName nvarchar(50) NULL,
    Password nvarchar(100) NULL,
    CardNo nvarchar(50) NULL,
    UserGroupNo nvarchar(50) NULL,
    IsValid bit NOT NULL DEFAULT 1,
    Notes nvarchar(200) NULL,
    CreateTime datetime NULL DEFAULT GETDATE(),
    UpdateTime datetime NULL
)
GO
CREATE TABLE t_SYS_UserGroup (
    id int IDENTITY(1,1) PRIMARY KEY,
    UserGroupNo nvarchar(50) NOT NULL,
    UserGroupName nvarchar(100) NULL,
    UserGroupNameText nvarchar(100) NULL,
    Notes nvarchar(200) NULL,
    IsValid bit NOT NULL DEFAULT 1,
    IsDefault bit NOT NULL DEFAULT 0,
    CreateTime datetime NULL DEFAULT GETDATE(),
    UpdateTime datetime NULL
)
GO
CREATE TABLE t_SYS_UserGroupMapping (
    id int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NOT NULL,
    UserGroupNo nvarchar(50) NOT NULL,
    CreateTime datetime NULL DEFAULT GETDATE(),
    UpdateTime datetime NULL
)
GO
CREATE TABLE t_SYS_UserGroupAuthority (
    id int IDENTITY(1,1) PRIMARY KEY,
    UserGroupNo nvarchar(50) NOT NULL,
    MenuNo nvarchar(50) NULL,
    AuthNo nvarchar(50) NULL,
    ParentAuthNo nvarchar(50) NULL,
    AuthType int NULL,
    Notes nvarchar(200) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO
CREATE TABLE t_SYS_UserFinger (
    id int IDENTITY(1,1) PRIMARY KEY,
    UserNo nvarchar(50) NULL,
    FingerFPID int NULL,
    FingerTemplate nvarchar(max) NULL,
    Notes nvarchar(200) NULL,
    CreateTime datetime NULL DEFAULT GETDATE()
)
GO

-- Stored procedures (the stand-in for SQL Server skips these)

-- Weighing history (frm_Rpt_WeighingRecord): result 1 = each material with its channel;
-- result 2 = one row per batch (WorkOrderNo, FormulaCode, Batch, WeighTime, EPN = the first
-- material weighed in error, IsCheckingError, FormulaName), one column per material (grams) and
-- Total. @PageSize is taken and not used.
CREATE PROCEDURE p_GetWeighingRecord
    @WorkOrderNo nvarchar(50), @DateFrom varchar(20), @DateTo varchar(20), @PageSize int,
    @FormulaCode nvarchar(50), @FormulaName nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT r.WorkOrderNo, r.Batch, r.ChannelNo, r.MaterialNo, r.WeighingValue, r.IsError, r.WeighTime,
           f.FormulaCode, f.FormulaName
    INTO #R
    FROM t_MFG_WeighingRecord r
    LEFT JOIN t_MFG_WorkOrder w ON w.WorkOrderNo = r.WorkOrderNo
    LEFT JOIN t_MFG_Formula f ON f.[GUID] = w.FormulaGUID
    WHERE r.IsValid = 1 AND r.MaterialNo <> '' AND r.WorkOrderNo LIKE '%' + @WorkOrderNo + '%'
      AND r.WeighTime >= @DateFrom AND r.WeighTime <= @DateTo
      AND ISNULL(f.FormulaCode, '') LIKE '%' + @FormulaCode + '%'
      AND ISNULL(f.FormulaName, '') LIKE '%' + @FormulaName + '%';

    SELECT MaterialNo, MIN(ChannelNo) ChannelNo FROM #R GROUP BY MaterialNo ORDER BY MIN(ChannelNo);

    DECLARE @cols nvarchar(max) = '', @sums nvarchar(max) = '', @in nvarchar(max) = '', @sql nvarchar(max);
    SELECT @cols = @cols + 'ISNULL(' + QUOTENAME(MaterialNo) + ',0) ' + QUOTENAME(MaterialNo) + ',',
           @sums = @sums + 'ISNULL(' + QUOTENAME(MaterialNo) + ',0)+',
           @in = @in + QUOTENAME(MaterialNo) + ','
    FROM (SELECT MaterialNo, MIN(ChannelNo) ChannelNo FROM #R GROUP BY MaterialNo) m ORDER BY ChannelNo;
    IF @cols = ''
    BEGIN
        SELECT WorkOrderNo, FormulaCode, Batch, WeighTime, '' EPN, 0 IsCheckingError, FormulaName FROM #R WHERE 1 = 0;
        RETURN;
    END
    SET @sql = 'SELECT p.WorkOrderNo, p.FormulaCode, p.Batch, p.WeighTime, p.EPN, ISNULL(c.IsCheckingError,0) IsCheckingError, p.FormulaName, '
        + @cols + LEFT(@sums, LEN(@sums) - 1) + ' Total FROM ('
        + ' SELECT b.WorkOrderNo, b.FormulaCode, b.FormulaName, b.Batch, b.WeighTime, ISNULL(e.MaterialNo,'''') EPN, v.MaterialNo, v.W'
        + ' FROM (SELECT WorkOrderNo, Batch, MAX(FormulaCode) FormulaCode, MAX(FormulaName) FormulaName, MAX(WeighTime) WeighTime FROM #R GROUP BY WorkOrderNo, Batch) b'
        + ' OUTER APPLY (SELECT TOP 1 MaterialNo FROM #R x WHERE x.WorkOrderNo = b.WorkOrderNo AND x.Batch = b.Batch AND x.IsError <> 0 ORDER BY x.ChannelNo) e'
        + ' JOIN (SELECT WorkOrderNo, Batch, MaterialNo, SUM(WeighingValue) * 1000 W FROM #R GROUP BY WorkOrderNo, Batch, MaterialNo) v'
        + ' ON v.WorkOrderNo = b.WorkOrderNo AND v.Batch = b.Batch'
        + ') s PIVOT (SUM(W) FOR MaterialNo IN (' + LEFT(@in, LEN(@in) - 1) + ')) p'
        + ' LEFT JOIN t_MFG_WorkOrderCompletionBarcode c ON c.WorkOrderNo = p.WorkOrderNo AND c.Batch = p.Batch'
        + ' ORDER BY p.WorkOrderNo, p.Batch';
    EXEC sp_executesql @sql;
END
GO

-- As p_GetWeighingRecord, for integrated mode: records from PMS for one Corp and MachineID.
CREATE PROCEDURE p_IGetWeighingRecord
    @WorkOrderNo nvarchar(50), @DateFrom varchar(20), @DateTo varchar(20), @PageSize int,
    @FormulaCode nvarchar(50), @Corp nvarchar(50), @MachineID int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT r.WorkOrderNo, r.Batch, r.ChannelNo, r.MaterialNo, r.WeighingValue, r.IsError, r.WeighTime,
           f.FormulaCode, f.FormulaName
    INTO #R
    FROM PMS.dbo.t_MFG_WeighingRecord r
    LEFT JOIN t_MFG_WorkOrder w ON w.WorkOrderNo = r.WorkOrderNo AND w.BU_Code = r.Corp AND w.MachineID = r.MachineID
    LEFT JOIN t_MFG_Formula f ON f.[GUID] = w.FormulaGUID
    WHERE r.IsValid = 1 AND r.MaterialNo <> '' AND r.WorkOrderNo LIKE '%' + @WorkOrderNo + '%'
      AND r.WeighTime >= @DateFrom AND r.WeighTime <= @DateTo
      AND ISNULL(f.FormulaCode, '') LIKE '%' + @FormulaCode + '%'
      AND r.Corp = @Corp AND r.MachineID = @MachineID;

    SELECT MaterialNo, MIN(ChannelNo) ChannelNo FROM #R GROUP BY MaterialNo ORDER BY MIN(ChannelNo);

    DECLARE @cols nvarchar(max) = '', @sums nvarchar(max) = '', @in nvarchar(max) = '', @sql nvarchar(max);
    SELECT @cols = @cols + 'ISNULL(' + QUOTENAME(MaterialNo) + ',0) ' + QUOTENAME(MaterialNo) + ',',
           @sums = @sums + 'ISNULL(' + QUOTENAME(MaterialNo) + ',0)+',
           @in = @in + QUOTENAME(MaterialNo) + ','
    FROM (SELECT MaterialNo, MIN(ChannelNo) ChannelNo FROM #R GROUP BY MaterialNo) m ORDER BY ChannelNo;
    IF @cols = ''
    BEGIN
        SELECT WorkOrderNo, FormulaCode, Batch, WeighTime, '' EPN, 0 IsCheckingError, FormulaName FROM #R WHERE 1 = 0;
        RETURN;
    END
    SET @sql = 'SELECT p.WorkOrderNo, p.FormulaCode, p.Batch, p.WeighTime, p.EPN, ISNULL(c.IsCheckingError,0) IsCheckingError, p.FormulaName, '
        + @cols + LEFT(@sums, LEN(@sums) - 1) + ' Total FROM ('
        + ' SELECT b.WorkOrderNo, b.FormulaCode, b.FormulaName, b.Batch, b.WeighTime, ISNULL(e.MaterialNo,'''') EPN, v.MaterialNo, v.W'
        + ' FROM (SELECT WorkOrderNo, Batch, MAX(FormulaCode) FormulaCode, MAX(FormulaName) FormulaName, MAX(WeighTime) WeighTime FROM #R GROUP BY WorkOrderNo, Batch) b'
        + ' OUTER APPLY (SELECT TOP 1 MaterialNo FROM #R x WHERE x.WorkOrderNo = b.WorkOrderNo AND x.Batch = b.Batch AND x.IsError <> 0 ORDER BY x.ChannelNo) e'
        + ' JOIN (SELECT WorkOrderNo, Batch, MaterialNo, SUM(WeighingValue) * 1000 W FROM #R GROUP BY WorkOrderNo, Batch, MaterialNo) v'
        + ' ON v.WorkOrderNo = b.WorkOrderNo AND v.Batch = b.Batch'
        + ') s PIVOT (SUM(W) FOR MaterialNo IN (' + LEFT(@in, LEN(@in) - 1) + ')) p'
        + ' LEFT JOIN PMS.dbo.t_MFG_WorkOrderCompletionBarcode c ON c.WorkOrderNo = p.WorkOrderNo AND c.Batch = p.Batch'
        + '   AND c.Corp = ''' + REPLACE(@Corp, '''', '''''') + ''' AND c.MachineID = ' + CAST(@MachineID AS varchar(10))
        + ' ORDER BY p.WorkOrderNo, p.Batch';
    EXEC sp_executesql @sql;
END
GO

-- Work-order material use (frm_Rpt_RdlcWorkOrderCostAnalysis): WorkOrderNo and one column per
-- material; the first row is the weight used by the order (grams), the row 'Stock' is the stock
-- (grams) now in hoppers 1..@MachineNum.
CREATE PROCEDURE p_GetWeighingRecordAndStock
    @WorkOrderNo nvarchar(50), @MachineNum int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT MaterialNo, SUM(WeighingValue) * 1000 Used, CAST(0 AS decimal(18,4)) Stock
    INTO #M
    FROM t_MFG_WeighingRecord WHERE WorkOrderNo = @WorkOrderNo AND IsValid = 1 AND MaterialNo <> ''
    GROUP BY MaterialNo;
    UPDATE m SET Stock = ISNULL((SELECT SUM(s.SignedQty) * 1000 FROM t_BAS_BucketStock s
        WHERE s.MaterialNo = m.MaterialNo AND s.Validflag = 1
          AND CASE WHEN ISNUMERIC(RIGHT(s.BucketNo, 2)) = 1 THEN CAST(RIGHT(s.BucketNo, 2) AS int) END <= @MachineNum), 0)
    FROM #M m;

    DECLARE @in nvarchar(max) = '', @sql nvarchar(max);
    SELECT @in = @in + QUOTENAME(MaterialNo) + ',' FROM #M ORDER BY MaterialNo;
    IF @in = ''
    BEGIN
        SELECT @WorkOrderNo WorkOrderNo WHERE 1 = 0;
        RETURN;
    END
    SET @in = LEFT(@in, LEN(@in) - 1);
    SET @sql = 'SELECT * FROM (SELECT WorkOrderNo, MaterialNo, V FROM ('
        + ' SELECT @wo WorkOrderNo, MaterialNo, Used V FROM #M'
        + ' UNION ALL SELECT ''Stock'', MaterialNo, Stock FROM #M) u) s'
        + ' PIVOT (SUM(V) FOR MaterialNo IN (' + @in + ')) p';
    EXEC sp_executesql @sql, N'@wo nvarchar(50)', @wo = @WorkOrderNo;
END
GO

-- Upload queue: runs the pending tasks of one task code (all codes when it is empty), marking
-- each one done; a failure is written to t_SYS_ProcErrorLog and leaves the task pending.
CREATE PROCEDURE p_ExecuteUploadTasks
    @TaskCode nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        UPDATE t_SYS_UploadTasks SET State = 1, ExecuteTime = GETDATE()
        WHERE State = 0 AND (ISNULL(@TaskCode, '') = '' OR TaskCode = @TaskCode);
    END TRY
    BEGIN CATCH
        INSERT INTO t_SYS_ProcErrorLog (ProcName, ErrorMsg) VALUES ('p_ExecuteUploadTasks', ERROR_MESSAGE());
    END CATCH
END
GO

-- Seed: the 'sa' user group and the "sysowner" log-in (password 1234 as lowercase-hex MD5), so a
-- first log-in can start; D_Auth.Reset empties these tables again.
INSERT INTO t_SYS_UserGroup (UserGroupNo, UserGroupName, UserGroupNameText, IsValid, IsDefault) VALUES ('sa', 'sa', 'sa', 1, 0)
GO
INSERT INTO t_SYS_User (UserNo, UserName, UserNickName, Password, UserGroupNo, IsValid) VALUES ('sysowner', 'sysowner', 'sysowner', '81dc9bdb52d04dc20036dbd8313ed055', 'sa', 1)
GO
INSERT INTO t_SYS_UserGroupMapping (UserName, UserGroupNo) VALUES ('sysowner', 'sa')
GO

-- Seed: the default group, whose rights are those of a station nobody is logged in to, and the menu
-- rights of the menus in 014's XML\Menu.xml, as the init screen (frm_Init) makes them: 'sa' holds
-- every menu, every group the menus marked AllRoleDefaultHave in XML\MenuAuth.xml.
INSERT INTO t_SYS_UserGroup (UserGroupNo, UserGroupName, UserGroupNameText, IsValid, IsDefault) VALUES ('default', 'default', N'默认', 1, 1)
GO
INSERT INTO t_SYS_UserGroupAuthority (UserGroupNo, MenuNo, AuthType) VALUES
    ('sa', 'M001', 0),
    ('sa', 'M002', 0),
    ('sa', 'M003', 0),
    ('sa', 'M004', 0),
    ('sa', 'M005', 0),
    ('sa', 'M006', 0),
    ('sa', 'M007', 0),
    ('sa', 'M008', 0),
    ('sa', 'M010', 0),
    ('sa', 'M013', 0),
    ('sa', 'M030', 0),
    ('sa', 'M031', 0),
    ('sa', 'M032', 0),
    ('sa', 'M033', 0),
    ('sa', 'M034', 0),
    ('sa', 'M035', 0),
    ('sa', 'M036', 0),
    ('sa', 'M037', 0),
    ('sa', 'M038', 0),
    ('sa', 'M039', 0),
    ('sa', 'M040', 0),
    ('default', 'M001', 0),
    ('default', 'M002', 0),
    ('default', 'M003', 0),
    ('default', 'M004', 0),
    ('default', 'M005', 0),
    ('default', 'M006', 0),
    ('default', 'M007', 0),
    ('default', 'M008', 0)
GO
