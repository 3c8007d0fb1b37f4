-- Sample school database, a plain SQL script: the SQL Server stand-in (stubs/SqlServer) runs it
-- into a new database file. Dates are written as "yyyy-MM-dd HH:mm:ss".
CREATE TABLE class (
    classid INT PRIMARY KEY,
    classname NVARCHAR(50) NOT NULL,
    teacher NVARCHAR(50)
);
CREATE TABLE student (
    studentid NVARCHAR(10) PRIMARY KEY,
    name NVARCHAR(50) NOT NULL,
    sex NVARCHAR(2),
    birthday DATETIME,
    classid INT,
    score FLOAT
);
INSERT INTO class VALUES (1, '一年级一班', '王老师');
INSERT INTO class VALUES (2, '一年级二班', '李老师');
INSERT INTO class VALUES (3, '一年级三班', '刘老师');
INSERT INTO student VALUES ('S001', '张三', '男', '2010-03-15 00:00:00', 1, 92.5);
INSERT INTO student VALUES ('S002', '李四', '女', '2010-07-02 00:00:00', 1, 88);
INSERT INTO student VALUES ('S003', '王五', '男', '2009-11-20 00:00:00', 2, 75.5);
INSERT INTO student VALUES ('S004', 'Mary Smith', '女', '2010-01-08 00:00:00', 2, NULL);
CREATE TABLE lesson (
    lessonid INT PRIMARY KEY,
    title NVARCHAR(50) NOT NULL,
    lessondate DATETIME,
    material NVARCHAR(400)
);
INSERT INTO lesson VALUES (1, '第1课', '2026-09-01 00:00:00', NULL);
INSERT INTO lesson VALUES (2, '第2课', '2026-09-02 00:00:00', NULL);
INSERT INTO lesson VALUES (3, '第3课', '2026-09-03 00:00:00', NULL);
INSERT INTO lesson VALUES (4, '第4课', '2026-09-04 00:00:00', NULL);
INSERT INTO lesson VALUES (5, '第5课', '2026-09-05 00:00:00', NULL);
INSERT INTO lesson VALUES (6, '第6课', '2026-09-06 00:00:00', NULL);
INSERT INTO lesson VALUES (7, '第7课', '2026-09-07 00:00:00', NULL);
INSERT INTO lesson VALUES (8, '第8课', '2026-09-08 00:00:00', NULL);
INSERT INTO lesson VALUES (9, '第9课', '2026-09-09 00:00:00', NULL);
INSERT INTO lesson VALUES (10, '第10课', '2026-09-10 00:00:00', NULL);
INSERT INTO lesson VALUES (11, '第11课', '2026-09-11 00:00:00', NULL);
INSERT INTO lesson VALUES (12, '第12课', '2026-09-12 00:00:00', NULL);
INSERT INTO lesson VALUES (13, '第13课', '2026-09-13 00:00:00', NULL);
INSERT INTO lesson VALUES (14, '第14课', '2026-09-14 00:00:00', NULL);
INSERT INTO lesson VALUES (15, '第15课', '2026-09-15 00:00:00', NULL);
INSERT INTO lesson VALUES (16, '第16课', '2026-09-16 00:00:00', NULL);
INSERT INTO lesson VALUES (17, '第17课', '2026-09-17 00:00:00', NULL);
INSERT INTO lesson VALUES (18, '第18课', '2026-09-18 00:00:00', NULL);
INSERT INTO lesson VALUES (19, '第19课', '2026-09-19 00:00:00', NULL);
INSERT INTO lesson VALUES (20, '第20课', '2026-09-20 00:00:00', NULL);
ALTER TABLE lesson ADD description NVARCHAR(20);
UPDATE lesson SET description = 'd' || lessonid;
