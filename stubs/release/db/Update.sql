-- 升级包替身(stub):db/Update.DB 的内容,由 stubs/serve.sh 生成
CREATE TABLE UpdateSQL(VerNo INTEGER, Sqlstr TEXT);
INSERT INTO UpdateSQL VALUES(101, 'CREATE TABLE Setting(Name TEXT, Value TEXT);INSERT INTO Setting VALUES(''Version'', ''1.0.1'');');
