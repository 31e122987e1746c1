-- A few bills and charges for the example: bash run.sh example example/sample.sql 7 10 客户甲 1,2
INSERT INTO System_Department VALUES (10, '物业部', '公司/物业部');
INSERT INTO System_Users VALUES (7, '张三', 'zs');
INSERT INTO SH_StoreHouse VALUES (1, 'K1', '一号库', 10, 7);
INSERT INTO SH_StoreHouseBill (ID, BillNo, BillType, StoreHouseID, InOutOpdate, CreateUserID) VALUES
    (1, 'RK001', 1, 1, '2026-01-01', 7), (2, 'CK002', 2, 1, '2026-01-02', 7), (3, 'LY003', 3, 1, '2026-01-03', 7);
INSERT INTO Wygl_Charge_SysSubject VALUES ('WYF', '物业费', 0.06), ('SF', '水费', 0.13);
INSERT INTO Wygl_Charge_Payment VALUES (1, 'WYF', 106.00), (2, 'SF', 100.00);
