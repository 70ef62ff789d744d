-- PPprintDB 调用的表和存储过程 (MariaDB / MySQL)

CREATE TABLE IF NOT EXISTS web_config (
  id INT AUTO_INCREMENT PRIMARY KEY,
  keyname VARCHAR(64) NOT NULL UNIQUE,
  keyvalue TEXT
);

-- 打印店铺
CREATE TABLE IF NOT EXISTS pp_print_seller (
  id INT AUTO_INCREMENT PRIMARY KEY,
  email VARCHAR(128) NOT NULL UNIQUE,
  pwd VARCHAR(128) NOT NULL
);

-- 打印订单；email 是订单分配给的店铺（由网站分配），complete 店铺已完成
CREATE TABLE IF NOT EXISTS pp_print_order (
  id INT AUTO_INCREMENT PRIMARY KEY,
  code VARCHAR(64) NOT NULL UNIQUE,
  name VARCHAR(64),
  phone VARCHAR(32),
  address VARCHAR(255),
  cur_status VARCHAR(32),
  pay_status VARCHAR(32),
  note VARCHAR(255),
  printfiles TEXT,
  fee FLOAT,
  postfee FLOAT,
  time DATETIME,
  email VARCHAR(128),
  complete TINYINT NOT NULL DEFAULT 0
);

DELIMITER //

CREATE OR REPLACE PROCEDURE pp_getConfig(IN keyname VARCHAR(64))
BEGIN
  SELECT c.id, c.keyname, c.keyvalue FROM web_config c WHERE c.keyname = keyname;
END //

CREATE OR REPLACE PROCEDURE pp_saveConfig(IN keyname VARCHAR(64), IN keyvalue TEXT)
BEGIN
  INSERT INTO web_config (keyname, keyvalue) VALUES (keyname, keyvalue)
    ON DUPLICATE KEY UPDATE keyvalue = keyvalue;
END //

CREATE OR REPLACE PROCEDURE pp_getPrintSeller(IN email VARCHAR(128), IN pwd VARCHAR(128))
BEGIN
  SELECT s.email FROM pp_print_seller s WHERE s.email = email AND s.pwd = pwd;
END //

CREATE OR REPLACE PROCEDURE pp_addPrintOrder(IN code VARCHAR(64), IN name VARCHAR(64), IN phone VARCHAR(32),
  IN address VARCHAR(255), IN cur_status VARCHAR(32), IN pay_status VARCHAR(32), IN note VARCHAR(255),
  IN printfiles TEXT, IN fee FLOAT, IN postfee FLOAT)
BEGIN
  INSERT INTO pp_print_order (code, name, phone, address, cur_status, pay_status, note, printfiles, fee, postfee, time)
    VALUES (code, name, phone, address, cur_status, pay_status, note, printfiles, fee, postfee, NOW());
END //

CREATE OR REPLACE PROCEDURE pp_updatePrintStatus(IN code VARCHAR(64), IN name VARCHAR(64), IN phone VARCHAR(32),
  IN address VARCHAR(255), IN cur_status VARCHAR(32), IN pay_status VARCHAR(32), IN fee FLOAT, IN postfee FLOAT)
BEGIN
  UPDATE pp_print_order o SET o.name = name, o.phone = phone, o.address = address, o.cur_status = cur_status,
    o.pay_status = pay_status, o.fee = fee, o.postfee = postfee
    WHERE o.code = code;
END //

-- 空的条件 匹配所有
CREATE OR REPLACE PROCEDURE pp_getPrintOrders(IN code VARCHAR(64), IN phone VARCHAR(32), IN cur_status VARCHAR(32),
  IN pay_status VARCHAR(32))
BEGIN
  SELECT o.* FROM pp_print_order o
    WHERE (IFNULL(code, '') = '' OR o.code = code) AND (IFNULL(phone, '') = '' OR o.phone = phone)
      AND (IFNULL(cur_status, '') = '' OR o.cur_status = cur_status)
      AND (IFNULL(pay_status, '') = '' OR o.pay_status = pay_status);
END //

CREATE OR REPLACE PROCEDURE pp_getAllocatePrintOrder(IN email VARCHAR(128), IN pwd VARCHAR(128))
BEGIN
  SELECT o.* FROM pp_print_order o JOIN pp_print_seller s ON s.email = o.email
    WHERE s.email = email AND s.pwd = pwd AND o.complete = 0;
END //

CREATE OR REPLACE PROCEDURE pp_completePrintOrder(IN email VARCHAR(128), IN code VARCHAR(64))
BEGIN
  UPDATE pp_print_order o SET o.complete = 1 WHERE o.email = email AND o.code = code;
END //

-- 店铺拒绝订单：订单不再分配给该店铺
CREATE OR REPLACE PROCEDURE pp_deletePrintOrder(IN email VARCHAR(128), IN code VARCHAR(64))
BEGIN
  UPDATE pp_print_order o SET o.email = NULL WHERE o.email = email AND o.code = code;
END //

CREATE OR REPLACE PROCEDURE pp_getAllocateHistoryPrinterOrder(IN email VARCHAR(128), IN pwd VARCHAR(128),
  IN stime DATETIME, IN etime DATETIME)
BEGIN
  SELECT o.* FROM pp_print_order o JOIN pp_print_seller s ON s.email = o.email
    WHERE s.email = email AND s.pwd = pwd AND o.complete = 1 AND o.time BETWEEN stime AND etime;
END //

-- 替身：支付由网站和支付服务商处理，不是本程序的；这里不把任何订单标记为已支付
CREATE OR REPLACE PROCEDURE pp_updatePrintPayStatus()
BEGIN
  DO 0;
END //

DELIMITER ;
