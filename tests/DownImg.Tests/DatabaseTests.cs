/*
 * The first test expects the database file given by TestDatabase to be absent until
 * JJmod.jmRefresh creates it from the schema. The tests then read and write that file through
 * SQLiteHelper, JJmod and DBoprations. They check the preset pricing template, the column defaults
 * of a new template, one link record per user, and the full and partial saves of a product row.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace DownImg.Tests
{
    // The shipped schema creating a new database through SQLiteHelper, and the DBoprations saves.
    public class DatabaseTests : TestDatabase
    {
        [Fact]
        public void First_use_creates_the_database_from_the_schema_with_a_working_preset_template()
        {
            Assert.False(File.Exists(dbFile));
            JJmod.jmRefresh();
            Assert.True(File.Exists(dbFile));
            DataRow jm = JJmod.getDefaultDR();
            // The preset template carries this name and must come back as the default one.
            Assert.Equal("系统预置", jm["jname"].ToString());
            DataRow row = InsertRow("pfromtype,porigprice,lazadapackageweight", "'1688','100','50'");
            // A 1688 row with original price 100 and package weight 50 must price to a non-null
            // result against the preset formulas. Afterwards pchecked is expected still false, and
            // no row in the table is checked.
            Assert.NotNull(JJmod.reCalcPrice(jm, row));
            Assert.False((bool)row["pchecked"]);
            Assert.Empty(row.Table.Select("pchecked=true"));
        }

        [Fact]
        public void A_new_template_gets_the_defaults_and_a_link_is_recorded_once_per_user()
        {
            string id = SQLiteHelper.InsertAndReturnID("INSERT INTO Jgongshi (jname, jyunfeigs,jjiagegs) VALUES ('新模板','a','b');select last_insert_rowid();");
            Assert.NotEqual("", id);
            DataRow t = SQLiteHelper.ExecuteDataSet("select * from Jgongshi where jnumber=" + id).Tables[0].Rows[0];
            // Only jname and the two formulas are inserted, so these values must come from the
            // schema's defaults. For example, stock is 100 and the package is 5 by 10 by 20.
            Assert.Equal(new[] { "UID", "0", "100", "5", "10", "20", "1", "3", "10", "1", "0" },
                new[] { "jprfix", "jlastHuohao", "jkuchen", "jpkghight", "jpkgwidth", "jpkglength", "jMSRPtype", "jMSRPjiajabi", "jMSRPjiajashou", "jliyunbi", "jisdefault" }.Select(c => t[c].ToString()));
            // A failing insert is expected to give an empty string rather than throw.
            Assert.Equal("", SQLiteHelper.InsertAndReturnID("INSERT INTO nosuchtable (a) VALUES (1);select last_insert_rowid();"));

            SQLiteHelper.ExecuteNonQuery("INSERT INTO rlinkrecord(rusername, rlink) VALUES ('alice','https://detail.1688.com/offer/1.html')");
            // The test expects the schema to reject the same user and link twice. A different user
            // with the same link must still insert one row.
            Assert.ThrowsAny<Exception>(() => SQLiteHelper.ExecuteNonQuery("INSERT INTO rlinkrecord(rusername, rlink) VALUES ('alice','https://detail.1688.com/offer/1.html')"));
            Assert.Equal(1, SQLiteHelper.ExecuteNonQuery("INSERT INTO rlinkrecord(rusername, rlink) VALUES ('bob','https://detail.1688.com/offer/1.html')"));
        }

        [Fact]
        public void Row_saves_write_back_the_columns_the_jobs_change()
        {
            DataRow row = InsertRow("pstate,pnewtitle", "'','old'");
            string number = row["number"].ToString();
            row["pnewtitle"] = "it's new";
            row["pstate"] = "采集完成";
            // Returns the count of rows written. The apostrophe in the title checks that the value
            // survives quoting.
            Assert.Equal(1, DBoprations.saveRowToDBprolist(row));
            Assert.Equal("it's new", LoadRow(number)["pnewtitle"].ToString());

            row["pcancsv"] = "无图片";
            row["pnewtitle"] = "not saved";
            // Only the listed columns are written, so the changed pnewtitle keeps its saved value.
            Assert.Equal(1, DBoprations.SavePartRowToDBprolist(row, new[] { "pcancsv" }));
            DataRow back = LoadRow(number);
            Assert.Equal("无图片", back["pcancsv"].ToString());
            Assert.Equal("it's new", back["pnewtitle"].ToString());
            // A column list of only number and pchecked is expected to give -2.
            Assert.Equal(-2, DBoprations.SavePartRowToDBprolist(row, new[] { "number", "pchecked" }));
        }
    }
}
