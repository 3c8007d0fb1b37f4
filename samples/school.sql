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
INSERT INTO student VALUES ('S001', '张三', '男', '2010-03-15 00:00:00', 1, 92.5);
INSERT INTO student VALUES ('S002', '李四', '女', '2010-07-02 00:00:00', 1, 88);
INSERT INTO student VALUES ('S003', '王五', '男', '2009-11-20 00:00:00', 2, 75.5);
INSERT INTO student VALUES ('S004', 'Mary Smith', '女', '2010-01-08 00:00:00', 2, NULL);
