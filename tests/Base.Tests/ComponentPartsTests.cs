/*
 * Checks that showing a form built on IFrmTemp replaces its control and menu texts with words from
 * the Redis hash named by FrmLanguage, and hides menu items whose Tag is not in FrmAutoList. The
 * test seeds that hash in Redis database 15, shows a small form, then reads back its texts and
 * each menu item's Available flag.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ComponentParts;
using RedisService.Redis;
using Xunit;

namespace Base.Tests
{
    /// <summary>
    /// Tests in one xunit collection never run in parallel, so these tests and the Redis service
    /// tests do not change the same server at the same time.
    /// </summary>
    [Collection("redis")]
    public class ComponentPartsTests
    {
        /// <summary>
        /// Three controls and a context menu whose items are tagged "Add", "Delete" and an empty
        /// string; the asserts show an empty Tag is never hidden.
        /// </summary>
        class FrmTest : IFrmTemp
        {
            public Label lblTitle = new Label { Name = "lblTitle", Text = "title" };
            public Button btnSave = new Button { Name = "btnSave", Text = "save" };
            public Label lblOther = new Label { Name = "lblOther", Text = "other" };
            private ContextMenuStrip cms = new ContextMenuStrip();
            public ToolStripMenuItem miAdd = new ToolStripMenuItem { Name = "miAdd", Text = "add", Tag = "Add" };
            public ToolStripMenuItem miDelete = new ToolStripMenuItem { Name = "miDelete", Text = "delete", Tag = "Delete" };
            public ToolStripMenuItem miRefresh = new ToolStripMenuItem { Name = "miRefresh", Text = "refresh", Tag = "" };

            public FrmTest()
            {
                Name = "FrmTest";
                Controls.AddRange(new Control[] { lblTitle, btnSave, lblOther });
                cms.Items.AddRange(new ToolStripItem[] { miAdd, new ToolStripSeparator(), miDelete, miRefresh });
                ContextMenuStrip = cms;
            }
        }

        public ComponentPartsTests()
        {
            // xunit's test domain on Mono has no trailing separator on its base directory, which
            // the program's own domain has; the form builds its file paths on it.
            var setup = (System.AppDomainSetup)typeof(System.AppDomain).GetProperty("SetupInformationNoCopy",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(System.AppDomain.CurrentDomain);
            // The check keeps a second test instance in the same domain from appending a second
            // separator.
            if (!setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
        }

        [Fact]
        public void FormTakesItsTextsFromRedisAndHidesMenuItemsWithoutTheRight()
        {
            // The key is deleted first so that no field left by an earlier run can change the
            // texts the asserts expect.
            var db15 = new RedisServer("", "127.0.0.1", 6379).GetDataBase(15).RedisDatabase;
            db15.KeyDelete("xx-TEST");
            db15.HashSet("xx-TEST", "W001", "Weight");
            db15.HashSet("xx-TEST", "W002", "Save\\r\\nnow");
            db15.HashSet("xx-TEST", "W003", "Add row");

            // Only "Add" is allowed: miDelete must be hidden, miAdd and the untagged miRefresh
            // stay available.
            using (var form = new FrmTest { FrmLanguage = "xx-TEST", FrmAutoList = new List<string> { "Add" } })
            {
                // Show is what loads the words and applies the rights; the asserts below read its
                // results.
                form.Show();
                Assert.Equal("Weight", form.lblTitle.Text);
                Assert.Equal("Save\r\nnow", form.btnSave.Text);
                // lblOther gets no word from the hash and keeps its design text.
                Assert.Equal("other", form.lblOther.Text);
                Assert.Equal("Add row", form.miAdd.Text);
                Assert.True(form.miAdd.Available);
                Assert.False(form.miDelete.Available);
                Assert.True(form.miRefresh.Available);
            }
        }
    }
}
