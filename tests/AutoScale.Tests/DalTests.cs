/*
 * Checks that D_WordBank_XML reads every Word element, in document order, whether its fields are
 * attributes or child elements, and skips other elements. It also checks that a missing file still
 * yields an empty table with the LanguageText column. The DAL assembly is reached through an
 * extern alias. The temporary file gets a random name and is deleted in finally even when an
 * assertion fails.
 */
extern alias DAL;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using D_WordBank_XML = DAL::AutoScale.DAL.AWS.D_WordBank_XML;

namespace AutoScale.Tests
{
    public class DalTests
    {
        [Fact]
        public void XmlWordBankReadsEveryWordInBothLayouts()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Words>"
                + "<Word WordCode=\"F001\" LanguageCode=\"zh-CN\" LanguageText=\"配方\"/>"
                + "<Word><WordCode>F001</WordCode><LanguageCode>en-US</LanguageCode><LanguageText>Formula</LanguageText></Word>"
                + "<Note>no word here</Note></Words>");
            try
            {
                DataTable dt = null;
                new D_WordBank_XML()._ReadXmlToDtMultiWordBank(file, ref dt);

                Assert.Equal(new[] { "F001|zh-CN|配方", "F001|en-US|Formula" },
                    dt.AsEnumerable().Select(r => r.Field<string>("WordCode") + "|" + r.Field<string>("LanguageCode") + "|" + r.Field<string>("LanguageText")));

                DataTable missing = null;
                new D_WordBank_XML()._ReadXmlToDtMultiWordBank(file + ".none", ref missing);
                Assert.Empty(missing.Rows.Cast<DataRow>());
                Assert.True(missing.Columns.Contains("LanguageText"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
