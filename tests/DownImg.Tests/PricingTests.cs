/*
 * Builds a one-row Jgongshi template, installs it as JJmod.ds and prices a one-row prolist product
 * with it. It also checks the shipping and price formula evaluators and the lookup of the default
 * template. Formulas use bracketed placeholders that are filled with the row's values.
 */
using System.Data;
using Xunit;

namespace DownImg.Tests
{
    // Pricing templates (价格计算模板): JJmod formulas evaluated through the script-control replacement.
    public class PricingTests
    {
        /// <summary>
        /// Each line is {low,high}{formula}, and lines are separated by CRLF; a weight outside
        /// every band gets no shipping.
        /// </summary>
        private const string Yunfei = "{0,100}{[重量]*1.27536+15.79392}\r\n{100,510}{([重量]-100)*0.04187+28.429}";

        private static DataRow Template()
        {
            DataTable t = new DataTable("Jgongshi");
            foreach (string c in new[] { "jnumber", "jname", "jyunfeigs", "jjiagegs", "jMSRPtype", "jMSRPjiajabi", "jMSRPjiajashou", "jliyunbi", "jisdefault" })
            {
                t.Columns.Add(c);
            }
            // The template sets jisdefault to "1", jMSRPjiajabi to 3 and a profit rate of 0.2,
            // which the price formula reads as [利润率].
            t.Rows.Add("1", "系统预置", Yunfei, "([采购成本]+[国际运费])/1.55/(1-0.15-[利润率])", "1", "3", "10", "0.2", "1");
            DataSet ds = new DataSet();
            ds.Tables.Add(t);
            // The static JJmod.ds is replaced on each call, so a test sees only this template.
            JJmod.ds = ds;
            return t.Rows[0];
        }

        private static DataRow Product(string fromtype, string price, string weight)
        {
            DataTable t = new DataTable("prolist");
            t.Columns.Add("pfromtype"); t.Columns.Add("porigprice"); t.Columns.Add("lazadapackageweight"); t.Columns.Add("pchenbenjia");
            t.Rows.Add(fromtype, price, weight, price);
            return t.Rows[0];
        }

        [Fact]
        public void ReCalcPrice_prices_a_1688_row_by_its_template()
        {
            // Shipping for 50 g: 50*1.27536+15.79392 = 79.6; price (100+79.6)/1.55/0.65 = 178.26.
            int[] r = JJmod.reCalcPrice(Template(), Product("1688", "100", "50"));
            // 535 equals 178.26 times the template's jMSRPjiajabi of 3, rounded.
            Assert.Equal(new[] { 178, 0, 0, 535, 0, 0, 55 }, r);
        }

        [Fact]
        public void ReCalcPrice_rejects_a_weight_outside_every_shipping_band_and_unknown_sources()
        {
            DataRow jm = Template();
            // A weight of 600 is above the last band's upper bound of 510, so shipping is 0, and
            // the row below is then refused.
            Assert.Equal(0, JJmod.expressCalcGjyunfei(Yunfei, "600"));
            Assert.Null(JJmod.reCalcPrice(jm, Product("1688", "100", "600")));
            Assert.Null(JJmod.reCalcPrice(jm, Product("WISH", "100", "50")));
            Assert.Null(JJmod.reCalcPrice(null, Product("1688", "100", "50")));
        }

        [Fact]
        public void Formulas_drop_stray_text_and_fail_to_zero()
        {
            // (10+2.5)*2 = 25; the trailing " 元" is ignored.
            Assert.Equal(25, JJmod.expressCalcJiage("([采购成本]+[国际运费])*2 元", "10", "2.5", "0.2", "50"));
            // Placeholders without brackets are also filled: 4+2 = 6.
            Assert.Equal(6, JJmod.expressCalc("进货价+利润 abc", "4", "2", "0"));
            // An unbalanced parenthesis and an empty formula both give 0 rather than throwing.
            Assert.Equal(0, JJmod.expressCalcJiage("(采购成本", "10", "0", "0", "0"));
            Assert.Equal(0, JJmod.expressCalcJiage("", "10", "0", "0", "0"));
        }

        [Fact]
        public void Default_template_is_the_flagged_one_and_unknown_names_fall_back_to_it()
        {
            DataRow jm = Template();
            // Assert.Same demands the very DataRow held in JJmod.ds, not a copy.
            Assert.Same(jm, JJmod.getDefaultDR());
            Assert.Same(jm, JJmod.getCanuseJjmodData("不存在"));
        }
    }
}
