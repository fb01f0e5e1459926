-- Schema of data\prodata.db; SQLiteHelper runs it when the database file does not exist yet.
CREATE TABLE prolist (
    number INTEGER PRIMARY KEY AUTOINCREMENT,
    pchecked BOOLEAN NOT NULL DEFAULT 0,
    pstatetype VARCHAR DEFAULT '',
    pstate VARCHAR DEFAULT '',
    pcancsv VARCHAR DEFAULT '',
    pupedimg VARCHAR DEFAULT '',
    pUPC VARCHAR DEFAULT '',
    pZUPC VARCHAR DEFAULT '',
    pusername VARCHAR DEFAULT '',
    padddate VARCHAR DEFAULT '',
    pjisangongshi VARCHAR DEFAULT '',
    poriglink VARCHAR DEFAULT '',
    prelalink VARCHAR DEFAULT '',
    ppid VARCHAR DEFAULT '',
    pfromtype VARCHAR DEFAULT '',
    ptagstable VARCHAR DEFAULT '',
    pidprefix VARCHAR DEFAULT '',
    plocalimgpath VARCHAR DEFAULT '',
    porigimgsurl VARCHAR DEFAULT '',
    pnewimgsurl VARCHAR DEFAULT '',
    pimgurl VARCHAR DEFAULT '',
    pnewtitle VARCHAR DEFAULT '',
    pnewtitleX VARCHAR DEFAULT '',
    pdescription VARCHAR DEFAULT '',
    ptags VARCHAR DEFAULT '',
    precmtags VARCHAR DEFAULT '',
    pcolors VARCHAR DEFAULT '',
    pfanyidcolors VARCHAR DEFAULT '',
    pcolormatch VARCHAR DEFAULT '',
    psizes VARCHAR DEFAULT '',
    pnewprice VARCHAR DEFAULT '',
    pshipfee VARCHAR DEFAULT '',
    poldshipfee VARCHAR DEFAULT '',
    porigprice VARCHAR DEFAULT '',
    pchenbenjia VARCHAR DEFAULT '',
    pkuchen VARCHAR DEFAULT '',
    pbrand VARCHAR DEFAULT '',
    pminshiptime VARCHAR DEFAULT '',
    pmaxshiptime VARCHAR DEFAULT '',
    punfanyiimgs VARCHAR DEFAULT '',
    lazadaisparent VARCHAR DEFAULT '',
    lazadaparentid VARCHAR DEFAULT '',
    lazadazhusku VARCHAR DEFAULT '',
    lazadaskuy VARCHAR DEFAULT '',
    lazadafujiaskucount VARCHAR DEFAULT '',
    lazadaskuimages VARCHAR DEFAULT '',
    lazadacolors VARCHAR DEFAULT '',
    lazadadescription VARCHAR DEFAULT '',
    lazadahighlight VARCHAR DEFAULT '',
    lazadaattributs VARCHAR DEFAULT '',
    lazadacategoryid VARCHAR DEFAULT '',
    lazadaprice VARCHAR DEFAULT '',
    lazadatax VARCHAR DEFAULT '',
    lazadapackageweight VARCHAR DEFAULT '',
    lazadapackagelength VARCHAR DEFAULT '',
    lazadapackageincluding VARCHAR DEFAULT '',
    lazadawarrantytype VARCHAR DEFAULT '',
    lazadawarrantyperiod VARCHAR DEFAULT '',
    lazadawarrantypolicy VARCHAR DEFAULT '',
    lazadapromprice VARCHAR DEFAULT '',
    lazadapromstart VARCHAR DEFAULT '',
    lazadapromend VARCHAR DEFAULT '',
    lazadapublishdate VARCHAR DEFAULT '',
    lazadapublishresult VARCHAR DEFAULT ''
);
CREATE TABLE Jgongshi (
    jnumber INTEGER PRIMARY KEY AUTOINCREMENT,
    jname VARCHAR UNIQUE,
    jyunfeigs VARCHAR DEFAULT '',
    jjiagegs VARCHAR DEFAULT '',
    jprfix VARCHAR DEFAULT 'UID',
    jlastHuohao VARCHAR DEFAULT '0',
    jkuchen VARCHAR DEFAULT '100',
    jpkghight VARCHAR DEFAULT '5',
    jpkgwidth VARCHAR DEFAULT '10',
    jpkglength VARCHAR DEFAULT '20',
    jMSRPtype VARCHAR DEFAULT '1',
    jMSRPjiajabi VARCHAR DEFAULT '3',
    jMSRPjiajashou VARCHAR DEFAULT '10',
    jliyunbi VARCHAR DEFAULT '1',
    jisdefault VARCHAR DEFAULT '0',
    jdianhao VARCHAR DEFAULT ''
);
-- The preset template: the shipping bands and price formula that JiJiaMD gives a new template, with a
-- profit rate of 0.4 (with 1 the formula's divisor 1-0.15-[利润率] is negative).
INSERT INTO Jgongshi (jname, jyunfeigs, jjiagegs, jliyunbi) VALUES ('系统预置',
    '{0,100}{[重量]*1.27536+15.79392}' || char(13, 10) || '{100,510}{([重量]-100)*0.04187+28.429}' || char(13, 10) || '{510,1010}{([重量]-510)*0.06087+60.8724}' || char(13, 10) || '{1010,1000000}{([重量]-1010)*0.06341+95.2241}',
    '([采购成本]+[国际运费])/1.55/(1-0.15-[利润率])', '0.4');
CREATE TABLE rlinkrecord (
    rusername VARCHAR,
    rlink VARCHAR,
    UNIQUE (rusername, rlink)
);
CREATE TABLE delminiimg (
    number INTEGER PRIMARY KEY AUTOINCREMENT,
    iminiurl VARCHAR
);
CREATE TABLE dscmodel (
    dname VARCHAR,
    dtitle VARCHAR,
    ddscription VARCHAR,
    dtags VARCHAR
);
CREATE TABLE Category (
    CateName VARCHAR,
    ChineseName VARCHAR
);
CREATE TABLE tagstable (
    number INTEGER PRIMARY KEY AUTOINCREMENT,
    kname VARCHAR UNIQUE
);
