-- The tables and columns that WyglClass's store-house lists and e-invoice entries read and write.
CREATE SCHEMA IF NOT EXISTS dbo;

-- One row per item of a separated list of ids, in column F1.
CREATE OR REPLACE FUNCTION dbo.f_splitstr(list text, separator text) RETURNS TABLE (F1 bigint)
    LANGUAGE sql IMMUTABLE AS $$
    SELECT trim(item)::bigint FROM unnest(string_to_array(list, separator)) item WHERE trim(item) <> '' $$;

CREATE TABLE System_Users (UserID bigint PRIMARY KEY, UserName varchar(50), Account varchar(50));
CREATE TABLE System_Department (DepartmentID bigint PRIMARY KEY, DepartmentName varchar(100), AncestorName varchar(500));
CREATE TABLE System_ParamValue (ParamTypeID bigint, ParamValueID int, ParamValue int, ParamValueName varchar(100));
CREATE TABLE Wygl_Charge_SysSubject (SubjectCode varchar(50) PRIMARY KEY, SubjectName varchar(100), TaxRate numeric(6,4) NOT NULL DEFAULT 0);
CREATE TABLE CRM_PurveyCompany (ID bigint PRIMARY KEY, CompanyName varchar(100));
CREATE TABLE SR_Services (ID bigint PRIMARY KEY, ServicesID varchar(50));
CREATE TABLE Wygl_Equip_Maintenance (PlanID bigint PRIMARY KEY);
CREATE TABLE Wygl_Charge_Business_RefDetail (BusinessID bigint, BusinessTableName varchar(100), ReferID bigint, ReferTableName varchar(100));

CREATE TABLE SH_StoreHouse (ID bigint PRIMARY KEY, StoreHouseCode varchar(50), StoreHouseName varchar(100), DepartmentID bigint, SHManageUserID bigint);
CREATE TABLE SH_Material (ID bigint PRIMARY KEY, MaterialName varchar(100));
CREATE TABLE SH_MaterialApplyBuyBill (ID bigint PRIMARY KEY, BillNo varchar(50));
CREATE TABLE SH_MaterialBuyBill (ID bigint PRIMARY KEY, BillNo varchar(50));
CREATE TABLE SH_StoreHouseBill (
    ID bigint PRIMARY KEY, BillNo varchar(50), ManuBillNo varchar(50), BillType int, BusinessFlag varchar(50),
    InOutOpdate timestamp, StoreHouseID bigint, InStoreHouseID bigint, ApplyBillID bigint, BuyBillID bigint, MaterialBuyBillID bigint,
    FromBillId bigint, PurveyID bigint, PurveyCompanyName varchar(100), InvoiceNo varchar(50), RepairOrderNo varchar(50),
    InOutUserID bigint, DrawUserID bigint, DrawUName varchar(50), DrawDepartmentID bigint, ShareDeptID bigint, RelateDepartmentID bigint,
    PutInHouseDepartmentID bigint, CostDeparmetID bigint, MaterialApplyClassify int, ReviewerIDs varchar(500),
    IsCheck int, CheckUserID bigint, CheckDate timestamp, LossCheckUserID bigint, IsConfirm int, IsSettlement int, SettlementTaskID bigint,
    TaskID bigint, TaskCheckStatus int, ExamineUserID bigint, ExamineUserName varchar(50),
    CreateUserID bigint, UpdateUserID bigint, UpdateDate timestamp);
CREATE TABLE SH_StoreHouseBillDetail (ID bigint PRIMARY KEY, StoreHouseBillID bigint, MaterialID bigint, Balance numeric(18,2), ConfirmUserName varchar(50));

-- Charges that an e-invoice entry is made for: payments and pre-payments, each of one fee subject.
CREATE TABLE Wygl_Charge_Payment (ID bigint PRIMARY KEY, SubjectCode varchar(50), Amount numeric(18,2));
CREATE TABLE Wygl_Charge_PrePayment (ID bigint PRIMARY KEY, SubjectCode varchar(50), Amount numeric(18,2));
CREATE TABLE Wygl_Charge_DZFPBill (
    FPQQLSH varchar(50) PRIMARY KEY, CustomerName varchar(100), CustomerTaxCode varchar(50), CustomerAddressPhone varchar(200),
    CustomerBankAccount varchar(200), Remark varchar(500), ChargePaymentID text, ChargePreID text,
    KPRUserName varchar(50), FHRUserName varchar(50), SKRUserName varchar(50), MobilePhone varchar(50), SessionID varchar(100),
    IsAlipayCharge int, DBID int, CustomerEmail varchar(100), YFPDM varchar(50), YFPHM varchar(50), YFPID bigint, CHYY varchar(200),
    BillType int, TotalAmount numeric(18,2), TotalTax numeric(18,2), CreateDate timestamp DEFAULT now());
CREATE TABLE Wygl_Charge_DZFPBillDetail (
    ID serial PRIMARY KEY, FPQQLSH varchar(50), ChargeID bigint, SubjectName varchar(100),
    Amount numeric(18,2), TaxRate numeric(6,4), Tax numeric(18,2), AmountNoTax numeric(18,2));

-- The workflow database: BPMDBSetting.DBName names this schema.
CREATE SCHEMA IF NOT EXISTS BPMDB;
CREATE TABLE BPMDB.BPMInstTasks (TaskID bigint PRIMARY KEY, State varchar(50));
CREATE TABLE BPMDB.BPMInstProcSteps (StepID bigint PRIMARY KEY, TaskID bigint, SelAction varchar(50));
