-- The GTD database on MariaDB (the stand-in for the product's database server): one row per GTD order and day,
-- the three stored procedures that GTDOrderDetails.aspx calls, and sample rows. start.sh loads it anew.
DROP DATABASE IF EXISTS gtd;
CREATE DATABASE gtd;
USE gtd;

CREATE TABLE gtd_orders (
    `GTD Order ID` VARCHAR(20), `Date` DATE, `Order Entry Time` VARCHAR(8), `User Id` VARCHAR(20), `Group` VARCHAR(20),
    `Exchange` VARCHAR(10), `Member Id` VARCHAR(20), `Trader Id` VARCHAR(20), `Instrument Type` VARCHAR(10),
    `Instrument Name` VARCHAR(40), `Code` VARCHAR(20), `Symbol` VARCHAR(20), `Series` VARCHAR(10), `Strike Price` DECIMAL(12,2),
    `Option Type` VARCHAR(4), `Order Type` VARCHAR(10), `Buy/Sell` VARCHAR(4), `Total Quantity` INT, `Price` DECIMAL(12,2),
    `SLTriggerPrice` DECIMAL(12,2), `TargetPrice` DECIMAL(12,2), `TargetTriggerPrice` DECIMAL(12,2), `PRO/CLI` VARCHAR(3),
    `Client` VARCHAR(20), `Exchange Order Number` VARCHAR(20), `Client Order Number` VARCHAR(20), `Settlor` VARCHAR(20),
    `User Remarks` VARCHAR(100), `Part Type` VARCHAR(10), `Validity` VARCHAR(10), `Good Till Date` DATE,
    `GTD Order Status` VARCHAR(20), `Status` VARCHAR(20), `Quantity Open` INT, `Quantity Executed` INT,
    `Prev Traded Quantity` INT, `Reason` VARCHAR(100)
);

INSERT INTO gtd_orders VALUES
('GTD1001', '2026-12-01', '09:15:05', 'U1', 'G1', 'NSE', 'M01', 'T01', 'EQ', 'Infosys Ltd', '1594', 'INFY', 'EQ', 0, '', 'LIMIT', 'BUY',
 100, 1500, 1490, 1600, 1595, 'CLI', 'C100', 'NX1', 'CO1', 'S01', 'buy on dip', 'CM', 'GTD', '2026-12-31', 'Completed', 'Cancelled', 60, 40, 0, 'Day end'),
('GTD1001', '2026-12-02', '09:15:02', 'U1', 'G1', 'NSE', 'M01', 'T01', 'EQ', 'Infosys Ltd', '1594', 'INFY', 'EQ', 0, '', 'LIMIT', 'BUY',
 100, 1500, 1490, 1600, 1595, 'CLI', 'C100', 'NX2', 'CO2', 'S01', 'buy on dip', 'CM', 'GTD', '2026-12-31', 'Completed', 'Executed', 0, 60, 40, ''),
('GTD1002', '2026-12-03', '10:01:00', 'U1', 'G1', 'NSE', 'M01', 'T01', 'EQ', 'Tata Consultancy', '11536', 'TCS', 'EQ', 0, '', 'LIMIT', 'SELL',
 10, 3900, 0, 0, 0, 'PRO', '', 'NX3', 'CO3', 'S01', '', 'CM', 'GTD', '2026-12-20', 'Active', 'Open', 10, 0, 0, ''),
('GTD2001', '2026-12-01', '11:30:00', 'U2', 'G2', 'BSE', 'M02', 'T02', 'EQ', 'Reliance Industries', '500325', 'RELIANCE', 'A', 0, '', 'LIMIT', 'BUY',
 50, 1250, 0, 0, 0, 'CLI', 'C200', 'BX1', 'CO4', 'S02', '', 'CM', 'GTD', '2026-12-15', 'Active', 'Open', 50, 0, 0, '');

-- Each procedure gets its values as text, from and to as mm/dd/yyyy; TotalCount counts the rows before paging,
-- Id numbers them from 1, and page pg (from 1) holds cnt rows. Dates come back as mm-dd-yyyy.
CREATE PROCEDURE stp_GTDOrderBook(procli VARCHAR(20), gid VARCHAR(20), uid VARCHAR(20), mktseg VARCHAR(20),
    from_date VARCHAR(20), to_date VARCHAR(20), validity VARCHAR(20), pg VARCHAR(10), cnt VARCHAR(10))
SELECT TotalCount, Id, DATE_FORMAT(`Date`, '%m-%d-%Y') `Date`, `Order Entry Time`, `GTD Order ID`, `Exchange`, `Symbol`,
    `Series`, `Buy/Sell`, `Total Quantity`, `Price`, `SLTriggerPrice`, `TargetPrice`, `TargetTriggerPrice`, `GTD Order Status`,
    `Status`, `Quantity Open`, `Quantity Executed`, `Prev Traded Quantity`
FROM (SELECT COUNT(*) OVER () TotalCount, ROW_NUMBER() OVER (ORDER BY `Date`, `Order Entry Time`) Id, o.* FROM gtd_orders o
    WHERE (procli = '' OR `PRO/CLI` = procli) AND (gid = '' OR `Group` = gid) AND (uid = '' OR `User Id` = uid)
    AND (mktseg = '' OR `Exchange` = mktseg) AND (validity = '' OR `Validity` = validity)
    AND (from_date = '' OR `Date` >= STR_TO_DATE(from_date, '%m/%d/%Y'))
    AND (to_date = '' OR `Date` <= STR_TO_DATE(to_date, '%m/%d/%Y'))) t
WHERE Id > (pg - 1) * cnt AND Id <= pg * cnt;

CREATE PROCEDURE stp_GTDOrderSummery(oid VARCHAR(20), pg VARCHAR(10), cnt VARCHAR(10))
SELECT TotalCount, Id, DATE_FORMAT(`Date`, '%m-%d-%Y') `Date`, `Order Entry Time`, `GTD Order ID`, `Exchange Order Number`,
    `Client Order Number`, `Exchange`, `Symbol`, `Series`, `Buy/Sell`, `Total Quantity`, `Price`, `SLTriggerPrice`,
    `TargetPrice`, `TargetTriggerPrice`, `GTD Order Status`, `Status`, `Quantity Open`, `Quantity Executed`, `Prev Traded Quantity`
FROM (SELECT COUNT(*) OVER () TotalCount, ROW_NUMBER() OVER (ORDER BY `Date`) Id, o.* FROM gtd_orders o
    WHERE `GTD Order ID` = oid) t
WHERE Id > (pg - 1) * cnt AND Id <= pg * cnt;

CREATE PROCEDURE stp_GTDOrderDetail(oid VARCHAR(20), dt VARCHAR(20), pg VARCHAR(10), cnt VARCHAR(10))
SELECT TotalCount, Id, `User Id`, `Group`, `Exchange`, `Member Id`, `Trader Id`, `Instrument Type`, `Instrument Name`, `Code`,
    `Symbol`, `Series`, `Strike Price`, `Option Type`, `Order Type`, `Buy/Sell`, `Total Quantity`, `Quantity Open`,
    `Quantity Executed`, `Price`, `SLTriggerPrice`, `TargetPrice`, `TargetTriggerPrice`, `PRO/CLI`, `Client`,
    `Exchange Order Number`, `Client Order Number` `Cli Order Number`,
    CONCAT(DATE_FORMAT(`Date`, '%m-%d-%Y'), ' ', `Order Entry Time`) `Time`, `Settlor`, `User Remarks`, `Part Type`,
    `Validity`, DATE_FORMAT(`Good Till Date`, '%m-%d-%Y') `Good Till Date`, `Status`, `Reason`
FROM (SELECT COUNT(*) OVER () TotalCount, ROW_NUMBER() OVER (ORDER BY `Order Entry Time`) Id, o.* FROM gtd_orders o
    WHERE `GTD Order ID` = oid AND `Date` = STR_TO_DATE(dt, '%m/%d/%Y')) t
WHERE Id > (pg - 1) * cnt AND Id <= pg * cnt;
