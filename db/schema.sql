-- Schema of the system-management layer: every table and view that GarveVik.Biz.SysManage reads or
-- writes, with the columns its SQL names. Loaded by db/start.sh into MariaDB (the SQL Server stand-in).

-- Units, departments, persons
CREATE TABLE sys_unit (UnitID DECIMAL(18,0) NOT NULL PRIMARY KEY, UnitName VARCHAR(200), UnitSysCode VARCHAR(100),
  FatherUnitID DECIMAL(18,0), UnitLevel INT, IsLeaf INT, Sequence INT, Mnemonics VARCHAR(50), OrganCode VARCHAR(20),
  Enable INT NOT NULL DEFAULT 1);
CREATE TABLE sys_dept (DeptID DECIMAL(18,0) NOT NULL PRIMARY KEY, DeptName VARCHAR(200), DeptUserCode VARCHAR(50),
  DeptSysCode VARCHAR(100), UnitID DECIMAL(18,0), FatherDeptID DECIMAL(18,0), DeptLevel INT, IsLeaf INT, Sequence INT,
  Enable INT NOT NULL DEFAULT 1);
CREATE TABLE sys_person (PersonID DECIMAL(18,0) NOT NULL PRIMARY KEY, PersonName VARCHAR(100), PersonUserCode VARCHAR(50),
  UnitID DECIMAL(18,0), DeptID DECIMAL(18,0), PersonPositionID VARCHAR(50), PersonLevel VARCHAR(50),
  Enable INT NOT NULL DEFAULT 1);
CREATE TABLE sys_code_personposition (PersonPositionCode VARCHAR(50) NOT NULL PRIMARY KEY, PersonPositionName VARCHAR(100));
CREATE TABLE sys_code_personlevel (PersonLevelID VARCHAR(50) NOT NULL PRIMARY KEY, PersonLevelName VARCHAR(100));
CREATE TABLE sys_codetable (CodeType VARCHAR(50) NOT NULL, Code VARCHAR(50) NOT NULL, CodeName VARCHAR(200),
  IsSys INT NOT NULL DEFAULT 1, Enable INT NOT NULL DEFAULT 1, PRIMARY KEY (CodeType, Code));
CREATE TABLE sys_reginfo (UintName VARCHAR(200) NOT NULL PRIMARY KEY, RegInfo TEXT);

-- Users, roles and rights
CREATE TABLE sys_user (UserID VARCHAR(50) NOT NULL PRIMARY KEY, UserName VARCHAR(100), UserPsw VARCHAR(200),
  UserCode VARCHAR(50), Mnemonics VARCHAR(50), UnitID DECIMAL(18,0), PersonID DECIMAL(18,0), Enable INT NOT NULL DEFAULT 1);
CREATE TABLE sys_userextinfo (UserID VARCHAR(50) NOT NULL PRIMARY KEY, LoginUnitID DECIMAL(18,0), Left01 VARCHAR(200),
  DogInfo VARCHAR(200));
CREATE TABLE sys_role (RoleID VARCHAR(50) NOT NULL PRIMARY KEY, RoleName VARCHAR(100), UnitID DECIMAL(18,0),
  Enable INT NOT NULL DEFAULT 1);
CREATE TABLE sys_roleuserrelation (RoleID VARCHAR(50) NOT NULL, UserID VARCHAR(50) NOT NULL, PRIMARY KEY (RoleID, UserID));
CREATE TABLE sys_roleunitrelation (RoleID VARCHAR(50) NOT NULL, UnitID DECIMAL(18,0) NOT NULL, PRIMARY KEY (RoleID, UnitID));
CREATE TABLE sys_rolefunctionunitrelation (RoleID VARCHAR(50) NOT NULL, UnitID DECIMAL(18,0) NOT NULL,
  FunctionName VARCHAR(100) NOT NULL, PRIMARY KEY (RoleID, UnitID, FunctionName));
CREATE TABLE sys_userunitrelation (UserID VARCHAR(50) NOT NULL, UnitID DECIMAL(18,0) NOT NULL, PRIMARY KEY (UserID, UnitID));
CREATE TABLE sys_userfunctionunitrelation (UserID VARCHAR(50) NOT NULL, UnitID DECIMAL(18,0) NOT NULL,
  FunctionName VARCHAR(100) NOT NULL, PRIMARY KEY (UserID, UnitID, FunctionName));
CREATE TABLE sys_functiongrant (UserID VARCHAR(50) NOT NULL, UnitID DECIMAL(18,0) NOT NULL, PRIMARY KEY (UserID, UnitID));

-- Workflow
CREATE TABLE sys_flow (FlowId DECIMAL(18,0) NOT NULL PRIMARY KEY, FlowName VARCHAR(200), FlowUnitRange DECIMAL(18,0),
  FlowSubSys VARCHAR(50), FlowHtml TEXT, IsUsed INT NOT NULL DEFAULT 1);
CREATE TABLE sys_flownode (NodeId DECIMAL(18,0) NOT NULL PRIMARY KEY, FlowId DECIMAL(18,0), NodeName VARCHAR(200),
  NodeType VARCHAR(20), NodeDescription VARCHAR(500), NodeLeftPoint DECIMAL(18,2), NodeTopPoint DECIMAL(18,2),
  FunctionId VARCHAR(100), FunctionRoleId VARCHAR(200));
CREATE TABLE sys_flowarrow (ArrowId DECIMAL(18,0) NOT NULL PRIMARY KEY, FlowId DECIMAL(18,0), BeginNode DECIMAL(18,0),
  EndNode DECIMAL(18,0), BeginPos VARCHAR(20), EndPos VARCHAR(20), LeftPos DECIMAL(18,2), TopPos DECIMAL(18,2),
  XPos DECIMAL(18,2), YPos DECIMAL(18,2));
CREATE TABLE sys_flowcondition (ConditionId DECIMAL(18,0) NOT NULL PRIMARY KEY, FlowId DECIMAL(18,0), ArrowId DECIMAL(18,0),
  ParaName VARCHAR(100), Connection VARCHAR(10), LeftBracket VARCHAR(10), Operator VARCHAR(10),
  ConditionValue VARCHAR(200), RightBracket VARCHAR(10));
CREATE TABLE sys_flowpara (FlowId DECIMAL(18,0) NOT NULL, ParaName VARCHAR(100) NOT NULL, ParaType VARCHAR(20),
  PRIMARY KEY (FlowId, ParaName));
CREATE TABLE sys_flowfunctionrole (RoleID VARCHAR(50) NOT NULL PRIMARY KEY, RoleName VARCHAR(100), Mnemonics VARCHAR(50),
  Sequence DECIMAL(18,0), Enable INT NOT NULL DEFAULT 1);
CREATE TABLE sys_funroleuserrelation (RoleID VARCHAR(50) NOT NULL, UserID VARCHAR(50) NOT NULL, PRIMARY KEY (RoleID, UserID));
CREATE TABLE sys_flowfunctionrole_new (PostID DECIMAL(18,0) NOT NULL PRIMARY KEY, PostName VARCHAR(100),
  FunctionId VARCHAR(100), PriorityLevel INT, FinUnitID DECIMAL(18,0), Status INT NOT NULL DEFAULT 1,
  Enable INT NOT NULL DEFAULT 1);
CREATE TABLE sys_funroleuserrelation_new (PostID DECIMAL(18,0) NOT NULL, UserID VARCHAR(50) NOT NULL, PRIMARY KEY (PostID, UserID));

-- System services
CREATE TABLE sys_seq (SeqName VARCHAR(200) NOT NULL PRIMARY KEY, SeqValue INT NOT NULL);
CREATE TABLE sys_idmanager (ManagerName VARCHAR(100) NOT NULL PRIMARY KEY, ManagerStep INT);
CREATE TABLE sys_idmanagerstep (ManagerName VARCHAR(100) NOT NULL, StepNo INT NOT NULL, StepBit INT,
  PRIMARY KEY (ManagerName, StepNo));
CREATE TABLE sys_logs (ID DECIMAL(18,0) NOT NULL PRIMARY KEY, SubSystemName VARCHAR(50), RecDate DATETIME,
  UserID VARCHAR(50), UserName VARCHAR(100), OperateItem VARCHAR(1000), UserIP VARCHAR(50), UserMAC VARCHAR(50),
  UserMachine VARCHAR(100));
CREATE TABLE sys_parasetting (SubSysName VARCHAR(50) NOT NULL, ParaName VARCHAR(100) NOT NULL, UnitID DECIMAL(18,0) NOT NULL,
  ParaValue VARCHAR(1000), PRIMARY KEY (SubSysName, ParaName, UnitID));
CREATE TABLE sys_desktop (DeskId DECIMAL(18,0) NOT NULL PRIMARY KEY, UserId VARCHAR(50), UnitId DECIMAL(18,0),
  FuntionType VARCHAR(50), SubSysName VARCHAR(50));

-- Asset tables that the methods join or check
CREATE TABLE ast_unit (AstUnitID DECIMAL(18,0) NOT NULL PRIMARY KEY, UnitType VARCHAR(50), Left01 VARCHAR(50),
  Enable INT NOT NULL DEFAULT 1);
CREATE TABLE ast_dept (AstDeptID DECIMAL(18,0) NOT NULL PRIMARY KEY, PersonNumInLaw INT);
CREATE TABLE ast_person (AstPersonID DECIMAL(18,0) NOT NULL PRIMARY KEY, Left01 VARCHAR(50), Left02 VARCHAR(200),
  Left03 VARCHAR(200), Left06 VARCHAR(200), MobilePhone VARCHAR(50), VirtualPhone VARCHAR(50), OfficePhone VARCHAR(50));
CREATE TABLE ast_cardmain (CardID DECIMAL(18,0) NOT NULL PRIMARY KEY, PersonID DECIMAL(18,0), ManagerID DECIMAL(18,0),
  Enable INT NOT NULL DEFAULT 1);
CREATE VIEW v_ast_cardinfo_q AS SELECT CardID, PersonID, ManagerID FROM ast_cardmain;
CREATE TABLE ast_changemain (ChangeID DECIMAL(18,0) NOT NULL PRIMARY KEY, OldDeptID DECIMAL(18,0), NewDeptID DECIMAL(18,0),
  OldPersonID DECIMAL(18,0), NewPersonID DECIMAL(18,0), Enable INT NOT NULL DEFAULT 1);

-- Audits: the first three kinds by flow node, the _new kinds by post
-- MakerDate holds yyyyMMdd text: GetWaitAuditNum compares it with today's date in that form.
CREATE TABLE ast_cfgaudit (AuditID DECIMAL(18,0) NOT NULL PRIMARY KEY, ApplyUnitID DECIMAL(18,0), MakerDate CHAR(8));
CREATE TABLE ast_cfgauditdetail (AuditID DECIMAL(18,0) NOT NULL, CurNodeID DECIMAL(18,0) NOT NULL, IsAudit INT NOT NULL DEFAULT 0,
  PRIMARY KEY (AuditID, CurNodeID));
CREATE TABLE ast_leaseaudit LIKE ast_cfgaudit;
CREATE TABLE ast_leaseauditdetail LIKE ast_cfgauditdetail;
CREATE TABLE ast_disposeaudit LIKE ast_cfgaudit;
CREATE TABLE ast_disposeauditdetail LIKE ast_cfgauditdetail;
CREATE TABLE ast_cfgaudit_new (AuditID DECIMAL(18,0) NOT NULL PRIMARY KEY, AuditCode VARCHAR(50), ApplyUnitID DECIMAL(18,0),
  Abstract VARCHAR(500), UnitMaker VARCHAR(50), FinMaker VARCHAR(50), Declarer VARCHAR(50), DeclareDate DATETIME,
  IsEndAudit INT NOT NULL DEFAULT 0, Enable INT NOT NULL DEFAULT 1);
CREATE TABLE ast_cfgauditdetail_new (AuditItemID DECIMAL(18,0) NOT NULL PRIMARY KEY, AuditID DECIMAL(18,0),
  AuditUnitID DECIMAL(18,0), NowPostID DECIMAL(18,0), NowAuditorID VARCHAR(50), NowAuditIdear VARCHAR(500),
  NextAuditItemID DECIMAL(18,0), AuditDate DATETIME, NextPostID DECIMAL(18,0), NextAuditorID VARCHAR(50));
CREATE TABLE ast_leaseaudit_new LIKE ast_cfgaudit_new;
CREATE TABLE ast_leaseauditdetail_new LIKE ast_cfgauditdetail_new;
CREATE TABLE ast_disposeaudit_new LIKE ast_cfgaudit_new;
CREATE TABLE ast_disposeauditdetail_new LIKE ast_cfgauditdetail_new;
