-- Tables and columns used by membermergpoint.aspx and its helper classes.
create table membergroup (
    MemberGroupID int not null primary key,
    MemberGroupName varchar(100) not null
);

create table members (
    MemberID int not null auto_increment primary key,
    MemberCode varchar(50) not null,
    MemberGroupID int not null default 0,
    MemberFirstName varchar(100) not null default '',
    MemberLastName varchar(100) not null default '',
    ExpireDate date null,
    Activated tinyint not null default 1,
    Deleted tinyint not null default 0,
    UpdateDate datetime null,
    key (MemberCode)
);

create table rewardpointsummary (
    MemberID int not null primary key,
    TotalPoint decimal(18,2) not null default 0,
    UpdateDate datetime null
);

create table rewardpointhistory (
    HistoryID varchar(50) not null primary key,
    HistoryComputerID int not null default 0,
    TransactionID int not null default 0,
    ComputerID int not null default 0,
    PointType int not null default 0,
    ShopID int not null default 0,
    ShopCode varchar(50) not null default '',
    ShopName varchar(200) not null default '',
    PointDate date null,
    PreviousPoint decimal(18,2) not null default 0,
    TotalPoint decimal(18,2) not null default 0,
    MemberID int not null,
    StaffID int not null default 0,
    HistoryDateTime datetime null,
    InsertAtHQDateTime datetime null,
    Reason varchar(255) not null default '',
    AlreadyExportToHQ tinyint not null default 0,
    key (MemberID)
);

create table redeempointordertransaction (
    TransactionID int not null auto_increment primary key,
    MemberID int not null,
    UpdateDate datetime null,
    key (MemberID)
);

create table errordetail (
    ErrorID int not null auto_increment primary key,
    ErrorSQL text not null,
    ErrorDateTime datetime not null
);
